/*
 * Shows two guide dialogs in turn when the battle starts, waits 0.75 seconds, then removes itself
 * from its chessman, so it runs once. _activate and _deactivate tie it to the event center's
 * BattleStart registrations, and onReceiveEvent runs each dialog coroutine to completion before
 * starting the next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class IntroCombatRule : ChessmanComponent, IBattleStart
{
    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        GamePlayManager gm = GamePlayManager.instance;
        DCLocalization l10n = DCLocalization.instance;
        yield return StartCoroutine(introBattleOrder(gm, l10n));
        yield return StartCoroutine(introCombatTarget(gm, l10n));
        yield return new WaitForSeconds(0.75f);
        _chessman.removeComponent(this);
    }

    protected override void _activate()
    {        
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
    }

    IEnumerator introBattleOrder(GamePlayManager gm, DCLocalization l10n)
    {
        bool waiting = true;
        ButtonInfo okButton = new ButtonInfo();
        okButton.buttonText = l10n.Get("dialog_btn_ok");
        okButton.callback = () => { waiting = false; };
        List<ButtonInfo> buttonInfoList = new List<ButtonInfo>() { okButton };
        DialogLarge dialog = gm.uiController.dialogController.showLargeDialog(null, l10n.Get("tutorial_guide"), l10n.Get("tutorial_1_step_12"), buttonInfoList);
        dialog.portraitChessman.useTutorialGuide();
        // Polls each frame until the OK callback clears waiting; this dialog is not hidden here
        // before the next one is shown.
        do { yield return null; } while (waiting);
    }

    IEnumerator introCombatTarget(GamePlayManager gm, DCLocalization l10n)
    {
        bool waiting = true;
        ButtonInfo okButton = new ButtonInfo();
        okButton.buttonText = l10n.Get("dialog_btn_ok");
        // OK first hides the top dialog and resumes the coroutine only from hideTopDialogThen's
        // completion callback, so the 0.75-second wait starts after the dialog is gone.
        okButton.callback = () => { gm.uiController.dialogController.hideTopDialogThen(() => { waiting = false; }); };
        List<ButtonInfo> buttonInfoList = new List<ButtonInfo>() { okButton };
        DialogLarge dialog = gm.uiController.dialogController.showLargeDialog(null, l10n.Get("tutorial_guide"), l10n.Get("tutorial_1_step_13"), buttonInfoList);
        dialog.portraitChessman.useTutorialGuide();
        do { yield return null; } while (waiting);
    }
}
