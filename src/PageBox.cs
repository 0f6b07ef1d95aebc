/*
 * Shows the player's chesspiece box as a recycled scrolling grid of five pieces per row. Entering
 * reads the box, sorts it by the saved "sort box" setting, sizes the wrap content and slides the
 * page to the origin. Leaving clears the data and slides the page to x=640. The wrap content calls
 * onUpdateWrapItem for each recycled row object to fill or hide it. Filled pieces share one
 * UEHBoxChessman handler, which opens this page's dialog on click and posts the detail
 * notification on long press.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PageBox : LobbyPage {
    public DCWrapContent wrapContent;
    public UILabel boxNumberLabel;

    private BoxData boxData;

    private List<BoxData.ChessData> sortedList;
    private int dataRowCount;

    /// <summary>
    /// One handler instance is shared by every displayed piece.
    /// </summary>
    private UEHBoxChessman handler = new UEHBoxChessman();

    public override string getPageName() {
        return "box";
    }

    public override bool canChangeToNews() {
        return true;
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
        initWrap();

        // The title bar's callback goes to the "mid chesspiece" page.
        lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_chesspiece"), LobbyTitleBar.Size.Normal, delegate () {
            lm.changePage(lm.getPage("mid chesspiece"));
        });
        yield return StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());
    }

    public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
        boxData = null;
        clearList();

        lm.hideTitleBar();
        yield return StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640, 0)).waitTweener());
    }

    private void initWrap() {
        PlayerData playerData = PlayerPostman.instance.playerData;
        boxData = playerData._box;

        // The label shows the piece count as {num} and the box capacity as {max}.
        boxNumberLabel.text = DCLocalization.instance.Get("lbl_box_number").Replace("{num}", boxData.chesspieces.Length.ToString()).Replace("{max}", boxData.space.ToString());

        sortBox();

        // Example: 12 pieces give ceil(12 / 5) = 3 rows.
        dataRowCount = Mathf.CeilToInt(sortedList.Count / 5.0f);

        // One row is added beyond the data. onUpdateWrapItem parks every row index outside the
        // data rows off-screen.
        wrapContent.rowCount = dataRowCount + 1;
        wrapContent.onUpdateItem = onUpdateWrapItem;
        wrapContent.Start();
        wrapContent.wrapContent(true);
    }

    private void onUpdateWrapItem(GameObject o, int index, int rowIndex) {
        if (rowIndex < 0 || rowIndex >= dataRowCount) {
            // Rows outside the data are moved to x=10000, keeping their y, instead of being
            // deactivated.
            o.transform.localPosition = new Vector3(10000, o.transform.localPosition.y);
            return;
        }

        o.transform.localPosition = new Vector3(0, o.transform.localPosition.y);

        ResourceLoader loader = ResourceLoader.instance;
        ChesspieceRow row = o.GetComponent<ChesspieceRow>();

        int startIndex = rowIndex * 5;
        // Example: row 2 with 12 pieces starts at index 10 and ends at 12, so slots 0 and 1 are
        // filled and slots 2 to 4 are hidden.
        int dataWithNoLeftCount = Mathf.Min(startIndex + 5, sortedList.Count);

        for (int dataIndex = startIndex, k = 0; dataIndex < startIndex + 5; ++dataIndex, ++k) {
            DisplayChessman chessman = row.chesspieces[k];

            if (dataIndex >= dataWithNoLeftCount) {
                chessman.hiddenLayout();
            } else {
                chessman.useData(loader.getChessmanData(sortedList[dataIndex].chessId), sortedList[dataIndex]);
                chessman.handLayout();
                chessman.uiEventHandler.setHandler(handler);
            }
        }
    }

    public void showChessmanDialog(BoxData.ChessData chessData, ChessmanData chessmanData) {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization localization = DCLocalization.instance;

        ButtonInfo detail = new ButtonInfo();
        {
            detail.buttonText = localization.Get("dialog_detail_info");
            detail.callback = delegate () {
                lm.detailPanel.showDetail(chessmanData);
                lm.dialogController.hideTopDialog();
            };
        }

        List<ButtonInfo> buttons = new List<ButtonInfo>();
        buttons.Add(detail);
        buttons.Add(lm.dialogController.okThenCloseButton("dialog_btn_close"));

        lm.dialogController.showLargeDialog(chessmanData, chessmanData.dialogTitleText(), buttons, true);
    }

    public void onClickSort() {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization localization = DCLocalization.instance;

        string[] titles = FilterData.getChessmanSortingNames(localization);
        FilterData.ChessSorting currentSorting = FilterData.readSorting("sort box", FilterData.ChessSorting.RarityDesc);

        ButtonInfo okButton = new ButtonInfo();
        {
            okButton.buttonText = localization.Get("dialog_btn_ok");
            okButton.callback = delegate () {
                // The active toggle in group 1 must be named with the sorting's integer value,
                // because that name is parsed back into ChessSorting.
                int newState = int.Parse(UIToggle.GetActiveToggle(1).name);
                if (newState != (int)currentSorting) {
                    FilterData.writeSorting("sort box", (FilterData.ChessSorting)newState);
                    // initWrap re-reads and re-sorts the box, and resizes the grid for the new
                    // order.
                    initWrap();
                }

                lm.dialogController.hideTopDialog();
            };
        }

        List<ButtonInfo> buttons = new List<ButtonInfo> { okButton };

        lm.dialogController.showLargeDialogWithRadioGroup(localization.Get("dialog_title_sorting"), titles, (int)currentSorting, buttons, true);
    }

    private void sortBox() {
        clearList();

        FilterData.ChessSorting sorting = FilterData.readSorting("sort box", FilterData.ChessSorting.RarityDesc);

        sortedList = FilterData.sortChesspieces(boxData.chesspieces, sorting);
    }

    private void clearList() {
        // Null until the first sort, so the check guards the first entry.
        if (sortedList != null) {
            sortedList.Clear();
        }
    }
}

/// <summary>
/// Handles touch events on box pieces. Only click and long press do anything.
/// </summary>
public class UEHBoxChessman : IUIEventHandler {
    public void onClick(GameObject o) {
        LobbyManager lm = LobbyManager.instance;
        lm.playConfirmSound();

        // The cast assumes the current page is PageBox, which holds while this page's pieces are
        // on screen.
        DisplayChessman display = o.GetComponent<DisplayChessman>();
        (lm.getCurrentPage() as PageBox).showChessmanDialog(display.getChessData(), display.getChessmanData());
    }

    public void onPress(GameObject o, bool isDown) { }

    public void onLongPress(GameObject o) {
        DisplayChessman display = o.GetComponent<DisplayChessman>();

        Dictionary<string, object> info = new Dictionary<string, object>();
        // LobbyManager.onNotifyShowDetail reads this key and opens the detail panel.
        info.Add("chessmanData", display.getChessmanData());
        Nomads.NotificationCenter.DefaultCenter().postNotification("show detail info", null, info);
    }

    public void onSelect(GameObject o, bool selected) { }

    public void onDrag(GameObject o, Vector2 delta) { }

    public void onDrop(GameObject o, GameObject drop) { }

    public void willRemove(GameObject o) { }
}
