/*
 * Builds and edits a team made of one leader and exactly 20 members. TeamSlot shows a finished
 * team read-only, and EditMemberController animates member icons, each placed at a position
 * number. PageTeamEdit keeps the selection in ChessGroup lists, one per chessId with a per-chessId
 * limit. A member's position is the size of all earlier groups plus its index inside its own
 * group, and this position is passed to EditMemberController so icons shift to match inserts and
 * removals. A scrolling box, filled five pieces per row, shows either the member or the leader
 * choices, and taps go through toggleChessman. Saving checks the member count and a summon limit,
 * or asks the optional adapter to verify, then sends editTeam; with an adapter set, clear, back
 * and save completion go to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TeamSlot : DCBase {
    public int teamIndex;
    public DisplayChessman leader;
    public DisplayChessman supportLeader;
    public UIGrid memberGrid;
    public List<DisplayChessman> members;

    /// <summary>
    /// Leader and members are looked up by chessId. The support leader is shown only when support
    /// is non-null. The loop runs over the members list and reads teamData.member[i], so the team
    /// data must hold at least that many members. Leader and support share one long-press detail
    /// handler.
    /// </summary>
    public void init(BoxData.TeamData teamData, ChessmanData support) {
        ResourceLoader rl = ResourceLoader.instance;
        UEHLongPressShowDetail eh = new UEHLongPressShowDetail();

        leader.useData(rl.getChessmanData(teamData.leader.chessId));
        leader.handLayout();
        leader.GetComponent<DCUIEventHandler>().setHandler(eh);

        if (support != null) {
            NGUITools.SetActiveSelf(supportLeader.gameObject, true);
            supportLeader.useData(support);
            supportLeader.handLayout();
            supportLeader.GetComponent<DCUIEventHandler>().setHandler(eh);
        } else {
            NGUITools.SetActiveSelf(supportLeader.gameObject, false);
        }

        for (int i = 0; i < members.Count; i++) {
            members[i].useData(rl.getChessmanData(teamData.member[i].chessId));
            members[i].resize64();
            members[i].handLayout();
        }
    }
}

public class EditMemberController : DCBase {
    /// <summary>
    /// Depth of icons at rest; icons shifted by moveIcons get 14, 24, 34 and so on, which puts the
    /// moving icons above the resting ones.
    /// </summary>
    const int baseDepth = 4;
    public List<TeamMemberInEdit> memberIconList;

    /// <summary>
    /// indexMapping[i] is the position that PageTeamEdit gave teamData.member[i]. A duration of 0
    /// places each icon at once, and the list must have an icon for every member.
    /// </summary>
    public void init(BoxData.TeamData teamData, List<int> indexMapping, UEHTeamEditChessman chessmanHandler) {
        ResourceLoader rl = ResourceLoader.instance;
        for (int index = 0; index < teamData.member.Length; index++) {
            memberIconList[index].chessman.useData(rl.getChessmanData(teamData.member[index].chessId), teamData.member[index]);
            memberIconList[index].GetComponent<DCUIEventHandler>().setHandler(chessmanHandler);
            memberIconList[index].chessman.handLayout();
            memberIconList[index].chessman.setBaseDepth(baseDepth);
            memberIconList[index].moveTo(indexMapping[index], 0, 0);
        }
    }

    /// <summary>
    /// PageTeamEdit.onClickClear calls this together with emptying its groups, so icons and
    /// selection stay in step.
    /// </summary>
    public void clearAllMembers() {
        for (int i = 0; i < memberIconList.Count; i++) {
            memberIconList[i].chessman.hiddenLayout();
        }
    }

    /// <summary>
    /// Icons at newIndex and after move one slot right first, then a free inactive icon fills the
    /// gap. Example: members at 0–3, new index 2, so icons 2 and 3 go to 3 and 4 and the new icon
    /// goes to 2. An inactive icon must be available.
    /// </summary>
    public void selectMember(int newIndex, BoxData.ChessData chessData, ChessmanData chessmanData) {
        moveIcons(newIndex, 1);
        TeamMemberInEdit icon = getNextIcon();
        icon.chessman.useData(chessmanData, chessData);
        icon.chessman.setBaseDepth(baseDepth);
        icon.moveTo(newIndex, 0, 0);
        icon.selectEffect();
    }

    /// <summary>
    /// Hides the icon at memberIndex, then moves every later icon one slot left to close the gap.
    /// Example: removing 2 from 0–4 moves icons 3 and 4 to 2 and 3.
    /// </summary>
    public void unselectMember(int memberIndex) {
        TeamMemberInEdit icon = getIconByIndex(memberIndex);
        DisplayChessman chessman = icon.chessman;
        icon.unselectEffect();
        chessman.hiddenLayout();
        moveIcons(memberIndex+1, -1);
    }

    /// <summary>
    /// Orders icons by position, so moveIcons hands out depth and delay in left-to-right order.
    /// </summary>
    static System.Comparison<TeamMemberInEdit> bfs = (x, y) => { return x.index.CompareTo(y.index); };

    /// <summary>
    /// Returns the first inactive icon in list order, or null when every icon is active.
    /// </summary>
    TeamMemberInEdit getNextIcon() {
        for (int i = 0; i < memberIconList.Count; i++) {
            if (!NGUITools.GetActive(memberIconList[i].gameObject)) {
                return memberIconList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Only active icons are matched, because a hidden icon can still hold an old index.
    /// </summary>
    TeamMemberInEdit getIconByIndex(int index) {
        for (int i = 0; i < memberIconList.Count; i++) {
            if (NGUITools.GetActive(memberIconList[i].gameObject) && memberIconList[i].index == index) {
                return memberIconList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Sorts memberIconList in place, which also changes the order getNextIcon scans. Each affected
    /// icon moves for 0.2 s and starts 0.025 s after the one before it. Example: three shifted
    /// icons start at 0, 0.025 and 0.05 s.
    /// </summary>
    void moveIcons(int startIndex, int shift) {
        TeamMemberInEdit teamMember;
        float moveDuration = 0.2f;
        float moveDelay = 0;
        float moveDelayIncrement = 0.025f;
        int nextDepth = 14;
        memberIconList.Sort(bfs);
        for (int i = 0; i < memberIconList.Count; i++) {
            teamMember = memberIconList[i];
            if (NGUITools.GetActive(teamMember.gameObject) && teamMember.index >= startIndex) {
                teamMember.chessman.setBaseDepth(nextDepth);
                nextDepth += 10;
                teamMember.moveTo(teamMember.index+shift, moveDuration, moveDelay);
                moveDelay += moveDelayIncrement;
            }
        }
    }
}

// show/edit 1 data
public class PageTeamEdit : LobbyPage {
    /************ AUIConstructor field block start, do NOT modify this line! ************/
    public UIButton   clearButton;
    public UIButton   saveButton;
    public UIButton   switchButton;
    public DisplayChessman leaderChessman;
    public EditMemberController editMemberController;
    public GameObject box;
    public DCWrapContent wrapContent;
    public ChesspieceRow[] rows;
    /************ AUIConstructor field block end, do NOT modify this line! ************/

    int uiTeamIndex = 0;
    /// <summary>
    /// Tells which list the box shows; toggleChessman accepts Leader pieces only when this is true
    /// and Unit pieces only when it is false.
    /// </summary>
    bool isLeaderBox = false;
    /// <summary>
    /// Leader currently picked; it is compared by _id and its _id is what saveTeam sends.
    /// </summary>
    BoxData.ChessData currentLeader;
    /// <summary>
    /// Sorted pieces behind the member box rows, five per row.
    /// </summary>
    List<BoxData.ChessData> memberBoxData;
    List<BoxData.ChessData> leaderBoxData;

    /// <summary>
    /// Backing value for dataChanged; always set it through the property so the save button
    /// updates.
    /// </summary>
    bool _dataChanged;
    /// <summary>
    /// Total members across all groups; addChessData stops at 20.
    /// </summary>
    int memberCount = 0;
    /// <summary>
    /// Optional handler from the page parameter; when set, it takes over clear, back, extra
    /// verification and the follow-up after a save.
    /// </summary>
    ITeamEditAdapter adapter;
    /// <summary>
    /// Current member selection; the order of groups and of members inside them sets every member's
    /// position and the order of saved ids.
    /// </summary>
    List<ChessGroup> groups = new List<ChessGroup>();

    public override string getPageName() {
        return "team edit";
    }

    public override bool canChangeToNews() {
        return false;
    }

    public override LobbyBottomFrame.TabNames tabName() {
        return LobbyBottomFrame.TabNames.Team;
    }

    public override bool isTabEnabled() {
        return false;
    }

    public override bool isTabHidden() {
        return true;
    }

    public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param) {
        setAdapter(param.getParam("adapter") as ITeamEditAdapter);
        // The cast unboxes the parameter, so "uiTeamIndex" must hold an int.
        uiTeamIndex = (int)param.getParam("uiTeamIndex");
        initPage();

        lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_team_edit"), LobbyTitleBar.Size.Normal, onClickBackButton);
        yield return lm.StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());
        if (adapter != null) {
            // The adapter is told the page is ready only after the slide-in tween finishes.
            adapter.pageReady();
        }
    }

    public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
        // Clearing the selection here leaves groups empty for the next initPage, which adds to
        // them.
        removeAdapter();
        clearData();
        lm.hideTitleBar();
        yield return lm.StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640, 0)).waitTweener());
    }

    /// <summary>
    /// With an adapter the adapter handles the whole action. Otherwise the selection is emptied and
    /// the rows are redrawn so their labels reset. Save stays disabled because memberCount is now
    /// 0.
    /// </summary>
    public void onClickClear() {
        if (adapter != null) {
            adapter.onClickClearButton();
            return;
        }
        groups.Clear();
        memberCount = 0;
        editMemberController.clearAllMembers();
        wrapContent.wrapContent(true);
        dataChanged = true;
    }

    public void onClickSort() {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;

        string[] sortings = FilterData.getChessmanSortingNames(l10n);
        int currentSorting = (int)FilterData.readSorting("sort edit", FilterData.ChessSorting.RarityDesc);

        ButtonInfo button = new ButtonInfo();
        button.buttonText = l10n.Get("dialog_btn_ok");
        button.callback = delegate () {
            // The active toggle in radio group 1 has the sorting number as its name, so the name
            // is parsed as an int.
            int sortingNumber = int.Parse(UIToggle.GetActiveToggle(1).name);
            if (sortingNumber != currentSorting) {
                FilterData.writeSorting("sort edit", (FilterData.ChessSorting)sortingNumber);
                // Only the box currently on screen is rebuilt, and only when the sorting actually
                // changed.
                if (isLeaderBox) {
                    setupLeaderBox();
                } else {
                    setupMemberBox();
                }
            }
            lm.dialogController.hideTopDialog();
        };

        List<ButtonInfo> button_list = new List<ButtonInfo>();
        button_list.Add(button);

        lm.dialogController.showLargeDialogWithRadioGroup(l10n.Get("dialog_title_sorting"), sortings, currentSorting, button_list, true);
    }

    /// <summary>
    /// Checks in order: no change, fewer than 20 members, then the adapter's check or the summon
    /// check. If verifyTeam returns false nothing further happens here. A failed summon check shows
    /// a dialog that can still save.
    /// </summary>
    public void onClickSave() {
        if (dataChanged == false) {
            return; // just in case
        }
        if (memberCount < 20) {
            showNotEnoughMemberDialog();
            return;
        }
        if(adapter != null) {
            List<string> memberIds = getMemberChessIdList();
            if(adapter.verifyTeam(memberIds)) {
                saveTeam();
            }
        } else {
            if (verifySummonCondition()) {
                saveTeam();
            } else {
                showSummonConditionDialog();
            }
        }
    }

    public void onClickSwitch() {
        if (isLeaderBox) {
            StartCoroutine(changeToMemberBox());
        } else {
            StartCoroutine(changeToLeaderBox());
        }
    }

    /// <summary>
    /// Leader pieces count only in the leader box and Unit pieces only in the member box; any other
    /// tap plays the alert sound. A member piece that is already selected is removed, otherwise it
    /// is added.
    /// </summary>
    public void toggleChessman(BoxData.ChessData target, ChessmanData chessmanData) {
        LobbyManager lm = LobbyManager.instance;
        if (chessmanData.type == Chessman.ChessmanType.Leader && isLeaderBox) {
            selectLeader(target, chessmanData);
        } else if (chessmanData.type == Chessman.ChessmanType.Unit && isLeaderBox == false) {
            int index = getMemberIndex(target);
            if (index >= 0) {
                removeMember(target);
            } else {
                addMember(target, chessmanData);
            }
        } else {
            lm.playAlertSound();
        }
    }

