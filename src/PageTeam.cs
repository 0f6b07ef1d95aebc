/*
 * Shows the player's teams as a row of swipeable slots, with page dots and arrows that follow the
 * centered slot. On enter, initSlotPanel fills each slot from the box's teams and registers
 * onCenterChange, and one frame later the selected team's slot is centered. uiTeamIndex tracks the
 * centered slot. On leave, saveBeforeLeave sends it to the server when it differs from the saved
 * selection, and leave waits on isLeaveOK before sliding out. The edit button hands uiTeamIndex to
 * the "team edit" page.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PageTeam : LobbyPage {
	
	/// <summary>
	/// onCenterChange walks this many entries, so dots and teamSlots need at least this many
	/// elements.
	/// </summary>
	public int maxTeamNumber = 5;
	
	public Vector3 inactivePosition;
	public Vector3 activePosition;
	
	public GameObject teamObject; // team button(s) & slot panel
	public GameObject descObject; // team desc
	
	public GameObject leftArrow;
	public GameObject rightArrow;
	
	public UIGrid pageNavigation;
	public UISprite[] dots;
	
	public UIPanel slotPanel;
	public UICenterOnChild slotCenter;
	public TeamSlot[] teamSlots;
	
	public UIButton mainButton;
	public UILabel descLabel;
	public UISprite keeperAvatar;
	
	protected int uiTeamIndex; // index of team that player are viewing on ui
	protected int teamNumber;
	/// <summary>
	/// Set only by leaveOK; leave polls it each frame, so the page stays until the save succeeds or
	/// no save is needed.
	/// </summary>
	private bool isLeaveOK;
	
	public override string getPageName() {
		return "team";
	}

	public override bool canChangeToNews() {
		return true;
	}
	
	public override bool isTabEnabled() {
		return true;
	}
	
	public override bool isTabHidden() {
		return false;
	}

	public override LobbyBottomFrame.TabNames tabName() {
		return LobbyBottomFrame.TabNames.Team;
	}
	
	#region Page Transition
	
	public override IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param) {
		DCLocalization l10n = DCLocalization.instance;
		
		teamPageLayout();
		
		initSlotPanel(null);
		yield return new WaitForEndOfFrame();
		slotCenter.CenterOn(teamSlots[PlayerPostman.instance.playerData._box.selectedTeam].transform);

		lm.showTitleBar(l10n.Get("lobby_ttl_team"), LobbyTitleBar.Size.Normal, null);
		
		yield return lm.StartCoroutine(lm.tweenObjectPosition(gameObject, activePosition).waitTweener());
	}
	
	public override IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param) {
		saveBeforeLeave();
		while (!isLeaveOK) {
			yield return null;
		}
		lm.hideTitleBar();
		
		yield return lm.StartCoroutine(lm.tweenObjectPosition(gameObject, inactivePosition).waitTweener());
	}
	
	#endregion
	
	/// <summary>
	/// Each slot's init receives supportData; enter passes null.
	/// </summary>
	protected void initSlotPanel(ChessmanData supportData) {
		BoxData box = PlayerPostman.instance.playerData._box;
		uiTeamIndex = box.selectedTeam;
		teamNumber = box.teams.Length;
		
		for (int i = 0; i < teamNumber; i++) {
			teamSlots[i].init(box.teams[i], supportData);
		}
		
		slotCenter.onCenter = onCenterChange;
	}
	
	//	New onCenter() callback for UICenterOnChild.
	protected void onCenterChange(GameObject o) {
		TeamSlot slot = o.GetComponent<TeamSlot>();
		uiTeamIndex = slot.teamIndex;
		
		// Only the centered slot and its direct neighbours stay active. For example, with 4 teams
		// and slot 2 centered, slots 1 to 3 are shown and slot 0 is hidden. Entries past
		// teamNumber are hidden, and the arrows hide at the first and last team.
		for (int i = 0; i < maxTeamNumber; i++) {
			if (i >= teamNumber) {
				NGUITools.SetActiveSelf(dots[i].gameObject, false);
				NGUITools.SetActiveSelf(teamSlots[i].gameObject, false);
				
			} else {
				if (i == uiTeamIndex) {
					dots[i].spriteName = "slider selected";
				} else {
					dots[i].spriteName = "slider";
				}
				NGUITools.SetActiveSelf(teamSlots[i].gameObject, (Mathf.Abs(i - uiTeamIndex) <= 1));
			}
		}
		
		pageNavigation.Reposition();
		
		NGUITools.SetActiveSelf(leftArrow, uiTeamIndex != 0);
		NGUITools.SetActiveSelf(rightArrow, uiTeamIndex != teamNumber - 1);
	}
	
	/// <summary>
	/// A retry from handleError reruns this whole method, which compares against the saved
	/// selection again; leaveOK hides the connecting dialog and releases leave.
	/// </summary>
	private void saveBeforeLeave() {
		isLeaveOK = false;
		
		if (uiTeamIndex != PlayerPostman.instance.playerData._box.selectedTeam) {
			LobbyManager lm = LobbyManager.instance;
			lm.dialogController.showConnecting();
			
			TeamPostman.instance.changeSelectedTeam(uiTeamIndex, leaveOK, 
			(ServerConnection.ErrorCode errorCode, string code, string errorMessage) => {
				lm.handleError(errorCode, code, errorMessage, saveBeforeLeave, null);
			});
		} else {
			leaveOK();
		}
	}

	private void leaveOK() {
		LobbyManager.instance.dialogController.hideConnectionDialog();
		isLeaveOK = true;
	}

	private void teamPageLayout() {
		NGUITools.SetActiveSelf(descObject, false);
		
		mainButton.GetComponentInChildren<UILabel>().text = DCLocalization.instance.Get("btn_edit_team");
		// EventDelegate.Set replaces any earlier onClick handlers, so entering the page again does
		// not stack gotoEdit.
		EventDelegate.Set(mainButton.onClick, gotoEdit);
	}

	private void gotoEdit() {
		LobbyManager lm = LobbyManager.instance;
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("uiTeamIndex", uiTeamIndex);
		lm.changePage(lm.getPage("team edit"), param);
	}
}
