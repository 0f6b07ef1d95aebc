/*
 * Runs the second in-game tutorial as a chain of steps. Each step shows a localized dialog and
 * points the player with arrows, fingers, highlights and click areas. Steps advance through dialog
 * button callbacks or through named notifications. In the second kind, a step swaps a board or UI
 * element's event handler for a waiting handler built with a notification name, then registers the
 * next step on that same name. The chain starts on the first heroIdle after onStart, pauses twice
 * on timed Invoke calls and resumes on a later heroIdle after the pass button. It ends by removing
 * the d_2 persistent entry and loading the lobby scene.
 */
using UnityEngine;
using Nomads;
using System.Collections.Generic;

public class DCTutorial2 : DCTutorial {
	/// <summary>
	/// Cached in onStart from the singletons; every step reads gm and l10n, so no step can run
	/// before onStart.
	/// </summary>
	private GamePlayManager gm;
	private DCLocalization l10n;
	
	protected override void onStart() {
		base.onStart();
		// Entry point of the whole chain; all later steps are reached from this one registration.
		NotificationCenter.DefaultCenter().onNotification("heroIdle", null, this.onHeroIdle);
		gm = GamePlayManager.instance;
		l10n = DCLocalization.instance;
	}
	
	private bool onHeroIdle(string notification, object sender, Dictionary<string, object> info) {
		//第一階段，介紹城堡與領導者，預設視角為我方攻擊
		ButtonInfo step1Button = new ButtonInfo();
		step1Button.buttonText = l10n.Get("tutorial_dialog_btn_start");
		step1Button.callback = introCastle;
		List<ButtonInfo> step1ButtonList = new List<ButtonInfo> {step1Button};
		showGuide(gm.uiController.dialogController, l10n.Get("tutorial_2_step_1"), step1ButtonList);
		
		//off掉notification，確保只會執行一次
		NotificationCenter.DefaultCenter().offNotification(this.onHeroIdle);
		return false;
	}
	
	/// <summary>
	/// introCastle, introLeader, introSP and introSkill run in that order, each wired as the
	/// previous dialog's only button, before waitSelectLeader switches to notification-driven
	/// steps.
	/// </summary>
	private void introCastle() {
		//第一階段，介紹城堡與領導者，預設視角為我方攻擊
		ButtonInfo step2Button = new ButtonInfo();
		step2Button.buttonText = l10n.Get("dialog_btn_ok");
		step2Button.callback = introLeader;
		List<ButtonInfo> step2ButtonList = new List<ButtonInfo> {step2Button};
		Dialog  step2 = gm.uiController.dialogController.showSmallDialog(l10n.Get("tutorial_2_step_2"), step2ButtonList);
		// showSmallDialog returns the Dialog, so this step can place it at (0, -100) in its
		// parent's space.
		step2.transform.localPosition = new Vector3(0f, -100f);
		// Each step in this class sets hasMask, and often hasCollider, to false again after its
		// show call rather than once for the whole tutorial.
		gm.uiController.dialogController.hasMask = false;
		
		highLightBattlefield();
		
		showArrow(0, 190, FaceTo.Bottom);
	}
	
	private void introLeader() {
		//第一階段，介紹城堡與領導者，預設視角為我方攻擊
		showArrow(183, -343, FaceTo.Bottom);
		ButtonInfo step3Button = new ButtonInfo();
		step3Button.buttonText = l10n.Get("dialog_btn_next");
		step3Button.callback = introSP;
		List<ButtonInfo> step3ButtonList = new List<ButtonInfo> {step3Button};
		gm.uiController.dialogController.showMediumDialog(null, l10n.Get("tutorial_2_step_3"), step3ButtonList);
		gm.uiController.dialogController.hasMask = false;
		
		highLightHandChessman();
	}
	
