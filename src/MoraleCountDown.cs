/*
 * Runs a visible countdown against the opposing camp. On each stage start of a camp other than
 * this piece's, it shows the remaining count in a small dialog. It then either decrements the
 * count or, once the count has reached zero, takes amount from that camp's hp, shakes the screen
 * and has the game check camp hp. The countingDown and amount parameters override the defaults of
 * 5 and 200.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MoraleCountDown : ChessmanComponent, IStageStart
{
    private float amount = 200;
    private int countingDown = 5;

    public int getCountDown()
    {
        return countingDown;
    }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);
        ChessmanComponentData cd = data as ChessmanComponentData;

        Dictionary<string, string> param = cd.param;
        if (param != null)
        {
            if (param.ContainsKey("countingDown"))
            {
                countingDown = int.Parse(param["countingDown"]);
            }
            if (param.ContainsKey("amount"))
            {
                amount = float.Parse(param["amount"]);
            }
        }
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        DCPlayer.Camp camp = (DCPlayer.Camp)((int)(e.data["camp"]));
        
        if (camp != _chessman.camp)
        {
            var gm = GamePlayManager.instance;

            gm.uiController.dialogController
                .showSmallDialog(DCLocalization.instance.Get("battle_counting_down")
                .Replace("{num}", countingDown.ToString()), null, true);
            // Both waits are multiplied by Time.timeScale, so their length follows the current
            // time scale.
            yield return new WaitForSeconds(1.5f*Time.timeScale);
            gm.uiController.dialogController.hideTopDialog();

            yield return new WaitForSeconds(1.0f * Time.timeScale);

            // The count stays at zero once reached. With the default 5, the dialog shows 5, 4, 3,
            // 2, 1, 0, and the sixth qualifying stage start and every later one each cost 200 camp
            // hp.
            if(countingDown == 0)
            {
                float duration = 0.7f;
                gm.getPlayer(camp).campHp -= amount;
                yield return StartCoroutine(gm.uiController.shakeScreen(duration));
                gm.checkCampHp();
            }
            else
            {
                countingDown--;
            }
        }

        yield return null;
    }

    protected override void _activate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.StageStart, this);
    }

    protected override void _deactivate()
    {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.StageStart, this);
    }
}
