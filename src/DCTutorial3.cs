/*
 * Guides the player through the team-edit page as the ITeamEditAdapter for that page. pageReady
 * caches the lobby manager and localization, then opens a chain of dialogs whose Next buttons call
 * the next intro step. Highlights, arrows and two overlay widgets point at parts of the page along
 * the way. Back and clear presses, and teams containing id 15, only get a warning dialog. saveOK
 * closes the flow: its OK button hides the dialog, after which finishTutorial returns to the
 * tutorial menu and destroys this object.
 */
using UnityEngine;
using Nomads;
using System.Collections.Generic;

public class DCTutorial3 : DCTutorial, ITeamEditAdapter {
	//高亮的圖層關於新手教學內容，但直接放這邊比較好控制
	public UIWidget introSprite;
	public UIWidget introSprite2;
	private LobbyManager lm;
	private DCLocalization l10n;
	
	protected override void finishTutorial() {
		base.finishTutorial();
		lm.changePage(lm.getPage("tutorial menu"));
		// Destroy is delayed 0.5 seconds after the page change is requested.
		Destroy(gameObject, 0.5f);
	}
	
	public void pageReady() {
		// lm and l10n are set only here, so every other public callback depends on pageReady
		// having run first.
		lm     = LobbyManager.instance;
		l10n   = DCLocalization.instance;
		
		ButtonInfo introTeamButton = new ButtonInfo();
		introTeamButton.buttonText = l10n.Get("tutorial_dialog_btn_start");
		introTeamButton.callback = introTeam;
		List<ButtonInfo> introTeamButtonList = new List<ButtonInfo> {introTeamButton};
		showGuide(lm.dialogController, l10n.Get("tutorial_3_step_1"), introTeamButtonList);
	}
	
	/// <summary>
	/// Back is answered only with a not-complete notice; nothing here leaves the page.
	/// </summary>
	public void onClickBackButton() {
		List<ButtonInfo> notCompleteButtonList = new List<ButtonInfo>();
		notCompleteButtonList.Add(lm.dialogController.okThenCloseButton());
		showGuide(lm.dialogController, l10n.Get("tutorial_3_not_complete"), notCompleteButtonList);
	}
	
	public void onClickClearButton() {
		List<ButtonInfo> clearTeamButtonList = new List<ButtonInfo>();
		clearTeamButtonList.Add(lm.dialogController.okThenCloseButton());
		showGuide(lm.dialogController, l10n.Get("tutorial_3_clear_warn"), clearTeamButtonList);
	}
	
	/// <summary>
	/// Scans the members and stops at the first id equal to 15, showing the invalid-team guide and
	/// returning false. An empty list, or one without 15, passes. For example, ["3","15"] fails on
	/// its second entry.
	/// </summary>
	public bool verifyTeam(List<string> teamMembers) {
		string leaderId = "15"; //教學不允許 神箭射手
		for(int i = 0; i < teamMembers.Count; i++) {
			if(teamMembers[i] == leaderId) {
				List<ButtonInfo> mustHaveButtonList = new List<ButtonInfo>();
				mustHaveButtonList.Add(lm.dialogController.okThenCloseButton());
				showGuide(lm.dialogController, l10n.Get("tutorial_3_invalid_team"), mustHaveButtonList);
				return false;
			}
		}
		
		return true;
	}
	
	public void saveOK() {
		// introSprite2 was turned on in askUserEditTeam and is hidden before the closing guide.
		NGUITools.SetActiveSelf(introSprite2.gameObject, false);
		ButtonInfo lastButton = new ButtonInfo();
		lastButton.buttonText = l10n.Get("dialog_btn_ok");
		// finishTutorial is handed to hideTopDialogThen rather than called directly, so it runs
		// only after the hide.
		lastButton.callback = () => {lm.dialogController.hideTopDialogThen(this.finishTutorial);};
		List<ButtonInfo> finalButtonList = new List<ButtonInfo> {lastButton};
		showGuide(lm.dialogController, l10n.Get("tutorial_3_final"), finalButtonList);
	}
	
	private void introTeam()
	{
		ButtonInfo introTeamButton = new ButtonInfo();
		introTeamButton.buttonText = l10n.Get("dialog_btn_next");
		introTeamButton.callback = this.introSwitch;
		List<ButtonInfo> introTeamButtonList = new List<ButtonInfo> {introTeamButton};
		Dialog move = lm.dialogController.showSmallDialog(l10n.Get("tutorial_3_step_2"), introTeamButtonList);
		// Dialogs shown beside the highlight at (333, -150) are moved to y -315. introNumberLimit,
		// introRankLimit and introAddUnit keep their dialog at the default position.
		move.transform.localPosition = new Vector3(0f, -315f);
		lm.dialogController.hasMask = false;
		setHighLightArea(333, -150);
		NGUITools.SetActiveSelf(introSprite.gameObject, true);
	}
	