	private void introSP() {
		showArrow(252, -425, FaceTo.Bottom);
		ButtonInfo step4Button = new ButtonInfo();
		step4Button.buttonText = l10n.Get("dialog_btn_ok");
		step4Button.callback = introSkill;
		List<ButtonInfo> step4ButtonList = new List<ButtonInfo> {step4Button};
		gm.uiController.dialogController.showMediumDialog(null, l10n.Get("tutorial_2_step_4"), step4ButtonList);
		gm.uiController.dialogController.hasMask = false;
		
		highLightHandChessman();
	}
	
	private void introSkill() {
		hideFingerAndArrow();
		ButtonInfo step5Button = new ButtonInfo();
		step5Button.buttonText = l10n.Get("dialog_btn_okay");
		step5Button.callback = waitSelectLeader;
		List<ButtonInfo> step5ButtonList = new List<ButtonInfo> {step5Button};
		showGuide(gm.uiController.dialogController, l10n.Get("tutorial_2_step_5"), step5ButtonList);
		
		//關閉之前指引的highLightArea
		closeHighLight();
	}
	
	private void waitSelectLeader() {
		//指引點擊領導者
		gm.uiController.dialogController.showSmallDialog(l10n.Get("tutorial_2_step_6"), null);
		gm.uiController.dialogController.hasMask = false;
		gm.uiController.dialogController.hasCollider = false;
		setClickArea(-344, -472, 188, 316);
		showFinger(253, -390, FaceTo.Bottom);
		highLightHandChessman();
		
		//禁用掉退回功能
		gm.stepController.unbindLoseFocusEvent();
		
		//UI模式改成技能模式，此時點擊領導者僅會觸發技能
		string clickSkillNotification = "click leader";
		// leader[1] is the second leader slot; TutorialGameplay2 gives its second leader entry the
		// sp override of 3. The same string goes to the handler and to the registration below, and
		// the two must match for the chain to continue.
		UEHWaitClickHandChessman newHandler = new UEHWaitClickHandChessman(gm.hero.leader[1], clickSkillNotification);
		gm.hero.leader[1].setUIHandler(newHandler);
		NotificationCenter.DefaultCenter().onNotification(clickSkillNotification, null, this.onClickLeader);
	}
	
	private bool onClickLeader(string notification, object sender, Dictionary<string, object> info) {
		
		Dialog dialog = gm.uiController.dialogController.showSmallDialog(l10n.Get("tutorial_2_step_7"), null);
		dialog.transform.localPosition = new Vector3(-60f, -100f);
		gm.uiController.dialogController.hasMask = false;
		gm.uiController.dialogController.hasCollider = false;
		setClickArea(-114, -209, 203, 297);
		showFinger(253, -168, FaceTo.Bottom);
		setHighLightArea(355, -480);
		
		string clickSkillActionNotification = "click skill icon";
		// Built with CreateInstance because Unity requires it for ScriptableObject types; the flag
		// handlers in later steps are created with new.
		UEHWaitClickSkillIcon skillIconHandler = ScriptableObject.CreateInstance<UEHWaitClickSkillIcon>();
		// Requires skill icon 1's handler to be a UEHSkillDialogIcon. With any other type the
		// as-cast gives null and the next line throws. Its action and skill type are copied into
		// the waiting handler so the original skill is kept.
		UEHSkillDialogIcon eventHandler = (gm.uiController.skillIcons[1].eventHandler.getHandler() as UEHSkillDialogIcon);
		skillIconHandler.init(eventHandler.getAction(), eventHandler.getSkillType(), clickSkillActionNotification);
		gm.uiController.skillIcons[1].eventHandler.setHandler(skillIconHandler);
		NotificationCenter.DefaultCenter().onNotification(clickSkillActionNotification, null, this.onClickSkillIcon);
		
		// Returns true where every other notification handler in this class returns false.
		return true;
	}
	