#region page staff
    /// <summary>
    /// Rebuilds groups from the stored team by adding each member in order. The position
    /// addChessData returns at that moment is collected for each member and passed to the icon
    /// controller. Box pieces and member icons share one UEHTeamEditChessman handler, and the
    /// leader gets the long-press detail handler.
    /// </summary>
    void initPage() {
        BoxData boxData = PlayerPostman.instance.playerData._box;
        ResourceLoader resourceLoader = ResourceLoader.instance;

        BoxData.TeamData teamData = boxData.teams[uiTeamIndex];
        BoxData.ChessData leaderData = teamData.leader;

        List<int> positions = new List<int>(teamData.member.Length);
        for (int i = 0; i < teamData.member.Length; i++) {
            positions.Add(addChessData(teamData.member[i], resourceLoader.getChessmanData(teamData.member[i].chessId)));
        }

        leaderChessman.GetComponent<DCUIEventHandler>().setHandler(new UEHLongPressShowDetail());
        leaderChessman.useData(resourceLoader.getChessmanData(leaderData.chessId), leaderData);
        leaderChessman.handLayout();
        currentLeader = leaderData;

        UEHTeamEditChessman eh = new UEHTeamEditChessman();
        editMemberController.init(teamData, positions, eh);

        for (int j = 0; j < rows.Length; j++) {
            for (int k = 0; k < rows[j].chesspieces.Count; k++) {
                rows[j].chesspieces[k].uiEventHandler.setHandler(eh);
            }
        }

        setupMemberBox();
        // Reset after loading, so the stored team counts as unchanged and save starts disabled.
        dataChanged = false;
        clearButton.isEnabled = true;
        switchButton.isEnabled = true;
    }

    void onClickBackButton() {
        if (adapter != null) {
            adapter.onClickBackButton();
            return;
        }
        LobbyManager lm = LobbyManager.instance;
        // Unsaved changes lead to a warning; with no changes the page goes straight back to
        // "team".
        if (dataChanged) {
            showNotSaveDialog(lm);
        } else{
            lm.changePage(lm.getPage("team"));
        }
    }

    void showNotSaveDialog(LobbyManager lm) {
        DCLocalization l10n = DCLocalization.instance;

        ButtonInfo leaveButtonInfo = new ButtonInfo();
        leaveButtonInfo.buttonColor = Dialog.ButtonColor.Red;
        leaveButtonInfo.buttonText = l10n.Get("dialog_btn_leave_edit");
        // The red button leaves and drops the changes; the other button only closes the dialog so
        // editing can continue.
        leaveButtonInfo.callback = delegate() {
            lm.dialogController.hideTopDialogThen(() => { lm.changePage(lm.getPage("team")); });
        };

        List<ButtonInfo> buttonList = new List<ButtonInfo>();
        buttonList.Add(leaveButtonInfo);
        buttonList.Add(lm.dialogController.okThenCloseButton("dialog_btn_edit_team"));
        lm.dialogController.showMediumDialog(l10n.Get("dialog_ttl_warn"), l10n.Get("dialog_msg_not_save_team"), buttonList, true);
    }

    void showNotEnoughMemberDialog() {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;

        List<ButtonInfo> buttonList = new List<ButtonInfo>();
        buttonList.Add(lm.dialogController.okThenCloseButton("dialog_btn_edit_team"));
        // The member count in the message is filled in from the same constant 20 that save
        // requires.
        lm.dialogController.showMediumDialog(l10n.Get("dialog_ttl_warn"), l10n.Get("dialog_msg_not_enough_team_member").Replace("{num}", 20.ToString()), buttonList, true);
    }

    void showSummonConditionDialog() {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;

        List<ButtonInfo> buttonList = new List<ButtonInfo>();

        ButtonInfo saveButtonInfo = new ButtonInfo();
        saveButtonInfo.buttonColor = Dialog.ButtonColor.Red;
        saveButtonInfo.buttonText = l10n.Get("btn_save");
        saveButtonInfo.callback = delegate() {
            // Saving from this dialog calls saveTeam directly and skips the summon check.
            lm.dialogController.hideTopDialogThen(saveTeam);
        };
        buttonList.Add(saveButtonInfo);

        buttonList.Add(lm.dialogController.okThenCloseButton("dialog_btn_edit_team"));

        // The preference is 1 while reminders are on. The toggle is "don't ask again", so it
        // starts checked when the preference is 0.
        int disableReminder = PlayerPrefs.GetInt("enable team remind", 1) == 0 ? 1 : 0;
        DialogMedium dialog = lm.dialogController.showMediumDialog(l10n.Get("dialog_ttl_warn"), l10n.Get("dialog_msg_hard_summon_remind"), l10n.Get("lbl_dont_ask_again"), disableReminder == 1, buttonList, true);

        EventDelegate.Set(dialog.descToggle.onChange, delegate() {
            // Checking the toggle stores 0, which makes verifySummonCondition skip the check from
            // then on.
            PlayerPrefs.SetInt("enable team remind", dialog.descToggle.value ? 0 : 1);
        });
    }
