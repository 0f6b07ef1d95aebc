/*
 * Lets the player pick up to ten chesspieces from their box and sell them for coins. initWrap
 * sorts the box using the saved "sort sell" order and feeds rows of five to a wrap list. Every
 * cell gets the one shared UEHSellChessman handler, and its taps come back to toggleChessman.
 * selectedList is the shared state: toggleChessman, onClickClear and sellOK change it, and
 * updateSellItem redraws the labels, the sell button and the cells from it. A sale runs
 * onClickSell, then an optional rarity warning, then showConfirmSellDialog, then requestSell, and
 * ends in sellOK or handleSellError.
 */
using System.Collections.Generic;
using UnityEngine;

public class PageSell : LobbyPage
{
	/// <summary>
	/// getItemState picks one of these states in priority order. The state sets a cell's mask and
	/// label and decides whether a tap on it is accepted.
	/// </summary>
	private enum ItemState
	{
		Default,
		InTeam,
		IsFavor,
		InSelectedList,
		SelectedListFull
	}

	/// <summary>
	/// Rarity from which onClickSell warns before selling; getRarityList and the warning message
	/// use the same value written as 3.
	/// </summary>
	private const int RarityToWarn = 3;

	public DCWrapContent wrapContent;

	public UILabel sellNumberLabel;

	public UILabel sellValueLabel;

	public UILabel boxNumberLabel;

	public UIButton sellButton;

	/// <summary>
	/// Pieces chosen for sale, kept to at most ten by getItemState. It is emptied on leave, on
	/// Clear and after a successful sale.
	/// </summary>
	private List<BoxData.ChessData> selectedList = new List<BoxData.ChessData>();

	/// <summary>
	/// Box contents in display order, rebuilt by initWrap and indexed by onUpdateWrapItem.
	/// </summary>
	private List<BoxData.ChessData> sortedList;

	/// <summary>
	/// One handler instance is shared by every cell the wrap list shows.
	/// </summary>
	private UEHSellChessman handler = new UEHSellChessman();

	public override string getPageName()
	{
		return "sell";
	}

	public override bool canChangeToNews()
	{
		return false;
	}

	public override LobbyBottomFrame.TabNames tabName()
	{
		return LobbyBottomFrame.TabNames.Chesspieces;
	}

	public override bool isTabEnabled()
	{
		return true;
	}

	public override bool isTabHidden()
	{
		return false;
	}

