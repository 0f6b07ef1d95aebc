/*
 * Turns the power-up into a one-turn buff. On confirm it charges the Leader's SP, plays the
 * inherited powerUpAnimation on the chessman at the chosen point, then adds a PowerUpOneTurn
 * condition that carries the inherited additionPower. Cost, targeting and init are not overridden
 * here, so they come from the base class.
 */
using System.Collections.Generic;
using UnityEngine;


public class ImpCastPowerUpOneTurn : ImpPowerUp
{

    public ImpCastPowerUpOneTurn()
    {
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_cast_power_up_oneturn_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_cast_power_up_oneturn_desc").Replace("{num}", additionPower.ToString());
    }

    public override string getIconSpriteName()
    {
        return "action cast power up one turn";
    }
    
    public override System.Collections.IEnumerator onConfirmPoint(Vector3 placeOn)
    {
        GamePlayManager gm = GamePlayManager.instance;
        int cost = getActionSP();

        if (_chessman.type == Chessman.ChessmanType.Leader && cost > 0)
        {
            _chessman.sp -= cost;
        }

        Chessman target = null;
        if (gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.Regular))
        {
            // Waiting on the animation coroutine holds back the condition until the visual has
            // finished.
            yield return gm.StartCoroutine(powerUpAnimation(gm, target));
            ConditionData powerUpOneTurnData = new ConditionData();
            powerUpOneTurnData.name = "PowerUpOneTurn";
            powerUpOneTurnData.param = new Dictionary<string, string>();
            // getBattleDescription uses the same additionPower, so the {num} shown matches the
            // bonus applied.
            powerUpOneTurnData.param.Add("additionPower", additionPower.ToString());
            target.cm.addCondition(powerUpOneTurnData, _chessman);
        }
        else
        {
            Debug.LogError("[ImpCastPowerUpOneTurn] Cannot find any chessman on " + placeOn.ToString());
            yield return null;
        }
    }
}