#endregion

#region box loader
    void setupMemberBox() {
        isLeaderBox = false;
        BoxData playerBox = PlayerPostman.instance.playerData._box;
        FilterData.ChessSorting currentSorting = FilterData.readSorting("sort edit", FilterData.ChessSorting.RarityDesc);
        memberBoxData = FilterData.sortChesspieces(playerBox.chesspieces, currentSorting, false, true);

        // One row per five pieces, rounded up; for example 23 pieces give 5 rows.
        wrapContent.rowCount = Mathf.CeilToInt(memberBoxData.Count / 5.0f);
        wrapContent.onUpdateItem = onUpdateBoxItem;
        wrapContent.Start();
        wrapContent.dragScrollView.scrollView.verticalScrollBar.value = 0;
    }

    void onUpdateBoxItem(GameObject o, int index, int rowIndex) {
        // Rows outside the data range are ignored.
        if (rowIndex < 0 || rowIndex >= wrapContent.rowCount) {
            return;
        }

        ResourceLoader rl = ResourceLoader.instance;
        DCLocalization l10n = DCLocalization.instance;
        ChesspieceRow row = o.GetComponent<ChesspieceRow>();

        int start = rowIndex * 5;
        // Slots past the last piece are hidden; for example with 23 pieces, row 4 covers pieces
        // 20–22 and its last two slots are hidden.
        int end = Mathf.Min(start + 5, memberBoxData.Count);
        BoxStatus status;
        DisplayChessman chessman;

        for (int i = start, j = 0; i < start+5; i++, j++) {
            chessman = row.chesspieces[j];
            if (i >= end) {
                chessman.hiddenLayout();
            } else {
                chessman.useData(rl.getChessmanData(memberBoxData[i].chessId), memberBoxData[i]);
                chessman.handLayout();

                status = getChessmanBoxStatus(memberBoxData[i]);
                // Selected pieces are labelled without a mask. Pieces whose chessId group is at
                // its limit are masked and marked full.
                if (status == BoxStatus.Default) {
                    chessman.hasMask = false;
                    chessman.clearLabel();
                } else if (status == BoxStatus.Selected) {
                    chessman.hasMask = false;
                    chessman.setLabel(l10n.Get("lbl_team_member_selected"), Constants.ChessmanLabelMarkedColor);
                } else if (status == BoxStatus.Full) {
                    chessman.hasMask = true;
                    chessman.setLabel(l10n.Get("lbl_team_member_full"), Constants.ChessmanLabelWarningColor);
                }
            }
        }
    }
