/*
 * Regenerates skill points. At each stage start of its own camp after turn 1, the piece gains
 * generateAmount SP if it is below maxSP.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GenerateSP : ChessmanComponent, IStageStart
{
	private float generateAmount;

    public override void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);

		ChessmanComponentData cd = data as ChessmanComponentData;

		// Uses the amount parameter when it is given, otherwise 1 SP per stage.
		if(cd.param != null && cd.param.ContainsKey("amount"))
		{
			generateAmount = float.Parse(cd.param["amount"]);
		}
		else
		{
			generateAmount = 1;
		}
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
		DCPlayer.Camp camp = (DCPlayer.Camp)((int)(e.data["camp"]));

		if(camp == _chessman.camp)
		{
			if(GamePlayManager.instance.currentTurnNumber == 1)
			{
                yield break;
			}

			// The cap is checked before adding, so sp 4.5 with maxSP 5 and amount 1 becomes 5.5.
			if(_chessman.sp < _chessman.maxSP)
			{
				_chessman.sp += generateAmount;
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
