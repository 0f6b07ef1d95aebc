/*
 * Lists the recipe targets from the downloaded smelt version data in a sorted, scrolling grid and
 * lets the player smelt one target out of specific material chesspieces. Clicking a cell goes
 * through UEHSpecialSmeltChessman to showSpecialSmeltDialog. That method finds the recipe, checks
 * coins and materials, and stores the target in targetId and the chosen material pieces in
 * candidates. requestSpecialSmelt reads those two fields, so the dialog must run before any
 * request. A successful reply updates the player info and plays a fade that shows the detail
 * panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PageSpecialSmelt : LobbyPage {
    public DCWrapContent wrapContent;

    /// <summary>
    /// Refreshed from DownloadPostman on every initWrap, so a sort change also picks up the current
    /// recipe data.
    /// </summary>
    SmeltVersionData smeltVersionData;
    List<SpecialSmeltData> sortedList;
    /// <summary>
    /// Set by the latest showSpecialSmeltDialog and read by requestSpecialSmelt, including on a
    /// retry.
    /// </summary>
    string targetId;
    /// <summary>
    /// Row count kept for the bounds check in onUpdateWrapItem.
    /// </summary>
    int dataRowCount;

    UEHSpecialSmeltChessman handler = new UEHSpecialSmeltChessman();

    /// <summary>
    /// Holds one chosen box piece for each material whose state is ok, in material order.
    /// </summary>
    List<BoxData.ChessData> candidates = new List<BoxData.ChessData>();

    public override string getPageName() {
        return "special smelt";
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
        lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_special_smelt"), LobbyTitleBar.Size.Normal, () => {
            lm.changePage(lm.getPage("mid chesspiece"));
        });
        yield return StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());
    }

    public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
        // Dropping the data, the candidates and the sorted list leaves nothing from this visit
        // behind for the next one.
        smeltVersionData = null;
        candidates.Clear();
        clearList();

        lm.hideTitleBar();
        yield return StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640, 0)).waitTweener());
    }

    public void onClickSort() {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization dcl = DCLocalization.instance;

        string[] sortingNames = FilterData.getSpecialSmeltSortingNames(dcl);
        int currentSorting = (int)FilterData.readSorting("sort special smelt", FilterData.SpecialSmeltSorting.RarityDesc);

        ButtonInfo buttonOk = new ButtonInfo();
        buttonOk.buttonText = dcl.Get("dialog_btn_ok");
        buttonOk.callback = () => {
            // The active toggle's name parses to the sorting value; the grid is rebuilt only when
            // the sorting changed.
            int sort = int.Parse(UIToggle.GetActiveToggle(1).name);
            if (sort != currentSorting) {
                FilterData.writeSorting("sort special smelt", (FilterData.SpecialSmeltSorting)sort);
                initWrap();
            }
            lm.dialogController.hideTopDialog();
        };
        List<ButtonInfo> buttons = new List<ButtonInfo>();
        buttons.Add(buttonOk);
        lm.dialogController.showLargeDialogWithRadioGroup(dcl.Get("dialog_title_sorting"), sortingNames, currentSorting, buttons, true);
    }

    void initWrap() {
        smeltVersionData = DownloadPostman.instance.getSmeltVersionData();
        sortBox();
        // Five recipes per row: 7 recipes give ceil(7 / 5) = 2 rows.
        dataRowCount = Mathf.CeilToInt(((float)sortedList.Count) / 5);
        wrapContent.rowCount = dataRowCount;
        wrapContent.onUpdateItem = onUpdateWrapItem;
        wrapContent.Start();
    }

    void onUpdateWrapItem(GameObject o, int index, int rowIndex) {
        if (rowIndex < 0 || rowIndex >= dataRowCount) {
            return;
        }

        ResourceLoader resloader = ResourceLoader.instance;

        ChesspieceRow chesspieceRow = o.GetComponent<ChesspieceRow>();
        int rowDataIndex = rowIndex * 5;
        int endDataIndex = Mathf.Min(rowDataIndex + 5, sortedList.Count);
        for (int i = rowDataIndex, j = 0; i < rowDataIndex + 5; ++i, ++j) {
            DisplayChessman chess = chesspieceRow.chesspieces[j];
            if (i >= endDataIndex) {
                chess.hiddenLayout();
                continue;
            }

            SpecialSmeltData smeltData = sortedList[i];
            ChessmanData chessmanData = resloader.getChessmanData(smeltData.targetId);
            // Cells show only the target's chessman data; there is no box piece here, so null is
            // passed.
            chess.useData(chessmanData, null);
            chess.handLayout();
            chess.uiEventHandler.setHandler(handler);
        }
    }

    void sortBox() {
        clearList();

        // Falls back to RarityDesc when no sorting is stored.
        FilterData.SpecialSmeltSorting smeltSorting = FilterData.readSorting("sort special smelt", FilterData.SpecialSmeltSorting.RarityDesc);
        sortedList = FilterData.sortSpecialSmeltData(smeltVersionData.result, smeltSorting);
    }

    void clearList() {
        if (sortedList != null) {
            sortedList.Clear();
        }
    }

    public void showSpecialSmeltDialog(ChessmanData chessmanData) {
        LobbyManager lm = LobbyManager.instance;
        ResourceLoader resloader = ResourceLoader.instance;
        DCLocalization dcl = DCLocalization.instance;

        SpecialSmeltData specialSmeltData = null;
        // Kept in the field because requestSpecialSmelt sends it after this dialog closes.
        targetId = chessmanData.getChessId();
        // Takes the first recipe with this target; if there is none, an error is logged and no
        // dialog opens.
        for (int i = 0; i < sortedList.Count; ++i) {
            if (sortedList[i].targetId == targetId) {
                specialSmeltData = sortedList[i];
                break;
            }
        }

        if (specialSmeltData == null) {
            Debug.LogError("[PageSpecialSmelt][showSpecialSmeltDialog] Cannot find special smelt data : " + targetId);
            return;
        }

        List<ChessmanData> materialList = new List<ChessmanData>(specialSmeltData.material.Length);
        for (int i = 0; i < specialSmeltData.material.Length; ++i) {
            materialList.Add(resloader.getChessmanData(specialSmeltData.material[i]));
        }

        // Also refills candidates as a side effect.
        List<string> materialState = getMaterialStates(materialList);

        string title = chessmanData.dialogTitleText();
        string message = null;
        bool hasAllMaterial = false;
        // Without enough coins, a cost warning is shown, no material message is added, and the
        // smelt button stays disabled.
        if (PlayerPostman.instance.playerData.coin >= specialSmeltData.cost) {
            message = dcl.Get("lbl_special_smelt_cost").Replace("{num}", specialSmeltData.cost.ToString("N0"));

            bool hasRequirement = false;
            // Only the first unmet material in list order decides the extra message.
            for (int i = 0; i < materialState.Count; i++) {
                if (materialState[i] == "not exist") {
                    message += dcl.Get("dialog_msg_special_smelt_material");
                    hasRequirement = true;
                    break;
                } else if (materialState[i] == "in team") {
                    message += dcl.Get("dialog_msg_special_smelt_in_team");
                    hasRequirement = true;
                    break;
                }
            }
            if (!hasRequirement) {
                message += dcl.Get("dialog_msg_special_smelt_ok");
                hasAllMaterial = true;
            }
        } else {
            message = dcl.Get("lbl_special_smelt_cost_not_enough").Replace("{num}", specialSmeltData.cost.ToString("N0"));
            message += dcl.Get("dialog_msg_special_smelt_cost");
        }

        ButtonInfo buttonSpecialSmelt = new ButtonInfo();
        buttonSpecialSmelt.buttonText = dcl.Get("btn_special_smelt");
        buttonSpecialSmelt.buttonColor = Dialog.ButtonColor.Red;
        // Closes this dialog first, then sends the stored targetId and candidates.
        buttonSpecialSmelt.callback = () => {
            lm.dialogController.hideTopDialogThen(requestSpecialSmelt);
        };
        List<ButtonInfo> buttons = new List<ButtonInfo>();
        buttons.Add(buttonSpecialSmelt);
        buttons.Add(lm.dialogController.okThenCloseButton("dialog_btn_close"));

        DialogLarge d = lm.dialogController.showLargeDialogSpecialSmelt(chessmanData, title, materialList, materialState, message, buttons);

        // The first medium button is enabled only when coins suffice and every material state is
        // ok.
        d.mediumButtons[0].isEnabled = hasAllMaterial;
    }

    /// <summary>
    /// For each material in order, takes the box pieces with that chess id, drops pieces already
    /// picked for earlier materials, then drops pieces in a team, and picks the first piece left.
    /// If a recipe lists one material twice and the player owns a single free copy, the first entry
    /// gets ok and the second gets not exist.
    /// </summary>
    List<string> getMaterialStates(List<ChessmanData> materialList) {
        List<string> states = new List<string>(materialList.Count);

        BoxData boxData = PlayerPostman.instance.playerData._box;
        List<BoxData.ChessData> candidateList = null;

        // Cleared so that picks from a previously opened dialog don't reserve pieces.
        candidates.Clear();

        for (int i = 0; i < materialList.Count; ++i) {
            candidateList = BoxData.findChesspiecesByChessId(boxData, materialList[i].getChessId());

            // Removing pieces already picked makes each material use a distinct piece.
            candidateList = filterByCandidates(candidateList);
            if (candidateList.Count == 0) {
                states.Add("not exist");
                continue;
            }

            candidateList = filterByTeam(candidateList, boxData);
            if (candidateList.Count == 0) {
                states.Add("in team");
                continue;
            }

            states.Add("ok");
            candidates.Add(candidateList[0]);
        }

        return states;
    }

    /// <summary>
    /// Both filters remove in place, iterating backwards so RemoveAt doesn't skip the element that
    /// shifts into the removed index, and return the same list.
    /// </summary>
    List<BoxData.ChessData> filterByCandidates(List<BoxData.ChessData> chessList) {
        for (int i = chessList.Count - 1; i >= 0; i--) {
            if (candidates.Contains(chessList[i])) {
                chessList.RemoveAt(i);
            }
        }
        return chessList;
    }

    List<BoxData.ChessData> filterByTeam(List<BoxData.ChessData> chessList, BoxData boxData) {
        for (int i = chessList.Count - 1; i >= 0; i--) {
            if (BoxData.isChesspieceInTeam(boxData, chessList[i]._id)) {
                chessList.RemoveAt(i);
            }
        }
        return chessList;
    }

    void requestSpecialSmelt() {
        LobbyManager lm = LobbyManager.instance;
        lm.dialogController.showConnecting();
        // Sends the target and the pieces picked by the last getMaterialStates.
        BoxPostman.instance.requestSpecialSmelt(targetId, candidates, onSpecialSmeltOK, handleSpecialSmeltError);
    }

    void onSpecialSmeltOK(PlayerData playerData) {
        LobbyManager lm = LobbyManager.instance;
        lm.topFrame.updatePlayerInfo(playerData);

        // The recipe dialog was closed before the request, so only the connecting dialog is hidden
        // before the animation.
        lm.dialogController.hideConnectionDialogThen(() => {
            StartCoroutine(smeltAnimation());
        });
    }

    void handleSpecialSmeltError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
        LobbyManager lm = LobbyManager.instance;
        // A retry resends the same targetId and candidates; cancel hides only the connecting
        // dialog.
        lm.handleError(errorCode, code, errorMessage, requestSpecialSmelt, lm.dialogController.hideConnectionDialog);
    }

    IEnumerator smeltAnimation() {
        LobbyManager lm = LobbyManager.instance;
        BoxData boxData = PlayerPostman.instance.playerData._box;
        // The last box entry is shown in the detail panel while the screen is dark.
        BoxData.ChessData chessData = boxData.chesspieces[boxData.chesspieces.Length - 1];
        ChessmanData chessmanData = ResourceLoader.instance.getChessmanData(chessData.chessId);

        // sound
        StartCoroutine(playSound(lm));

        // black out
        yield return lm.fadeout(1f);

        lm.detailPanel.showDetail(chessmanData);

        // resume
        yield return lm.fadein(0.6f);
    }

    IEnumerator playSound(LobbyManager lm) {
        NGUITools.PlaySound(lm.audioClipSmelt);
        yield return null;
    }
}