#endregion

#region member control
    /// <summary>
    /// Only called when getMemberIndex found the piece, so removeChessData returns a valid
    /// position. That position is taken before the removal and tells the controller which icon to
    /// hide.
    /// </summary>
    void removeMember(BoxData.ChessData chessData) {
        LobbyManager.instance.playCancelSound();

        int memberIndex = removeChessData(chessData);
        editMemberController.unselectMember(memberIndex);

        dataChanged = true;
        wrapContent.wrapContent(true);
    }

    void addMember(BoxData.ChessData chessData, ChessmanData chessmanData) {
        int position = addChessData(chessData, chessmanData);

        // A result of -1 means the team has 20 members or this chessId is at its limit, and only
        // the alert sound plays.
        if (position >= 0) {
            LobbyManager.instance.playConfirmSound();
            editMemberController.selectMember(position, chessData, chessmanData);
            dataChanged = true;
            wrapContent.wrapContent(true);
        } else {
            LobbyManager.instance.playAlertSound();
        }
    }

    /// <summary>
    /// The save button is on only while there are changes and exactly 20 members. Callers update
    /// memberCount first and then set this property, so the button reflects the new count.
    /// </summary>
    bool dataChanged {
        get { return _dataChanged; }
        set {
            _dataChanged = value;
            saveButton.isEnabled = (_dataChanged == true) && (memberCount == 20);
        }
    }

    /// <summary>
    /// UI input is blocked while the box slides out to x = 640, gets refilled, and slides back,
    /// keeping its y. Clear is enabled only in the member box.
    /// </summary>
    IEnumerator changeToMemberBox() {
        LobbyManager lm = LobbyManager.instance;
        lm.blockUI();

        clearButton.isEnabled = true;
        yield return StartCoroutine(lm.tweenObjectPosition(box, new Vector3(640, box.transform.localPosition.y)).waitTweener());
        setupMemberBox();
        yield return StartCoroutine(lm.tweenObjectPosition(box, new Vector3(0, box.transform.localPosition.y)).waitTweener());

        lm.releaseUI();
        yield return null;
    }

    IEnumerator changeToLeaderBox() {
        LobbyManager lm = LobbyManager.instance;
        lm.blockUI();

        clearButton.isEnabled = false;
        yield return StartCoroutine(lm.tweenObjectPosition(box, new Vector3(640, box.transform.localPosition.y)).waitTweener());
        setupLeaderBox();
        yield return StartCoroutine(lm.tweenObjectPosition(box, new Vector3(0, box.transform.localPosition.y)).waitTweener());

        lm.releaseUI();
        yield return null;
    }

    void setupLeaderBox() {
        isLeaderBox = true;
        BoxData playerBox = PlayerPostman.instance.playerData._box;
        FilterData.ChessSorting currentSorting = FilterData.readSorting("sort edit", FilterData.ChessSorting.RarityDesc);
        // Same sorting preference as the member box, with the two flags reversed.
        leaderBoxData = FilterData.sortChesspieces(playerBox.chesspieces, currentSorting, true, false);

        wrapContent.rowCount = Mathf.CeilToInt(leaderBoxData.Count / 5.0f);
        wrapContent.onUpdateItem = onUpdateLeaderBoxItem;
        wrapContent.Start();
        wrapContent.dragScrollView.scrollView.verticalScrollBar.value = 0;
    }

    void onUpdateLeaderBoxItem(GameObject o, int index, int rowIndex) {
        if (rowIndex < 0 || rowIndex >= wrapContent.rowCount) {
            return;
        }

        ResourceLoader rl = ResourceLoader.instance;
        DCLocalization l10n = DCLocalization.instance;
        ChesspieceRow row = o.GetComponent<ChesspieceRow>();

        int start = rowIndex * 5;
        int end = Mathf.Min(start + 5, leaderBoxData.Count);
        DisplayChessman chessman;

        for (int i = start, j = 0; i < start+5; i++, j++) {
            chessman = row.chesspieces[j];
            if (i >= end) {
                chessman.hiddenLayout();
            } else {
                chessman.useData(rl.getChessmanData(leaderBoxData[i].chessId), leaderBoxData[i]);
                chessman.handLayout();
                // The current leader is marked selected first. Other leaders are masked only when
                // their rankLimit is above the player's rank.
                if (leaderBoxData[i]._id == currentLeader._id) {
                    chessman.hasMask = false;
                    chessman.setLabel(l10n.Get("lbl_team_member_selected"), Constants.ChessmanLabelMarkedColor);
                } else if (chessman.getChessmanData().rankLimit > PlayerPostman.instance.playerData.rank) {
                    chessman.hasMask = true;
                    chessman.setLabel(l10n.Get("lbl_leader_rank_not_enough"), Constants.ChessmanLabelWarningColor);
                } else {
                    chessman.hasMask = false;
                    chessman.clearLabel();
                }
            }
        }
    }

    void selectLeader(BoxData.ChessData chessData, ChessmanData chessmanData) {
        LobbyManager lm = LobbyManager.instance;

        // Picking the current leader again plays the confirm sound and changes nothing. A leader
        // whose rank limit is too high plays the alert sound.
        if (chessData._id != currentLeader._id) {
            if (chessmanData.rankLimit > PlayerPostman.instance.playerData.rank) {
                lm.playAlertSound();
            } else {
                lm.playConfirmSound();
                currentLeader = chessData;
                leaderChessman.useData(chessmanData, chessData);
                dataChanged = true;
                wrapContent.wrapContent(true);
            }
        } else {
            lm.playConfirmSound();
        }
    }
