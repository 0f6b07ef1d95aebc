/*
 * Shows the confirmation step before a mission starts, for the companion passed in when the page
 * opens. enter stores that companion, writes the current mission's keeper text and avatar into the
 * description, builds the team slots with the companion's support leader, and centres on the
 * player's saved selected team. Pressing start first saves a changed team selection on the server,
 * and that request's success callback requests the mission. When the mission request succeeds, the
 * battle data is stored and gameplay begins. A failed request can be retried through the same
 * method, and cancelling only hides the connecting dialog. companion is set in enter and cleared
 * in leave, and both requests read it in between.
 */
using System.Collections;
using UnityEngine;

public class PageTeamConfirm : PageTeam {
    /// <summary>
    /// Companion from the "companion" page parameter; its displayId and support leader are sent
    /// with the mission request and decide the stranger warning.
    /// </summary>
    PlayerInfoData companion;

    public override string getPageName() {
        return "team confirm";
    }

    public override bool canChangeToNews() {
        return true;
    }

    public override LobbyBottomFrame.TabNames tabName() {
        return LobbyBottomFrame.TabNames.Dungeon;
    }

    public override bool isTabEnabled() {
        return true;
    }

    public override bool isTabHidden() {
        return false;
    }

    public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param) {
        DCLocalization l10n = DCLocalization.instance;

        // The "as" cast gives null when the parameter is not a PlayerInfoData, and
        // confirmPageLayout and initSlotPanel both read companion right after, so the caller must
        // supply one.
        companion = param.getParam("companion") as PlayerInfoData;
        confirmPageLayout();

        initSlotPanel(ResourceLoader.instance.getChessmanData(companion.getSupportLeader()));

        // Centring waits until the end of the frame, so it runs after the slots set up by
        // initSlotPanel.
        yield return new WaitForEndOfFrame();
        slotCenter.CenterOn(teamSlots[PlayerPostman.instance.playerData._box.selectedTeam].transform);
        // The title bar's back action returns to the "companion" page.
        lm.showTitleBar(l10n.Get("lobby_ttl_select_team"), LobbyTitleBar.Size.Normal, changeToPreviousPage);
        yield return lm.StartCoroutine(lm.tweenObjectPosition(gameObject, activePosition).waitTweener());
    }

    public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
        companion = null;
        return base.leave(lm, param);
    }

    void changeToPreviousPage() {
        LobbyManager lm = LobbyManager.instance;
        lm.changePage(lm.getPage("companion"));
    }

    void confirmPageLayout() {
        LobbyManager lm = LobbyManager.instance;
        DCLocalization l10n = DCLocalization.instance;
        ResourceLoader rl = ResourceLoader.instance;

        NGUITools.SetActiveSelf(descObject, true);

        mainButton.GetComponentInChildren<UILabel>().text = DCLocalization.instance.Get("btn_start_mission");
        EventDelegate.Set(mainButton.onClick, new EventDelegate.Callback(onClickStart));

        PlayerMissionData.MissionData missionData = (lm.getPage("missions") as PageMissions).getCurrentMissionData();
        string descText = l10n.Get(missionData.keeperDesc, true);
        // A stranger companion adds the warning as its own line above the keeper description.
        if (RelationshipPostman.instance.getCompanionData().isStranger(companion.displayId)) {
            descText = l10n.Get("keeper_stranger_warn") + "\n" + descText;
        }
        descLabel.text = descText;

        ChessmanData data = rl.getChessmanData(missionData.keeperId);
        // The atlas path is built by putting the chessman's atlas name into the "{atlas}"
        // placeholder.
        keeperAvatar.atlas = rl.getAtlas("Atlas/Chessman/{atlas}".Replace("{atlas}", data.atlas));
        keeperAvatar.spriteName = data.sprite;
    }

    void onClickStart() {
        // When the shown team differs from the saved selection, the selection is saved first and
        // requestPlayMission runs as its success callback, so the mission always starts with the
        // shown team.
        if (uiTeamIndex != PlayerPostman.instance.playerData._box.selectedTeam) {
            changeSelectedTeam();
        } else {
            requestPlayMission();
        }
    }

    void changeSelectedTeam() {
        LobbyManager lm = LobbyManager.instance;

        lm.dialogController.showConnecting();
        TeamPostman.instance.changeSelectedTeam(uiTeamIndex, requestPlayMission, handleChangeTeamError);
    }

    void requestPlayMission() {
        LobbyManager lm = LobbyManager.instance;
        PageMissions pm = lm.getPage("missions") as PageMissions;

        lm.dialogController.showConnecting();
        // Sends mission type, group, mission, companion and support leader; the connecting dialog
        // stays up until a callback hides it.
        MissionPostman.instance.requestPlayMission(
            pm.getCurrentMissionType().ToString(),
            pm.getCurrentGroupData().groupId,
            pm.getCurrentMissionData().missionId,
            companion.displayId,
            companion.getSupportLeader(),
            requestPlayMissionOK,
            handleRequestPlayMissionError
        );
    }

    void requestPlayMissionOK(string battleId, DungeonData dungeonData) {
        LobbyManager lm = LobbyManager.instance;
        PageMissions pageMissions = lm.getPage("missions") as PageMissions;
        PlayerMissionData.MissionData missionData = pageMissions.getCurrentMissionData();
        PlayerInfoData strangerData = null;

        // Only a stranger companion is passed to saveBattleData; for any other companion null is
        // passed.
        if (RelationshipPostman.instance.getCompanionData().isStranger(companion.displayId)) {
            strangerData = companion;
        }
        lm.saveBattleData(battleId, dungeonData, pageMissions.getCurrentGroupData(), missionData, strangerData);
        // Gameplay starts with the mission's stamina cost only after the connecting dialog has
        // closed.
        lm.dialogController.hideConnectionDialogThen(() => { lm.enterGamePlay(missionData.stamina); });
    }

    void handleChangeTeamError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
        LobbyManager lm = LobbyManager.instance;

        // The retry action is changeSelectedTeam, so a retry sends the team change again and then
        // the mission request.
        lm.handleError(errorCode, code, errorMessage, changeSelectedTeam, lm.dialogController.hideConnectionDialog);
    }

    void handleRequestPlayMissionError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
        LobbyManager lm = LobbyManager.instance;

        lm.handleError(errorCode, code, errorMessage, requestPlayMission, lm.dialogController.hideConnectionDialog);
    }
}
