/*
 * Drives the first tutorial as a chain of steps, each showing a localized dialog and setting
 * highlights, arrows, a pointing finger or a click area through base-class helpers. A step moves
 * on either when its dialog button's callback fires or when a notification it subscribed to
 * arrives. For the interactive steps the code swaps in waiting UI handlers on the first hand card,
 * the flag at board point (1,3) and the pass button, and gives each a notification name that the
 * following step listens for. After pass is clicked, the next heroIdle notification opens the
 * closing dialogs, and finishTutorial clears persistent data and loads the lobby scene.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;
using Nomads;

public class DCTutorial1 : DCTutorial
{
    /// <summary>
    /// Both are filled in onStart and read by every step, so no step may run before onStart has.
    /// </summary>
    private GamePlayManager gm;
    private DCLocalization l10n;

    protected override void onStart()
    {
        base.onStart();
        // The tutorial waits for the first heroIdle notification instead of starting here.
        NotificationCenter.DefaultCenter().onNotification("heroIdle", null, onHeroIdle);
        gm = GamePlayManager.instance;
        l10n = DCLocalization.instance;
    }

    /// <summary>
    /// Unsubscribes itself after showing the first guide, so a later heroIdle, such as the one
    /// after the pass step, cannot restart the chain; that later one is caught by onSecondPhase
    /// instead.
    /// </summary>
    private bool onHeroIdle(string notification, object sender, Dictionary<string, object> info)
    {
        ButtonInfo nextButton = new ButtonInfo();
        nextButton.buttonText = l10n.Get("tutorial_dialog_btn_start");
        nextButton.callback = introBattlefield;

        List<ButtonInfo> buttonInfoList = new List<ButtonInfo>() { nextButton };
        showGuide(gm.uiController.dialogController, l10n.Get("tutorial_1_step_1"), buttonInfoList);
        NotificationCenter.DefaultCenter().offNotification(onHeroIdle);
        return false;
    }

    private void introBattlefield()
    {
        ButtonInfo okButton = new ButtonInfo();
        okButton.buttonText = l10n.Get("dialog_btn_ok");
        okButton.callback = introHandChessman;
        List<ButtonInfo> buttonInfoList = new List<ButtonInfo>() { okButton };
        gm.uiController.dialogController.showSmallDialog(l10n.Get("tutorial_1_step_2"), buttonInfoList);
        // The mask flag is switched off after the dialog is shown; the steps that use showGuide
        // leave it alone.
        gm.uiController.dialogController.hasMask = false;
        highLightBattlefield();
    }

    private void introHandChessman()
    {
        ButtonInfo nextButton = new ButtonInfo();
        nextButton.buttonText = l10n.Get("dialog_btn_next");
        nextButton.callback = introChessmanProperties;
        List<ButtonInfo> buttonInfoList = new List<ButtonInfo>() { nextButton };
        gm.uiController.dialogController.showMediumDialog(null, l10n.Get("tutorial_1_step_3"), buttonInfoList);
        gm.uiController.dialogController.hasMask = false;
        showArrow(-183, -343, FaceTo.Bottom);
        highLightHandChessman();
    }

    private void introChessmanProperties()
    {
        ButtonInfo okButton = new ButtonInfo();
        okButton.buttonText = l10n.Get("dialog_btn_ok");
        okButton.callback = introVictoryConditions;
        List<ButtonInfo> buttonInfoList = new List<ButtonInfo>() { okButton };
        gm.uiController.dialogController.showSmallDialog(l10n.Get("tutorial_1_step_4"), buttonInfoList);
        gm.uiController.dialogController.hasMask = false;
        showArrow(-114, -425, FaceTo.Bottom);
        highLightHandChessman();
    }

    private void introVictoryConditions()
    {
        ButtonInfo okButton = new ButtonInfo();
        okButton.buttonText = l10n.Get("dialog_btn_ok");
        okButton.callback = trySummonUnit;
        List<ButtonInfo> buttonInfoList = new List<ButtonInfo>() { okButton };
        gm.uiController.dialogController.showSmallDialog(l10n.Get("tutorial_1_step_5"), buttonInfoList);
        gm.uiController.dialogController.hasMask = false;
        showArrow(-126, 375, FaceTo.Top);
        // A second arrow is cloned from the one showArrow positioned and placed with a -252 x
        // offset against it, so two points are marked at once.
        clonedArrow = GameObject.Instantiate(arrow.gameObject) as GameObject;
        clonedArrow.placeIn(arrow.transform, new Vector3(-252f, 0));
        // The clone carries a copy of the original's TweenAlpha; removing it and forcing alpha to
        // 1 keeps the clone fully visible rather than animated.
        Destroy(clonedArrow.GetComponent<TweenAlpha>());
        clonedArrow.GetComponent<UISprite>().alpha = 1f;
        highLightGameplayTop();
    }

    /// <summary>
    /// Created only in introVictoryConditions and destroyed in trySummonUnit, which is that step's
    /// button callback.
    /// </summary>
    private GameObject clonedArrow;
    private void trySummonUnit()
    {
        // The clone is a separate object from the base class's arrow, so it is destroyed here by
        // hand before the shared helpers hide their own.
        Destroy(clonedArrow);
        hideFingerAndArrow();
        closeHighLight();
        ButtonInfo okButton = new ButtonInfo();
        okButton.buttonText = l10n.Get("dialog_btn_okay");
        okButton.callback = waitSelectChessman;
        List<ButtonInfo> buttonInfoList = new List<ButtonInfo>() { okButton };
        showGuide(gm.uiController.dialogController, l10n.Get("tutorial_1_step_6"), buttonInfoList);
    }

    private void waitSelectChessman()
    {
        // No buttons are passed, so this step advances only through the hand-card notification
        // registered below.
        gm.uiController.dialogController.showSmallDialog(l10n.Get("tutorial_1_step_7"), null);
        gm.uiController.dialogController.hasMask = false;
        gm.uiController.dialogController.hasCollider = false;
        highLightHandChessman();
        setClickArea(-344, -472, -312, -186);
        showFinger(-253, -390, FaceTo.Bottom);
        gm.stepController.unbindLoseFocusEvent();
        string notification = "click hand chessman";
        // Replaces the UI handler of the hero's first hand card with one that posts the
        // notification named above; the hand must hold at least one card.
        UEHWaitClickHandChessman handler = new UEHWaitClickHandChessman(gm.hero.hand[0], notification);
        gm.hero.hand[0].setUIHandler(handler);
        NotificationCenter.DefaultCenter().onNotification(notification, null, onClickHandChessman);
    }

    private bool onClickHandChessman(string notification, object sender, Dictionary<string, object> info)
    {
        // The returned dialog is moved down to y = -100, as in the next two dialog steps.
        DialogSmall dialogSmall = gm.uiController.dialogController.showSmallDialog(l10n.Get("tutorial_1_step_8"), null);
        dialogSmall.transform.localPosition = new Vector3(0f, -100f);
        gm.uiController.dialogController.hasMask = false;
        gm.uiController.dialogController.hasCollider = false;
        highLightBattlefield();
        setClickArea(225, 104, -188, -66);
        showFinger(-127, 140, FaceTo.Bottom);
        string notificaiton = "click action area flag";
        UEHEnableFlag handler = null;
        // Finds the flag at board point (1,3) and the UEHEnableFlag handler it currently has; that
        // handler is used at once, so a flag with such a handler must be there. Its action
        // component goes into a waiting handler that replaces the flag's handler and posts the
        // notification.
        GamePlayFlag flagTarget = getFlagByPointAndUEH<UEHEnableFlag>(gm, new Vector3(1f, 3f), out handler);
        IChessmanAction flagTargetActionComponent = handler.getActionComponent();
        UEHWaitClickEnableFlag uiHandler = new UEHWaitClickEnableFlag();
        uiHandler.init(flagTargetActionComponent, notificaiton);
        flagTarget.setHandler(uiHandler);
        NotificationCenter.DefaultCenter().onNotification(notificaiton, null, onClickEnableFlag);
        return false;
    }

    private bool onClickEnableFlag(string notification, object sender, Dictionary<string, object> info)
    {
        DialogSmall dialogSmall = gm.uiController.dialogController.showSmallDialog(l10n.Get("tutorial_1_step_9"), null);
        dialogSmall.transform.localPosition = new Vector3(0f, -100f);
        gm.uiController.dialogController.hasMask = false;
        gm.uiController.dialogController.hasCollider = false;
        highLightBattlefield();
        // Same click area and finger as the previous step because the same flag at (1,3) is
        // clicked again.
        setClickArea(225, 104, -188, -66);
        showFinger(-127, 140, FaceTo.Bottom);
        string notificaiton = "click confirm flag";
        UEHConfirmFlag handler = null;
        // At this point the flag at (1,3) must carry a UEHConfirmFlag handler.
        GamePlayFlag flagTarget = getFlagByPointAndUEH<UEHConfirmFlag>(gm, new Vector3(1f, 3f), out handler);
        IChessmanAction flagTargetActionComponent = handler.getActionComponent();
        UEHWaitClickConfirmFlag uiHandler = new UEHWaitClickConfirmFlag();
        uiHandler.init(flagTargetActionComponent, notificaiton);
        flagTarget.setHandler(uiHandler);
        NotificationCenter.DefaultCenter().onNotification(notificaiton, null, onClickConfirmFlag);
        return false;
    }

    private bool onClickConfirmFlag(string notification, object sender, Dictionary<string, object> info)
    {
        gm.uiController.dialogController.hideTopDialog();
        closeHighLight();
        disableClick();
        hideFingerAndArrow();
        // Invoke calls by method name after 3 seconds, so renaming introBattleOrder breaks this
        // call without a compile error.
        Invoke("introBattleOrder", 3f);
        return false;
    }

    private void introBattleOrder()
    {
        ButtonInfo okButton = new ButtonInfo();
        okButton.buttonText = l10n.Get("dialog_btn_ok");
        okButton.callback = waitForPass;
        List<ButtonInfo> buttonInfoList = new List<ButtonInfo>() { okButton };
        DialogSmall dialogSmall = gm.uiController.dialogController.showSmallDialog(l10n.Get("tutorial_1_step_10"), buttonInfoList);
        dialogSmall.transform.localPosition = new Vector3(0f, -100f);
        gm.uiController.dialogController.hasMask = false;
        showArrow(-167, 186, FaceTo.Bottom);
        highLightBattlefield();
    }

    private void waitForPass()
    {
        hideFingerAndArrow();
        gm.uiController.dialogController.showSmallDialog(l10n.Get("tutorial_wait_pass"), null);
        gm.uiController.dialogController.hasMask = false;
        gm.uiController.dialogController.hasCollider = false;
        highLightHandChessman();
        showFinger(0, -328, FaceTo.Bottom);
        setClickArea(-287, -381, -48, 48);
        string notification = "on click pass";
        UEHWaitPass handler = new UEHWaitPass();
        handler.init(notification);
        // The pass button's DCUIEventHandler gets a waiting handler that posts the notification
        // subscribed to on the next line.
        gm.uiController.passButton.GetComponent<DCUIEventHandler>().setHandler(handler);
        NotificationCenter.DefaultCenter().onNotification(notification, null, onClickPass);
    }

    private bool onClickPass(string notification, object sender, Dictionary<string, object> info)
    {
        gm.uiController.dialogController.hideTopDialog();
        closeHighLight();
        hideFingerAndArrow();
        disableClick();
        // The second phase starts on the next time the hero goes idle, which comes after the
        // opponent's turn. onSecondPhase turns itself off once it has run.
        NotificationCenter.DefaultCenter().onNotification("heroIdle", null, onSecondPhase);
        return false;
    }

    private bool onSecondPhase(string notification, object sender, Dictionary<string, object> info)
    {
        ButtonInfo okButton = new ButtonInfo();
        okButton.buttonText = l10n.Get("dialog_btn_ok");
        okButton.callback = finalStep;
        List<ButtonInfo> buttonInfoList = new List<ButtonInfo>() { okButton };
        showGuide(gm.uiController.dialogController, l10n.Get("tutorial_1_step_14"), buttonInfoList);
        // Unsubscribing keeps later heroIdle notifications from showing this guide again.
        NotificationCenter.DefaultCenter().offNotification(onSecondPhase);
        return false;
    }

    private void finalStep()
    {
        ButtonInfo okButton = new ButtonInfo();
        okButton.buttonText = l10n.Get("dialog_btn_ok");
        okButton.callback = finishTutorial;
        List<ButtonInfo> buttonInfoList = new List<ButtonInfo>() { okButton };
        showGuide(gm.uiController.dialogController, l10n.Get("tutorial_1_step_final"), buttonInfoList);
    }

    protected override void finishTutorial()
    {        
        // The persistent entry is removed before the base class finishes the tutorial and before
        // the lobby scene is loaded, which ends this scene.
        DCIo.instance.removePersistentData("d_2");
        base.finishTutorial();
        Application.LoadLevel("lobby");
    }
}