#endregion

#region verify team
    bool verifySummonCondition() {
        // Runs only while the reminder preference is 1; otherwise any team passes.
        if (PlayerPrefs.GetInt("enable team remind", 1) == 1) {
            ResourceLoader rl = ResourceLoader.instance;
            // The list has one chessId per member, so repeated pieces of the same kind each count.
            List<string> memberIds = getMemberChessIdList();
            int count = 0;
            ChessmanData chessmanData = null;
            List<ChessmanComponentData> componentData = null;

            for (int i = 0; i < memberIds.Count; i++) {
                chessmanData = rl.getChessmanData(memberIds[i]);
                componentData = chessmanData.getComponents<IChessmanAction>();
                if (componentData != null && componentData.Count > 0) {
                    for (int j = 0; j < componentData.Count; j++) {
                        if (ConditionManager.isSummonCondition(componentData[j].name)) {
                            count++;
                            break; // if one action is summon, the chessman is summon
                        }
                    }
                    // Actions and conditions are checked separately, so one chessman can add up to
                    // 2. The check fails as soon as the count goes above 5, that is on the sixth
                    // increment.
                    if (count > 5) {
                        return false;
                    }
                }

                if (chessmanData.conditions != null) {
                    for (int j = 0; j < chessmanData.conditions.Length; j++) {
                        if (ConditionManager.isSummonCondition(chessmanData.conditions[j].name)) {
                            count++;
                            break; // if one action is summon, the chessman is summon
                        }
                    }
                    if (count > 5) {
                        return false;
                    }
                }
            }
            return true;
        } else {
            return true;
        }
    }