	/// <summary>
	/// The list is built before the page slides in. The title bar's back action returns to the "mid
	/// chesspiece" page.
	/// </summary>
	public override System.Collections.IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		initWrap();
		lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_sell"), LobbyTitleBar.Size.Normal, delegate
		{
			lm.changePage(lm.getPage("mid chesspiece"));
		});
		yield return StartCoroutine(DCExtension.waitTweener(lm.tweenObjectPosition(base.gameObject, Vector3.zero)));
	}

	public override System.Collections.IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		// Clearing here means re-entering the page starts with nothing selected.
		selectedList.Clear();
		if (sortedList != null)
		{
			sortedList.Clear();
		}
		lm.hideTitleBar();
		yield return StartCoroutine(DCExtension.waitTweener(lm.tweenObjectPosition(base.gameObject, new Vector3(640f, 0f))));
	}

	private void initWrap()
	{
		BoxData boxData = PlayerPostman.instance.playerData._box;
		FilterData.ChessSorting sorting = FilterData.readSorting("sort sell", FilterData.ChessSorting.Rarity);
		sortedList = FilterData.sortChesspieces(boxData.chesspieces, sorting);
		// Five pieces per row, rounded up: 12 pieces give ceil(12/5) = 3 rows, and the last row
		// has two filled cells.
		wrapContent.rowCount = Mathf.CeilToInt((float)sortedList.Count / 5f);
		wrapContent.onUpdateItem = onUpdateWrapItem;
		// Start runs again on every call, so a new sort order or a finished sale rebuilds the
		// rows. updateSellItem then refreshes the labels and cells.
		wrapContent.Start();
		updateSellItem();
	}

	private void onUpdateWrapItem(GameObject o, int index, int rowIndex)
	{
		if (rowIndex >= 0 && rowIndex < wrapContent.rowCount)
		{
			ResourceLoader instance = ResourceLoader.instance;
			ChesspieceRow component = o.GetComponent<ChesspieceRow>();
			int firstIndex = rowIndex * 5;
			int rowEnd = firstIndex + 5;
			// lastIndex stops at the end of the list, and columns past it are hidden. With 12
			// pieces and rowIndex 2: firstIndex is 10 and lastIndex is 12, so columns 0–1 show
			// pieces and columns 2–4 are hidden.
			int lastIndex = Mathf.Min(rowEnd, sortedList.Count);
			int itemIndex = firstIndex;
			int column = 0;
			while (itemIndex < firstIndex + 5)
			{
				DisplayChessman displayChessman = component.chesspieces[column];
				if (itemIndex >= lastIndex)
				{
					displayChessman.hiddenLayout();
				}
				else
				{
					displayChessman.useData(instance.getChessmanData(sortedList[itemIndex].chessId), sortedList[itemIndex]);
					displayChessman.handLayout();
					displayChessman.uiEventHandler.setHandler(handler);
					ItemState itemState = getItemState(displayChessman.getChessData());
					switch (itemState)
					{
					case ItemState.InTeam:
						displayChessman.hasMask = true;
						displayChessman.setLabel(DCLocalization.instance.Get("lbl_in_team"), Constants.ChessmanLabelWarningColor);
						break;
					case ItemState.InSelectedList:
						displayChessman.hasMask = false;
						displayChessman.setLabel(DCLocalization.instance.Get("lbl_sell_selected"), Constants.ChessmanLabelMarkedColor);
						break;
					case ItemState.IsFavor:
					// Favorites and, once ten are picked, every unselected piece are dimmed
					// without a label.
					case ItemState.SelectedListFull:
						displayChessman.hasMask = true;
						displayChessman.clearLabel();
						break;
					case ItemState.Default:
						displayChessman.hasMask = false;
						displayChessman.clearLabel();
						break;
					}
				}
				itemIndex++;
				column++;
			}
		}
	}

	/// <summary>
	/// Only the Default state adds a piece and only InSelectedList removes it. Every other state
	/// just plays the alert sound and leaves the selection unchanged.
	/// </summary>
	public void toggleChessman(BoxData.ChessData target, ChessmanData chessmanData)
	{
		LobbyManager instance = LobbyManager.instance;
		ItemState itemState = getItemState(target);
		switch (itemState)
		{
		case ItemState.Default:
			instance.playConfirmSound();
			selectedList.Add(target);
			updateSellItem();
			break;
		case ItemState.InSelectedList:
			instance.playCancelSound();
			selectedList.Remove(target);
			updateSellItem();
			break;
		case ItemState.InTeam:
		case ItemState.IsFavor:
		case ItemState.SelectedListFull:
			instance.playAlertSound();
			break;
		}
	}

	private void updateSellItem()
	{
		DCLocalization instance = DCLocalization.instance;
		// Shows the count against the cap of ten that getItemState enforces, e.g. "3/10".
		sellNumberLabel.text = $"{selectedList.Count}/{10}";
		sellValueLabel.text = getSellValue().ToString("N0");
		BoxData boxData = PlayerPostman.instance.playerData._box;
		// Fills the {num} and {max} placeholders with the box's piece count and its capacity.
		boxNumberLabel.text = instance.Get("lbl_box_number").Replace("{num}", boxData.chesspieces.Length.ToString()).Replace("{max}", boxData.space.ToString());
		// A sale needs at least one selected piece.
		sellButton.isEnabled = (selectedList.Count > 0);
		// Every visible cell is redrawn, because one change can alter other cells; reaching ten,
		// for example, masks all unselected ones.
		wrapContent.wrapContent(true);
	}

	/// <summary>
	/// Adds up each selected piece's sell price from its master data; returns 0 when nothing is
	/// selected.
	/// </summary>
	private int getSellValue()
	{
		int total = 0;
		ResourceLoader instance = ResourceLoader.instance;
		for (int i = 0; i < selectedList.Count; i++)
		{
			ChessmanData chessmanData = instance.getChessmanData(selectedList[i].chessId);
			total += chessmanData.sell;
		}
		return total;
	}

	/// <summary>
	/// Order matters: team beats favorite, which beats selected, which beats full. With ten
	/// selected, a selected piece still reports InSelectedList so it can be deselected, while all
	/// others report SelectedListFull.
	/// </summary>
	private ItemState getItemState(BoxData.ChessData data)
	{
		if (BoxData.isChesspieceInTeam(PlayerPostman.instance.playerData._box, data._id))
		{
			return ItemState.InTeam;
		}
		if (data.favorite)
		{
			return ItemState.IsFavor;
		}
		if (selectedList.Contains(data))
		{
			return ItemState.InSelectedList;
		}
		if (selectedList.Count >= 10)
		{
			return ItemState.SelectedListFull;
		}
		return ItemState.Default;
	}

	/// <summary>
	/// Copies the selection and drops every piece with rarity below 3. It walks backward so
	/// RemoveAt doesn't shift entries not yet checked.
	/// </summary>
	private List<BoxData.ChessData> getRarityList()
	{
		List<BoxData.ChessData> list = new List<BoxData.ChessData>(selectedList);
		ResourceLoader instance = ResourceLoader.instance;
		for (int i = list.Count - 1; i >= 0; i--)
		{
			ChessmanData chessmanData = instance.getChessmanData(list[i].chessId);
			if (chessmanData.rarity < 3)
			{
				list.RemoveAt(i);
			}
		}
		return list;
	}

	/// <summary>
	/// Maps pieces to their master data in the same order, for the dialogs' piece lists.
	/// </summary>
	private List<ChessmanData> getChessmanDataList(List<BoxData.ChessData> fromList)
	{
		ResourceLoader instance = ResourceLoader.instance;
		List<ChessmanData> list = new List<ChessmanData>(fromList.Count);
		for (int i = 0; i < fromList.Count; i++)
		{
			list.Add(instance.getChessmanData(fromList[i].chessId));
		}
		return list;
	}

	public void onClickClear()
	{
		selectedList.Clear();
		updateSellItem();
	}

	/// <summary>
	/// The radio dialog opens on the saved order. On OK, the active toggle of group 1 is read, and
	/// its name must parse as a sorting value; the list is rebuilt only if the order changed.
	/// </summary>
	public void onClickSort()
	{
		LobbyManager instance = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		string[] chessmanSortingNames = FilterData.getChessmanSortingNames(l10n);
		int currentSorting = (int)FilterData.readSorting("sort sell", FilterData.ChessSorting.Rarity);
		ButtonInfo buttonInfo = new ButtonInfo();
		buttonInfo.buttonText = l10n.Get("dialog_btn_ok");
		buttonInfo.callback = delegate
		{
			int selectedSorting = int.Parse(UIToggle.GetActiveToggle(1).name);
			if (selectedSorting != currentSorting)
			{
				FilterData.writeSorting("sort sell", (FilterData.ChessSorting)selectedSorting);
				initWrap();
			}
			instance.dialogController.hideTopDialog();
		};
		List<ButtonInfo> list = new List<ButtonInfo>();
		list.Add(buttonInfo);
		List<ButtonInfo> buttons = list;
		instance.dialogController.showLargeDialogWithRadioGroup(l10n.Get("dialog_title_sorting"), chessmanSortingNames, currentSorting, buttons, true);
	}

	/// <summary>
	/// When pieces of rarity 3 or more are selected, those pieces are listed first with a warning.
	/// Its red sell button leads on to the normal confirmation.
	/// </summary>
	public void onClickSell()
	{
		LobbyManager instance = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		List<BoxData.ChessData> rarityList = getRarityList();
		if (rarityList.Count > 0)
		{
			ButtonInfo buttonInfo = new ButtonInfo();
			buttonInfo.buttonText = l10n.Get("btn_sell");
			buttonInfo.callback = showConfirmSellDialog;
			buttonInfo.buttonColor = Dialog.ButtonColor.Red;
			List<ButtonInfo> list = new List<ButtonInfo>();
			list.Add(buttonInfo);
			list.Add(instance.dialogController.okThenCloseButton("dialog_btn_cancel"));
			List<ButtonInfo> buttons = list;
			string title = l10n.Get("dialog_msg_rarity_warn").Replace("{rarity}", 3.ToString());
			instance.dialogController.showLargeDialogWithChessmanList(getChessmanDataList(rarityList), title, buttons, true);
		}
		else
		{
			showConfirmSellDialog();
		}
	}

	/// <summary>
	/// Final confirmation that lists every selected piece and the total coins; its sell button
	/// sends the request.
	/// </summary>
	private void showConfirmSellDialog()
	{
		LobbyManager instance = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		ButtonInfo buttonInfo = new ButtonInfo();
		buttonInfo.buttonText = l10n.Get("btn_sell");
		buttonInfo.callback = requestSell;
		buttonInfo.buttonColor = Dialog.ButtonColor.Red;
		List<ButtonInfo> list = new List<ButtonInfo>();
		list.Add(buttonInfo);
		list.Add(instance.dialogController.okThenCloseButton("dialog_btn_cancel"));
		List<ButtonInfo> buttons = list;
		string title = l10n.Get("dialog_msg_confirm_sell").Replace("{coin}", getSellValue().ToString("N0"));
		instance.dialogController.showLargeDialogWithChessmanList(getChessmanDataList(selectedList), title, buttons, true);
	}

	/// <summary>
	/// Sends the current selection. handleError can call this again as its retry action.
	/// </summary>
	private void requestSell()
	{
		LobbyManager instance = LobbyManager.instance;
		instance.dialogController.showConnecting();
		BoxPostman.instance.sellChesspieces(selectedList, sellOK, handleSellError);
	}

	/// <summary>
	/// Updates the top frame from the returned player data and clears the selection. It then
	/// rebuilds the list from the box, closes the dialogs and plays the checkout sound.
	/// </summary>
	private void sellOK(PlayerData playerData)
	{
		LobbyManager instance = LobbyManager.instance;
		instance.topFrame.updatePlayerInfo(playerData);
		onClickClear();
		initWrap();
		closeDialog();
		NGUITools.PlaySound(instance.audioClipCheckout);
	}

	private void handleSellError(ServerConnection.ErrorCode errorCode, string code, string errorMessage)
	{
		LobbyManager instance = LobbyManager.instance;
		// requestSell is passed as the retry action and closeDialog as the way out.
		instance.handleError(errorCode, code, errorMessage, requestSell, closeDialog);
	}

	private void closeDialog()
	{
		LobbyManager instance = LobbyManager.instance;
		// The connecting dialog is hidden first, then the top dialog.
		instance.dialogController.hideConnectionDialogThen(instance.dialogController.hideTopDialog);
	}
}
