/*
 * Lists the missions of the group currently selected on the "missions" page and starts one when it
 * is picked. On enter, the group's computed missions are copied, reversed and bound row by row to
 * the wrap content through onUpdateWrapItem. The "missions" page holds the shared current group,
 * mission and type. A click writes the chosen mission back there. Puzzle missions then pass a
 * confirmation dialog before requestPlayMission, while other types move to the "companion" page. A
 * successful play request saves the battle data and enters gameplay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PageSubMissions : LobbyPage {

	public DCWrapContent wrapContent;

	private MissionPostman.MissionType currentMissionType;
	/// <summary>
	/// A separate copy, so Reverse does not reorder the group's own list; row i shows entry i, so
	/// for missions [a, b, c] row 0 shows c.
	/// </summary>
	private List<PlayerMissionData.MissionData> computedMissionData;
	
	public override string getPageName() {
		return "sub missions";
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
	
	#region Page Transition

	/// <summary>
	/// The list is built before the slide-in tween starts; the title bar's back action returns to
	/// the "missions" page.
	/// </summary>
	public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param) {
		initWrap();
		
		string groupName = DCLocalization.instance.Get(getGroupData().groupName, true);
		lm.showTitleBar(groupName, LobbyTitleBar.Size.Long, delegate() {
			lm.changePage(lm.getPage("missions"));
		});
		
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, Vector3.zero).waitTweener());
	}

	public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
		if (computedMissionData != null) {
			computedMissionData.Clear();
		}
		lm.hideTitleBar();
		
		yield return StartCoroutine(lm.tweenObjectPosition(gameObject, new Vector3(640, 0, 0)).waitTweener());
	}

	#endregion

	#region Request Play Mission
	
	/// <summary>
	/// Type, group id and mission id are read from the "missions" page at send time; the error
	/// handler passes this method back as its retry.
	/// </summary>
	private void requestPlayMission() {
		LobbyManager lm = LobbyManager.instance;
		lm.dialogController.showConnecting();
		MissionPostman.instance.requestPlayMission(currentMissionType.ToString(), getGroupData().groupId, getCurrentMissionData().missionId,
			requestPlayMissionOK, handleRequestPlayMissionError);
	}

	/// <summary>
	/// The mission read here is used both for the saved battle data and for the stamina passed to
	/// enterGamePlay, which runs only after the connection dialog closes.
	/// </summary>
	private void requestPlayMissionOK(string battleId, DungeonData dungeonData) {
		LobbyManager lm = LobbyManager.instance;
		PlayerMissionData.MissionData missionData = getCurrentMissionData();
		lm.saveBattleData(battleId, dungeonData, getGroupData(), missionData, null);
		
		lm.dialogController.hideConnectionDialogThen(delegate() {
			lm.enterGamePlay(missionData.stamina);
		});
	}
	
	private void handleRequestPlayMissionError(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		LobbyManager lm = LobbyManager.instance;
		lm.handleError(errorCode, code, errorMessage, requestPlayMission, lm.dialogController.hideConnectionDialog);
	}
	
	#endregion

	#region Wrap

	/// <summary>
	/// Setting the vertical scrollbar to 0 after Start returns the list to its starting scroll
	/// position on each entry.
	/// </summary>
	private void initWrap() {
		LobbyManager lm = LobbyManager.instance;
		currentMissionType = ((PageMissions)lm.getPage("missions")).getCurrentMissionType();
		
		PlayerMissionData.MissionGroupData groupData = getGroupData();
		computedMissionData = new List<PlayerMissionData.MissionData>(groupData.getComputedMissionData());
		computedMissionData.Reverse();
		
		wrapContent.rowCount = computedMissionData.Count;
		wrapContent.onUpdateItem = onUpdateWrapItem;
		wrapContent.Start();
		
		wrapContent.dragScrollView.scrollView.verticalScrollBar.value = 0;
	}
	
	/// <summary>
	/// Rows outside 0 to rowCount - 1 are left unbound.
	/// </summary>
	private void onUpdateWrapItem(GameObject o, int index, int rowIndex) {
		if (rowIndex < 0 || rowIndex >= wrapContent.rowCount) {
			return;
		}

		LobbyMissionButton button = o.GetComponent<LobbyMissionButton>();
		button.useSubMissionData(getGroupData(), computedMissionData[rowIndex], currentMissionType);
		button.onClickButton = onClickButton;
	}
	
	/// <summary>
	/// An enabled button stores its mission and continues. For a disabled button whose mission
	/// costs more than the player's max stamina, only a notice is shown. Any other disabled button
	/// opens the "mid gem" page's stamina recharge prompt, with the server's gem cost filled into
	/// {gem}.
	/// </summary>
	private void onClickButton(LobbyMidButton button) {
		LobbyManager lm = LobbyManager.instance;
		DCLocalization l10n = DCLocalization.instance;
		LobbyMissionButton vBtn = button as LobbyMissionButton;
		
		NGUITools.PlaySound(lm.audioClipConfirm);
		if (vBtn.isEnabled) {
			setCurrentMissionData(vBtn.getSubMissionData());
			if (currentMissionType == MissionPostman.MissionType.puzzle) {
				showPuzzleNoteDialog();
			} else {
				lm.changePage(lm.getPage("companion"));
			}
		} else if (vBtn.getSubMissionData().stamina > PlayerPostman.instance.playerData.maxStamina) {
			List<ButtonInfo> buttons = new List<ButtonInfo>();
			buttons.Add(lm.dialogController.okThenCloseButton(null));
			lm.dialogController.showSmallDialog(l10n.Get("dialog_msg_not_enough_max_stamina"), buttons, true);
		} else {
			string msg = l10n.Get("dialog_msg_recharge_stamina_not_enough_gem");
			msg = msg.Replace("{gem}", Authentication.instance.getServerSetting().gemCostRecharge.ToString());
			((PageMidGem)lm.getPage("mid gem")).performClickRechargeStaminaButton(msg, null);
		}
	}

	/// <summary>
	/// The play button closes this dialog before sending the request; cancel only closes it.
	/// </summary>
	private void showPuzzleNoteDialog() {
		DCLocalization l10n = DCLocalization.instance;
		LobbyManager lm = LobbyManager.instance;
		
		ButtonInfo playButton = new ButtonInfo();
		playButton.buttonText = l10n.Get("dialog_btn_puzzle_ok");
		playButton.buttonColor = Dialog.ButtonColor.Red;
		playButton.callback = delegate() {
			lm.dialogController.hideTopDialogThen(requestPlayMission);
		};
		
		List<ButtonInfo> buttons = new List<ButtonInfo>();
		buttons.Add(playButton);
		buttons.Add(lm.dialogController.okThenCloseButton("dialog_btn_puzzle_cancel"));
		
		lm.dialogController.showMediumDialog(null, l10n.Get("dialog_puzzle_message"), buttons, true);
	}

	#endregion

	/// <summary>
	/// These helpers reach the "missions" page, which owns the selected group and mission; each
	/// cast assumes that page is a PageMissions.
	/// </summary>
	private PlayerMissionData.MissionGroupData getGroupData() {
		LobbyManager lm = LobbyManager.instance;
		return ((PageMissions)lm.getPage("missions")).getCurrentGroupData();
	}
	
	private PlayerMissionData.MissionData getCurrentMissionData() {
		LobbyManager lm = LobbyManager.instance;
		return ((PageMissions)lm.getPage("missions")).getCurrentMissionData();
	}
	
	private void setCurrentMissionData(PlayerMissionData.MissionData missionData) {
		LobbyManager lm = LobbyManager.instance;
		((PageMissions)lm.getPage("missions")).setCurrentMissionData(missionData);
	}
}