#endregion

#region communication with server
    void saveTeam() {
        LobbyManager lm = LobbyManager.instance;

        // Member _ids are sent in group order, the same order as the icon positions. A retry from
        // the error handler runs this method again.
        string[] memberIds = getAllMemberId();
        string leaderId = currentLeader._id;

        lm.dialogController.showConnecting();
        TeamPostman.instance.editTeam(uiTeamIndex, leaderId, memberIds, saveOK, handleEditTeamError);
    }

    void saveOK() {
        LobbyManager lm = LobbyManager.instance;
        // Clearing the flag turns save off and stops the back button from warning about unsaved
        // changes.
        dataChanged = false;

        if(adapter != null) {
            lm.dialogController.hideConnectionDialogThen(adapter.saveOK);
        } else {
            List<ButtonInfo> buttonList = new List<ButtonInfo>();
            buttonList.Add(lm.dialogController.connectionOKThenCloseButton(null));

            lm.dialogController.showConnectionMessage(DCLocalization.instance.Get("dialog_msg_save_team_ok"), buttonList);
        }
    }

    void handleEditTeamError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
        LobbyManager lm = LobbyManager.instance;

        lm.handleError(errorCode, code, errorMessage, saveTeam, lm.dialogController.hideConnectionDialog);
    }
#endregion

