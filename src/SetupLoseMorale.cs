/*
 * Sets up a morale penalty for leaving the battlefield. On the first stage start event it
 * receives, from either camp, it attaches a LoseMoraleOnLeave component carrying loseScore to
 * every piece of its camp. It then removes itself, so the setup happens once.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SetupLoseMorale : ChessmanComponent, IStageStart
{
    /// <summary>
    /// A negative value means no score was configured, so one is computed from camp hp at setup.
    /// </summary>
    private float loseScore = -1;

    public override void onAdd(Chessman chessman, object data, IAddonSender sender)
    {
        base.onAdd(chessman, data, sender);
        ChessmanComponentData cd = data as ChessmanComponentData;

        Dictionary<string, string> param = cd.param;
        if (param != null)
        {
            if (param.ContainsKey("loseScore"))
            {
                loseScore = float.Parse(param["loseScore"]);
            }
        }
    }

    public override IEnumerator onReceiveEvent(GPEvent e)
    {
        GamePlayManager gm = GamePlayManager.instance;
        List<Chessman> allies =
            gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

        if (loseScore < 0 && allies.Count>0)
        {
            float totalHP = gm.getPlayer(_chessman.camp).campHp;
            // Spreads camp hp over the pieces, rounding up: 1000 hp over 3 pieces is 333.33,
            // stored as 334.
            loseScore = Mathf.Ceil(totalHP / allies.Count);
        }

        ChessmanComponentData loseMoraleData = new ChessmanComponentData();
        loseMoraleData.type = Type.LeaveBattlefield;
        loseMoraleData.name = "LoseMoraleOnLeave";
        loseMoraleData.param = new Dictionary<string, string>();
        // One data object, with the score as a string, is shared by every addComponent call.
        loseMoraleData.param.Add("loseScore", loseScore.ToString());

        var count = allies.Count;
        for(int i = 0; i < count; i++)
        {
            allies[i].addComponent(loseMoraleData, null);
        }

        _chessman.removeComponent(this);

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