	private bool onClickSkillIcon(string notification, object sender, Dictionary<string, object> info) {
		
		Dialog dialog = gm.uiController.dialogController.showSmallDialog(l10n.Get("tutorial_2_step_8"), null);
		dialog.transform.localPosition = new Vector3(0f, -100f);
		gm.uiController.dialogController.hasMask = false;
		gm.uiController.dialogController.hasCollider = false;
		highLightBattlefield();
		showFinger(128, 150, FaceTo.Bottom);
		setClickArea(226, 100, 64, 192);
		
		string nestedSkillNotification = "click skill action area flag";
		UEHEnableFlag skillActionHandler = null;
		// Passes board point (3,3), where TutorialGameplay2 places the dungeon chessman with hp 2,
		// and receives both the flag and its UEHEnableFlag handler through out. The handler's
		// action component is moved into the replacement so the original action is kept.
		GamePlayFlag flag = getFlagByPointAndUEH<UEHEnableFlag>(
			gm,
			new Vector3(3f, 3f),
			out skillActionHandler
		);
		IChessmanAction originAction = skillActionHandler.getActionComponent();
		UEHWaitClickEnableFlag newHandler = new UEHWaitClickEnableFlag();
		newHandler.init(originAction, nestedSkillNotification);
		flag.setHandler(newHandler);
		NotificationCenter.DefaultCenter().onNotification(nestedSkillNotification, null, this.onClickSkillActionArea);
		return false;
	}
	
	private bool onClickSkillActionArea(string notification, object sender, Dictionary<string, object> info) {
		
		Dialog dialog = gm.uiController.dialogController.showSmallDialog(l10n.Get("tutorial_2_step_9"), null);
		dialog.transform.localPosition = new Vector3(0f, -100f);
		gm.uiController.dialogController.hasMask = false;
		gm.uiController.dialogController.hasCollider = false;
		highLightBattlefield();
		showFinger(128, 150, FaceTo.Bottom);
		// Same finger and click area as the previous step, because the confirm flag is taken from
		// the same point (3,3).
		setClickArea(226, 100, 64, 192);
		
		string nestedSkillConfirmNotification = "click skill confirm flag";
		UEHConfirmFlag skillConfirmHandler = null;
		GamePlayFlag flag = getFlagByPointAndUEH<UEHConfirmFlag>(
			gm,
			new Vector3(3f, 3f),
			out skillConfirmHandler
		);
		IChessmanAction originAction = skillConfirmHandler.getActionComponent();
		UEHWaitClickConfirmFlag newHandler = new UEHWaitClickConfirmFlag();
		newHandler.init(originAction, nestedSkillConfirmNotification);
		flag.setHandler(newHandler);
		NotificationCenter.DefaultCenter().onNotification(nestedSkillConfirmNotification, null, this.onClickSkillConfirmFlag);
		return false;
	}
	
	private bool onClickSkillConfirmFlag(string notification, object sender, Dictionary<string, object> info) {
		gm.uiController.dialogController.hideTopDialog();
		closeHighLight();
		hideFingerAndArrow();
		// Input is disabled for the wait before the next guide appears.
		disableClick();
		// Invoke finds the method by its name string, so renaming introSacrifice without changing
		// this string stops the chain. The 4-second delay counts scaled game time.
		Invoke("introSacrifice", 4f);
		return false;
	}
	
	private void introSacrifice() {
		//指引犧牲棋子
		ButtonInfo step10Button = new ButtonInfo();
		step10Button.buttonText = l10n.Get("dialog_btn_ok");
		step10Button.callback = waitSelectChessman;
		List<ButtonInfo> step10ButtonList = new List<ButtonInfo> {step10Button};
		showGuide(gm.uiController.dialogController, l10n.Get("tutorial_2_step_10"), step10ButtonList);
	}
	