#region helper
    /// <summary>
    /// Repeats the group's chessId once for each member in it; for example a group of 3 adds its
    /// chessId 3 times.
    /// </summary>
    List<string> getMemberChessIdList() {
        List<string> idList = new List<string>(20);
        for (int i = 0; i < groups.Count; i++) {
            for (int j = 0; j < groups[i].members.Count; j++) {
                // because we only need chessId, so we don't need to put member into it
                idList.Add(groups[i].chessId);
            }
        }
        return idList;
    }

    string[] getAllMemberId() {
        // A fixed 20 slots; save is reached only after the 20-member check, so every slot is
        // filled.
        string[] ids = new string[20];
        int index = 0;
        for (int i = 0; i < groups.Count; i++) {
            for (int j = 0; j < groups[i].members.Count; j++) {
                ids[index] = groups[i].members[j];
                index++;
            }
        }
        return ids;
    }
#endregion

#region chess group logic
    /// <summary>
    /// Members sharing one chessId; limit comes from that chessman's data and caps how many copies
    /// join the team.
    /// </summary>
    class ChessGroup {
        public string chessId;
        public List<string> members; // element is member _id not chessId
        public int limit;
        public ChessGroup(string id, int limitNumber) {
            chessId = id;
            limit = limitNumber;
            members = new List<string>(limit);
        }

        public int getRemainSpace() {
            return limit - members.Count;
        }

        public bool containsMember(string _id) {
            return members.Contains(_id);
        }

        ~ChessGroup() {
            if(members != null)
                members.Clear();
        }
    }

    void clearData() {
        groups.Clear();
        memberCount = 0;
        memberBoxData = null;
        leaderBoxData = null;
    }

    enum BoxStatus {
        Default = 0,
        Selected,
        Full
    }

    /// <summary>
    /// Selected comes before Full, so a selected piece in a full group still shows as selected.
    /// </summary>
    BoxStatus getChessmanBoxStatus(BoxData.ChessData chessData) {
        string chessId = ChessmanData.getChessId(chessData.chessId);
        ChessGroup group = getGroupById(chessId);
        if (group == null) {
            return BoxStatus.Default;
        }
        if (group.containsMember(chessData._id)) {
            return BoxStatus.Selected;
        }
        if (group.getRemainSpace() == 0) {
            return BoxStatus.Full;
        }
        return BoxStatus.Default;
    }

    /// <summary>
    /// A new chessId adds a group at the end, so its member goes last. A repeated chessId goes
    /// after its group's other members and pushes later members right. Example: groups A[a1] and
    /// B[b1], adding a2 gives position 1 and moves b1 to 2, matching selectMember's shift. The key
    /// here comes from chessmanData.getChessId(), which has to match
    /// ChessmanData.getChessId(chessData.chessId) used for lookups elsewhere.
    /// </summary>
    int addChessData(BoxData.ChessData chessData, ChessmanData chessmanData) {
        if (memberCount == 20) {
            return -1;
        }

        string chessId = chessmanData.getChessId();
        ChessGroup chessGroup = getGroupById(chessId);
        if (chessGroup == null) {
            chessGroup = new ChessGroup(chessId, chessmanData.limit);
            chessGroup.members.Add(chessData._id);
            groups.Add(chessGroup);
            memberCount++;
            return getMemberIndex(chessData);
        } else {
            if (chessGroup.limit > chessGroup.members.Count) {
                chessGroup.members.Add(chessData._id);
                memberCount++;
                return getMemberIndex(chessData);
            } else {
                return -1;
            }
        }
    }

    int removeChessData(BoxData.ChessData chessData) {
        ChessGroup chessGroup = getGroupById(ChessmanData.getChessId(chessData.chessId));
        if (chessGroup == null) {
            Debug.LogWarning("[PageTeamEdit][removeChessData] Chessman isn't a member of team. " + chessData.chessId + " " + chessData._id);
            return -1;
        }

        // The position is read before the removal so it names the slot the piece held. An empty
        // group is dropped, which moves later groups forward by one.
        int memberIndex = getMemberIndex(chessData);
        if (memberIndex < 0) {
            Debug.LogWarning("[PageTeamEdit][removeChessData] Chessman isn't a member of team. " + chessData.chessId + " " + chessData._id);
            return -1;
        }

        chessGroup.members.Remove(chessData._id);
        if (chessGroup.members.Count == 0) {
            groups.Remove(chessGroup);
            chessGroup = null;
        }

        memberCount--;
        return memberIndex;
    }

    /// <summary>
    /// Position is the size of all earlier groups plus the index inside the group. Example:
    /// A[a1,a2] and B[b1] give b1 2 + 0 = 2.
    /// </summary>
    int getMemberIndex(BoxData.ChessData chessData) {
        string chessId = ChessmanData.getChessId(chessData.chessId);
        ChessGroup chessGroup = getGroupById(chessId);
        if (chessGroup == null) {
            return -1;
        }
        int inGroupIndex = chessGroup.members.IndexOf(chessData._id);
        if (inGroupIndex < 0) {
            return -1;
        }
        int totalIndex = 0;
        int currentGroupIndex = groups.IndexOf(chessGroup);
        for (int i = 0; i < currentGroupIndex; i++) {
            totalIndex += groups[i].members.Count;
        }
        totalIndex += inGroupIndex;
        return totalIndex;
    }

    ChessGroup getGroupById(string chessId) {
        for (int i = 0; i < groups.Count; i++) {
            if(chessId == groups[i].chessId) {
                return groups[i];
            }
        }
        return null;
    }
#endregion
#region Edit Team Techs
    void setAdapter(ITeamEditAdapter teamEditAdapter) {
        // A missing "adapter" parameter leaves this null, which selects the page's own clear, back
        // and save behaviour.
        adapter = teamEditAdapter;
    }
    void removeAdapter() {
        adapter = null;
    }
#endregion
}