	private void introSwitch() {
		// The introSprite overlay turned on by introTeam is switched off as soon as the next step
		// begins.
		NGUITools.SetActiveSelf(introSprite.gameObject, false);
		ButtonInfo switchButton = new ButtonInfo();
		switchButton.buttonText = l10n.Get("dialog_btn_next");
		switchButton.callback = this.introNumberLimit;
		List<ButtonInfo> switchButtonList = new List<ButtonInfo> {switchButton};
		Dialog move = lm.dialogController.showSmallDialog(l10n.Get("tutorial_3_step_3"), switchButtonList);
		move.transform.localPosition = new Vector3(0f, -315f);
		lm.dialogController.hasMask = false;
		setHighLightArea(333, -150);
		showArrow(-225, 0, FaceTo.Bottom);
	}
	
	private void introNumberLimit()
	{
		ButtonInfo numberLimitButton = new ButtonInfo();
		numberLimitButton.buttonText = l10n.Get("dialog_btn_next");
		numberLimitButton.callback = this.introRankLimit;
		List<ButtonInfo> numberLimitButtonList = new List<ButtonInfo> {numberLimitButton};
		lm.dialogController.showSmallDialog(l10n.Get("tutorial_3_step_4"), numberLimitButtonList);
		// Clears the arrow and highlight left by introSwitch, so introRankLimit shows text only.
		hideFingerAndArrow();
		closeHighLight();
	}
	
	private void introRankLimit()
	{
		ButtonInfo rankLimitButton = new ButtonInfo();
		rankLimitButton.buttonText = l10n.Get("dialog_btn_next");
		rankLimitButton.callback = this.introRemoveUnit;
		List<ButtonInfo> rankLimitButtonList = new List<ButtonInfo> {rankLimitButton};
		lm.dialogController.showSmallDialog(l10n.Get("tutorial_3_step_5"), rankLimitButtonList);
	}
	
	private void introRemoveUnit()
	{
		ButtonInfo removeUnitButton = new ButtonInfo();
		removeUnitButton.buttonText = l10n.Get("dialog_btn_next");
		removeUnitButton.callback = this.introAddUnit;
		List<ButtonInfo> removeUnitButtonList = new List<ButtonInfo> {removeUnitButton};
		Dialog move = lm.dialogController.showSmallDialog(l10n.Get("tutorial_3_step_6"), removeUnitButtonList);
		move.transform.localPosition = new Vector3(0f, -315f);
		lm.dialogController.hasMask = false;
		setHighLightArea(333, -150);
		showArrow(100, 95, FaceTo.Bottom);
	}
	
	private void introAddUnit()
	{
		ButtonInfo addUnitButton = new ButtonInfo();
		addUnitButton.buttonText = l10n.Get("dialog_btn_next");
		addUnitButton.callback = this.introSave;
		List<ButtonInfo> addUnitButtonList = new List<ButtonInfo> {addUnitButton};
		lm.dialogController.showSmallDialog(l10n.Get("tutorial_3_step_7"), addUnitButtonList);
		lm.dialogController.hasMask = false;
		setHighLightArea(-128, -480);
		showArrow(0, -345, FaceTo.Bottom);
	}
	
	private void introSave()
	{
		ButtonInfo saveButton = new ButtonInfo();
		saveButton.buttonText = l10n.Get("dialog_btn_ok");
		saveButton.callback = this.askUserEditTeam;
		List<ButtonInfo> saveButtonList = new List<ButtonInfo> {saveButton};
		Dialog move = lm.dialogController.showSmallDialog(l10n.Get("tutorial_3_step_9"), saveButtonList);
		move.transform.localPosition = new Vector3(0f, -315f);
		lm.dialogController.hasMask = false;
		setHighLightArea(333, -150);
		showArrow(-225, -70, FaceTo.Bottom);
	}
	
	private void askUserEditTeam()
	{
		// Ends the guided steps with a close-only button and leaves the user to edit and save;
		// saveOK picks up from there.
		NGUITools.SetActiveSelf(introSprite2.gameObject, true);
		List<ButtonInfo> wannaBeatButtonList = new List<ButtonInfo>();
		wannaBeatButtonList.Add(lm.dialogController.okThenCloseButton("dialog_btn_okay"));
		showGuide(lm.dialogController, l10n.Get("tutorial_3_step_10"), wannaBeatButtonList);
		hideFingerAndArrow();
		closeHighLight();
	}
}