	private void waitSelectChessman() {
		//指引點擊手上的棋子
		gm.uiController.dialogController.showSmallDialog(l10n.Get("tutorial_2_step_11"), null);
		gm.uiController.dialogController.hasMask = false;
		gm.uiController.dialogController.hasCollider = false;
		highLightHandChessman();
		setClickArea(-344, -472, -312, -186);
		showFinger(-253, -390, FaceTo.Bottom);
		
		//UI模式改成一般棋子模式，此時點擊棋子換UI模式
		string clickChessmanNotification = "click hand chessman";
		// Mirrors waitSelectLeader but targets hand[0]. The finger moves from x 253 to -253 and
		// the click area's last two values change from 188 and 316 to -312 and -186.
		UEHWaitClickHandChessman newHandler = new UEHWaitClickHandChessman(gm.hero.hand[0], clickChessmanNotification);
		gm.hero.hand[0].setUIHandler(newHandler);
		NotificationCenter.DefaultCenter().onNotification(clickChessmanNotification, null, this.onClickHandChessman);
	}
	
	private bool onClickHandChessman(string notification, object sender, Dictionary<string, object> info) {
		Dialog dialog = gm.uiController.dialogController.showSmallDialog(l10n.Get("tutorial_2_step_12"), null);
		dialog.transform.localPosition = new Vector3(0f, -100f);
		gm.uiController.dialogController.hasMask = false;
		gm.uiController.dialogController.hasCollider = false;
		highLightBattlefield();
		showFinger(-127, 162, FaceTo.Bottom);
		setClickArea(225, 101, -191, -64);
		
		string clickSacrificeNotification = "click sacrifice flag";
		UEHSacrificeFlag sacrificeHandler = null;
		// Point (1,3) is the hero-camp start point in TutorialGameplay2. Both the handler's action
		// and its selected state carry into the waiting handler.
		GamePlayFlag flag = getFlagByPointAndUEH<UEHSacrificeFlag>(
			gm,
			new Vector3(1f, 3f),
			out sacrificeHandler
		);
		UEHWaitClickSacrificeFlag newHandler = new UEHWaitClickSacrificeFlag();
		newHandler.init(sacrificeHandler.getAction(), sacrificeHandler.isSelected(), clickSacrificeNotification);
		flag.setHandler(newHandler);
		NotificationCenter.DefaultCenter().onNotification(clickSacrificeNotification, null, this.onClickSacrificeFlag);
		return false;
	}
	
	private bool onClickSacrificeFlag(string notification, object sender, Dictionary<string, object> info) {
		Dialog dialog = gm.uiController.dialogController.showSmallDialog(l10n.Get("tutorial_2_step_13"), null);
		dialog.transform.localPosition = new Vector3(0f, -100f);
		gm.uiController.dialogController.hasMask = false;
		gm.uiController.dialogController.hasCollider = false;
		highLightBattlefield();
		showFinger(0, 162, FaceTo.Bottom);
		setClickArea(225, 101, -64, 64);
		
		string clickSacrificeAreaNotification = "click enable flag";
		UEHEnableFlag skillActionHandler = null;
		// Point (2,3) is the castle's position in TutorialGameplay2. The enable flag here and the
		// confirm flag in the next step both come from this point.
		GamePlayFlag flag = getFlagByPointAndUEH<UEHEnableFlag>(
			gm,
			new Vector3(2f, 3f),
			out skillActionHandler
		);
		UEHWaitClickEnableFlag newHandler = new UEHWaitClickEnableFlag();
		newHandler.init(skillActionHandler.getActionComponent(), clickSacrificeAreaNotification);
		flag.setHandler(newHandler);
		NotificationCenter.DefaultCenter().onNotification(clickSacrificeAreaNotification, null, this.onClickSacrificeArea);
		return false;
	}
	
