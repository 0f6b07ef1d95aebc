/*
 * Lets the player pick exactly five owned chesspieces from a sorted, scrolling grid and smelt them
 * for coins on the server. Grid cells and the five selection icons all route clicks to one shared
 * UEHSmeltChessman, which calls back into toggleChessman. Each selection change runs updateItems,
 * which recomputes the cost and total quality, updates the button, cost label and quality bar, and
 * redraws the grid. selectedList is a five-slot list in which null marks a free slot. An optional
 * ISmeltAdapter passed in the page parameters can block a smelt and take over the back button. The
 * adapter is also told when the page is ready and when a smelt has finished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PageSmelt : LobbyPage {
    public DCWrapContent wrapContent;
    public UIButton smeltButton;
    public UILabel costLabel;
    public List<TeamMemberInEdit> iconList;
    public SmeltQualityBar qualityBar;

    List<BoxData.ChessData> sortedList;
    ISmeltAdapter adapter;
    /// <summary>
    /// Holds five slots once initWrap has padded it with nulls; a slot's position matches the
    /// selection icon at the same index in iconList.
    /// </summary>
    List<BoxData.ChessData> selectedList = new List<BoxData.ChessData>(5);

    enum ItemState {
        Default = 0,
        InTeam,
        IsFavor,
        InSelectedList,
        SelectedListFull,
    }

    /// <summary>
    /// One handler instance is shared by every grid cell and all five selection icons.
    /// </summary>
    UEHSmeltChessman handler = new UEHSmeltChessman();

    public override string getPageName() {
        return "smelt";
    }

    public override bool canChangeToNews() {
        // Leaving for the news page is allowed only when no adapter is driving this page.
        return adapter == null;
    }

    public override LobbyBottomFrame.TabNames tabName() {
        return LobbyBottomFrame.TabNames.Chesspieces;
    }

    public override bool isTabEnabled() {
        return true;
    }

    public override bool isTabHidden() {
        return false;
    }

    public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param) {    
        // A parameter that is not an ISmeltAdapter becomes null through the as cast, which leaves
        // the page in its plain mode.
        setAdapter(param.getParam("adapter") as ISmeltAdapter);
        initWrap();
        lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_smelt"), LobbyTitleBar.Size.Normal, () => {
            onCliCkBackButton();
        });
        yield return StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());
    
        // The adapter is notified only after the slide-in tween has finished.
        if (adapter != null) {
            adapter.pageReady();
        }
    }

    public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
        removeAdapter();
        // Emptying the list here means the next initWrap pads it back to five nulls.
        selectedList.Clear();
        if (sortedList != null) {
            sortedList.Clear();
        }
        // Resets the bar without tweening, so the next visit starts from an empty bar.
        qualityBar.setQuality(0, false);
        lm.hideTitleBar();
        yield return StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640, 0)).waitTweener());        
    }

    void initWrap() {
        for (int i = 0; i < 5; i++) {
            iconList[i].chessman.uiEventHandler.setHandler(handler);
            iconList[i].chessman.hiddenLayout();
            // Padding only up to five keeps repeated calls, after a sort change or a smelt, from
            // growing the list, and leaves existing selections where they are.
            if (selectedList.Count < 5) {
                selectedList.Add(null);
            }
        }

        BoxData boxData = PlayerPostman.instance.playerData._box;
        var smeltSorting = FilterData.readSorting("sort smelt", FilterData.ChessSorting.Rarity);
        sortedList = FilterData.sortChesspieces(boxData.chesspieces, smeltSorting);

        // Five pieces per row: 12 pieces give ceil(12 / 5) = 3 rows, and the last row holds two of
        // them.
        wrapContent.rowCount = Mathf.CeilToInt(((float)sortedList.Count) / 5);
        wrapContent.onUpdateItem = onUpdateWrapItem;
        wrapContent.Start();
        updateItems();
    }

    void onUpdateWrapItem(GameObject o, int index, int rowIndex) {
        if (rowIndex < 0 || rowIndex >= wrapContent.rowCount) {
            return;
        }
        
        ResourceLoader resloader = ResourceLoader.instance;

        ChesspieceRow chesspieceRow = o.GetComponent<ChesspieceRow>();
        int rowDataIndex = rowIndex * 5;
        // The end index stops at the list length, so for 12 pieces row 2 fills cells 0 and 1 with
        // pieces 10 and 11 and hides the other three cells.
        int endDataIndex = Mathf.Min(rowDataIndex + 5, sortedList.Count);
        for (int i = rowDataIndex, j = 0; i < rowDataIndex + 5; ++i, ++j) {
            DisplayChessman chess = chesspieceRow.chesspieces[j];
            if (i >= endDataIndex) {
                chess.hiddenLayout();
                continue;
            }

            BoxData.ChessData chessData = sortedList[i];
            ChessmanData chessmanData = resloader.getChessmanData(chessData.chessId);
            chess.useData(chessmanData, chessData);
            chess.handLayout();
            chess.uiEventHandler.setHandler(handler);

            // Masked cells are the ones toggleChessman rejects; selected pieces stay unmasked and
            // labelled so they can be clicked again to unselect.
            ItemState state = getItemState(chess.getChessData());
            switch (state) {
            case ItemState.InTeam:
                chess.hasMask = true;
                chess.setLabel(DCLocalization.instance.Get("lbl_in_team"), Constants.ChessmanLabelWarningColor);
                continue;
            case ItemState.IsFavor:
            case ItemState.SelectedListFull:
                chess.hasMask = true;
                chess.clearLabel();
                continue;
            case ItemState.InSelectedList:
                chess.hasMask = false;
                chess.setLabel(DCLocalization.instance.Get("lbl_smelt_selected"), Constants.ChessmanLabelMarkedColor); 
                continue;
            case ItemState.Default:
            default:
                chess.hasMask = false;
                chess.clearLabel();
                continue;
            }            
        }
    }

    /// <summary>
    /// Called after every selection change; the final wrapContent(true) redraws the visible rows so
    /// masks and labels follow the new selection.
    /// </summary>
    void updateItems() {
        int sumQuality = 0;
        int smeltCost = getSmeltCost(out sumQuality);
        int coin = PlayerPostman.instance.playerData.coin;
        costLabel.text = smeltCost.ToString("N0");

        if (coin >= smeltCost) {
            costLabel.color = Constants.SmeltCostColor;
        } else {
            costLabel.color = Constants.SmeltCostWarningColor;
        }

        // Smelting needs all five slots filled and enough coins for the full cost.
        if (selectedNumber() == 5 && coin >= smeltCost) {
            smeltButton.isEnabled = true;
        } else {
            smeltButton.isEnabled = false;
        }

        qualityBar.setQuality(sumQuality, true);
        wrapContent.wrapContent(true);
    }

    void requestSmelt() {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.showConnecting();
        // Sends the five-slot list as it stands; smeltOK or handleSmeltError receives the outcome.
        BoxPostman.instance.smeltChesspiece(selectedList, smeltOK, handleSmeltError);
    }

    void smeltOK(PlayerData playerData) {
        LobbyManager lm = LobbyManager.instance;
        lm.topFrame.updatePlayerInfo(playerData);
        // The connecting dialog is closed first, then the confirmation dialog, and only then does
        // the animation start.
        lm.dialogController.hideConnectionDialogThen(() => {
            lm.dialogController.hideTopDialogThen(() => {
                StartCoroutine(smeltAnimation());
            });
        });
    }

    void handleSmeltError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
        LobbyManager lm = LobbyManager.instance;
        // The first callback retries with the current selection; the second closes the connecting
        // dialog and then the top dialog.
        lm.handleError(errorCode, code, errorMessage, () => {
            requestSmelt();
        }, () => {
            closeDialog();
        });
    }

    void closeDialog() {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.hideConnectionDialogThen(lm.dialogController.hideTopDialog);
    }

    public void onClickSmelt() {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization dcl = DCLocalization.instance;
        // An adapter can stop the smelt here; without an adapter no material check is made.
        if (adapter != null && !adapter.verifyMaterial(selectedList)) {
            return;
        }

        // The cost text is built first and then put into the confirmation message through its
        // placeholder.
        string message = dcl.Get("lbl_smelt_cost_format").Replace("{num}", getSmeltCost().ToString("N0"));
        string dialogMessage = dcl.Get("dialog_msg_confirm_smelt").Replace("{lbl_smelt_cost_format}", message);

        ButtonInfo smeltButton = new ButtonInfo();
        smeltButton.buttonText = dcl.Get("btn_smelt");
        // Confirming starts the request; the confirmation dialog is closed later by smeltOK, or by
        // closeDialog when the player cancels after an error.
        smeltButton.callback = requestSmelt;
        smeltButton.buttonColor = Dialog.ButtonColor.Red;
        List<ButtonInfo> buttons = new List<ButtonInfo>();
        buttons.Add(smeltButton);
        buttons.Add(lm.dialogController.okThenCloseButton("dialog_btn_cancel"));
        lm.dialogController.showMediumDialog(null, dialogMessage, buttons, true);
    }

    public void onClickClear() {
        // Empties all five slots and hides their icons, then refreshes the cost, the bar and the
        // grid.
        for (int i = 0; i < 5; ++i) {
            iconList[i].chessman.hiddenLayout();
            selectedList[i] = null;
        }
        updateItems();
    }

    public void onClickSort() {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization dcl = DCLocalization.instance;

        string[] sortingNames = FilterData.getChessmanSortingNames(dcl);
        int currentSorting = (int)FilterData.readSorting("sort smelt", FilterData.ChessSorting.Rarity);

        ButtonInfo buttonOk = new ButtonInfo();
        buttonOk.buttonText = dcl.Get("dialog_btn_ok");
        buttonOk.callback = () => {
            // The active toggle in radio group 1 is named after its sorting value, so its name
            // parses to the chosen sorting; the grid is rebuilt only when that value changed.
            int sort = int.Parse(UIToggle.GetActiveToggle(1).name);
            if (sort != currentSorting) {
                FilterData.writeSorting("sort smelt", (FilterData.ChessSorting)sort);
                initWrap();
            }
            lm.dialogController.hideTopDialog();
        };
        List<ButtonInfo> buttons = new List<ButtonInfo>();
        buttons.Add(buttonOk);
        lm.dialogController.showLargeDialogWithRadioGroup(dcl.Get("dialog_title_sorting"), sortingNames, currentSorting, buttons, true);
    }

    public void toggleChessman(BoxData.ChessData chessData, ChessmanData chessmanData) {
        LobbyManager lm = LobbyManager.instance;
        // Only Default pieces can be added and only selected pieces removed; the team, favourite
        // and full-list cases just play the alert sound.
        ItemState state = getItemState(chessData);
        switch (state) {
        case ItemState.Default:
            lm.playConfirmSound();
            selectChessman(chessData, chessmanData);
            break;
        case ItemState.InSelectedList:
            lm.playCancelSound();
            unselectChessman(chessData);
            break;
        case ItemState.SelectedListFull:
        default:
            lm.playAlertSound();
            break;
        }
    }

    void selectChessman(BoxData.ChessData chessData, ChessmanData chessmanData) {
        // Reached only in the Default state, which needs fewer than five selected, so the loop
        // finds a free slot; the first null slot is used.
        int index = 0;
        for (int i = 0; i < 5; ++i) {
            if (selectedList[i] == null) {
                selectedList[i] = chessData;
                index = i;
                break;
            }
        }

        iconList[index].chessman.useData(chessmanData, chessData);
        iconList[index].chessman.handLayout();
        iconList[index].selectEffect();
        updateItems();
    }

    void unselectChessman(BoxData.ChessData chessData) {
        // Reached only for InSelectedList pieces, so the piece is found. Only its slot and icon
        // are cleared, and the other selections keep their positions.
        int index = selectedList.IndexOf(chessData);
        selectedList[index] = null;
        iconList[index].unselectEffect();
        iconList[index].chessman.hiddenLayout();
        updateItems();
    }

    int getSmeltCost() {
        int sumQuality = 0;
        return getSmeltCost(out sumQuality);
    }

    /// <summary>
    /// Each filled slot adds ceil(sell × rarity × smeltCostFactor); for sell 100, rarity 3 and
    /// factor 0.5 that is 150. Quality is summed over the filled slots for the quality bar.
    /// </summary>
    int getSmeltCost(out int sumQuality) {
        sumQuality = 0;
        ResourceLoader resloader = ResourceLoader.instance;
        int result = 0;
        float smeltCostFactor = Authentication.instance.getServerSetting().smeltCostFactor;
        for (int i = 0; i < 5; ++i) {
            if (selectedList[i] != null) {
                ChessmanData chessmanData = resloader.getChessmanData(selectedList[i].chessId);
                result += Mathf.CeilToInt(chessmanData.sell * chessmanData.rarity * smeltCostFactor);
                sumQuality += chessmanData.quality;
            }
        }
        return result;
    }

    /// <summary>
    /// Checks run in priority order: team membership, favourite, selected, then full list. A
    /// favourite piece that is in a team therefore reports InTeam.
    /// </summary>
    ItemState getItemState(BoxData.ChessData chessData) {
        if (BoxData.isChesspieceInTeam(PlayerPostman.instance.playerData._box, chessData._id)) {
            return ItemState.InTeam;
        }
        if (chessData.favorite) {
            return ItemState.IsFavor;
        }
        if (selectedList.Contains(chessData)) {
            return ItemState.InSelectedList;
        }
        if (selectedNumber() == 5) {
            return ItemState.SelectedListFull;
        }
        return ItemState.Default;        
    }

    int selectedNumber() {
        int sum = 0;
        for (int i = 0; i < 5; ++i) {
            if (selectedList[i] != null) {
                ++sum;
            }
        }
        return sum;
    }

    IEnumerator smeltAnimation() {
        LobbyManager lm = LobbyManager.instance;
        BoxData boxData = PlayerPostman.instance.playerData._box;
        // The last entry of the updated box is the piece shown in the detail panel after the fade.
        BoxData.ChessData chessData = boxData.chesspieces[boxData.chesspieces.Length - 1];
        ChessmanData chessmanData = ResourceLoader.instance.getChessmanData(chessData.chessId);

        // sound
        StartCoroutine(playSound(lm));

        // black out
        yield return lm.fadeout(1f);

        // rearrange
        onClickClear();
        // Runs while the screen is dark: the selection has just been cleared, and the grid is
        // rebuilt from the updated box with the stored sorting.
        initWrap();


        lm.detailPanel.showDetail(chessmanData);

        // resume
        yield return lm.fadein(0.6f);

        // The adapter hears of the smelt only after the fade-in has finished.
        if (adapter != null) {
            adapter.smeltOK();
        }
    }

    IEnumerator playSound(LobbyManager lm) {
        NGUITools.PlaySound(lm.audioClipSmelt);
        yield return null;
    }

    /*
     * Adapter
     */
    void setAdapter(ISmeltAdapter smeltAdapter) {
        adapter = smeltAdapter;
    }

    void removeAdapter() {
        adapter = null;
    }

    void onCliCkBackButton() {
        LobbyManager lm = LobbyManager.instance;
        // Without an adapter, the back button returns to the mid chesspiece page; with one, the
        // adapter decides what happens.
        if (adapter == null) {
            lm.changePage(lm.getPage("mid chesspiece"));
        } else {
            adapter.onClickBackButton();
        }
    }
}
