/*
 * On stage start, shows one guide dialog half a second in when the camp in the event data is
 * Dungeon, waits until OK has hidden it, then removes itself. For any other camp it only yields
 * one frame and stays registered for the next stage start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Nomads;

public class IntroStage : ChessmanComponent, IStageStart
{
    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        // The cast requires the "camp" value in the event data to be a DCPlayer.Camp.
        DCPlayer.Camp camp = (DCPlayer.Camp)e.data["camp"];
        if (camp == DCPlayer.Camp.Dungeon)
        {
            GamePlayManager gm = GamePlayManager.instance;
            DCLocalization l10n = DCLocalization.instance;
            yield return new WaitForSeconds(0.5f);
            bool waiting = true;
            ButtonInfo okButton = new ButtonInfo();
            okButton.buttonText = l10n.Get("dialog_btn_ok");
            okButton.callback = () => { gm.uiController.dialogController.hideTopDialogThen(() => { waiting = false; }); };
            List<ButtonInfo> buttonInfoList = new List<ButtonInfo>() { okButton };
            DialogLarge dialog = gm.uiController.dialogController.showLargeDialog(null, l10n.Get("tutorial_guide"), l10n.Get("tutorial_1_step_11"), buttonInfoList);
            dialog.portraitChessman.useTutorialGuide();
            do { yield return null; } while (waiting);
            _chessman.removeComponent(this);
        }
        yield return null;
    }

    protected override void _activate()
    {
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.StageStart, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.StageStart, this);
    }
}