	private bool onClickSacrificeArea(string notification, object sender, Dictionary<string, object> info) {
		Dialog dialog = gm.uiController.dialogController.showSmallDialog(l10n.Get("tutorial_2_step_14"), null);
		dialog.transform.localPosition = new Vector3(0f, -100f);
		gm.uiController.dialogController.hasMask = false;
		gm.uiController.dialogController.hasCollider = false;
		highLightBattlefield();
		showFinger(0, 162, FaceTo.Bottom);
		setClickArea(225, 101, -64, 64);
		
		string clickSacrificeConfirmNotification = string.Empty;
		UEHConfirmFlag sacrificeConfirmHandler = null;
		GamePlayFlag flag = getFlagByPointAndUEH<UEHConfirmFlag>(
			gm,
			new Vector3(2f, 3f),
			out sacrificeConfirmHandler
		);
		UEHWaitClickConfirmFlag newHandler = new UEHWaitClickConfirmFlag();
		newHandler.init(sacrificeConfirmHandler.getActionComponent(), clickSacrificeConfirmNotification);
		flag.setHandler(newHandler);
		NotificationCenter.DefaultCenter().onNotification(clickSacrificeConfirmNotification, null, this.onClickConfirmSacrifice);
		return false;
	}
	
	private bool onClickConfirmSacrifice(string notification, object sender, Dictionary<string, object> info) {
		gm.uiController.dialogController.hideTopDialog();
		closeHighLight();
		hideFingerAndArrow();
		disableClick();
		// Same name-string Invoke as in onClickSkillConfirmFlag, with 3.5 seconds here against 4
		// after the skill.
		Invoke("waitForPass", 3.5f);
		return false;
	}
	
	private void waitForPass() {
		gm.uiController.dialogController.showSmallDialog(l10n.Get("tutorial_wait_pass"), null);
		gm.uiController.dialogController.hasMask = false;
		gm.uiController.dialogController.hasCollider = false;
		highLightHandChessman();
		showFinger(0, -328, FaceTo.Bottom);
		setClickArea(-287, -381, -48, 48);
		
		string clickPassButton = "on click pass";
		UEHWaitPass passCallback = new UEHWaitPass();
		passCallback.init(clickPassButton);
		// The pass button's DCUIEventHandler gets a UEHWaitPass built only from the notification
		// name. No original action is carried over, unlike the flag steps.
		gm.uiController.passButton.GetComponent<DCUIEventHandler>().setHandler(passCallback);
		NotificationCenter.DefaultCenter().onNotification(clickPassButton, null, this.onClickPass);
	}
	
	private bool onClickPass(string notification, object sender, Dictionary<string, object> info) {
		gm.uiController.dialogController.hideTopDialog();
		closeHighLight();
		hideFingerAndArrow();
		disableClick();
		// The next heroIdle comes after the enemy turn finishes; onSecondPhase turns itself off
		// once it has run.
		NotificationCenter.DefaultCenter().onNotification("heroIdle", null, this.onSecondPhase);
		return false;
	}
	
	private bool onSecondPhase(string notification, object sender, Dictionary<string, object> info) {
		//For進入新的一回合，英雄不能動的狀況下，敵方行動動畫結束後第一次置於Idle狀態，彈出訊息
		ButtonInfo step15Button = new ButtonInfo();
		step15Button.buttonText = l10n.Get("dialog_btn_ok");
		step15Button.callback = finalStep;
		List<ButtonInfo> step15ButtonList = new List<ButtonInfo> {step15Button};
		showGuide(gm.uiController.dialogController, l10n.Get("tutorial_2_step_15"), step15ButtonList);
		NotificationCenter.DefaultCenter().offNotification(this.onSecondPhase);
		return false;
	}
	
	private void finalStep() {
		ButtonInfo finalButton = new ButtonInfo();
		finalButton.buttonText = l10n.Get("dialog_btn_ok");
		finalButton.callback = this.finishTutorial;
		List<ButtonInfo> finalButtonList = new List<ButtonInfo> {finalButton};
		showGuide(gm.uiController.dialogController, l10n.Get("tutorial_2_final"), finalButtonList);
	}
	
	protected override void finishTutorial() {
		// Removes the d_2 entry before base.finishTutorial runs. The scene load comes last because
		// it leaves this scene.
		DCIo.instance.removePersistentData("d_2");
		base.finishTutorial();
		Application.LoadLevel("lobby");
	}
}
