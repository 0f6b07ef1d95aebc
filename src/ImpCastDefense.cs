/*
 * Gives a chosen chessman on the board a Defense condition that carries a reduceAmount value,
 * after playing a pickup effect on it. init reads the SP cost and the reduction from the param
 * dictionary. The targeting methods let any occupied point under the Regular filter be picked, and
 * they mark only that point. onConfirmPoint charges the cost and applies the condition. The same
 * reduceAmount is shown in the battle description and passed to the condition, so the two stay in
 * step.
 */
using System.Collections.Generic;
using UnityEngine;


public class ImpCastDefense : ComponentImplement
{
    /// <summary>
    /// The defaults of 3 SP and a reduction of 1 apply when init gets null params or when the
    /// matching keys are missing.
    /// </summary>
    private int costSP = 3;
    private float reduceAmount = 1f;


    public ImpCastDefense()
    {
    }

    public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
    {
        base.init(chessman, action, param);
        if (param != null)
        {
            if (param.ContainsKey("actionSP"))
            {
                costSP = int.Parse(param["actionSP"]);
            }
            if (param.ContainsKey("reduceAmount"))
            {
                reduceAmount = float.Parse(param["reduceAmount"]);
            }
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_cast_defense_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_cast_defense_desc").Replace("{num}", reduceAmount.ToString());
    }

    public override string getIconSpriteName()
    {
        return "action cast defense";
    }

    public override int getActionSP()
    {
        return costSP;
    }

    public override bool canDoAction()
    {
        // Chessmen of every camp are counted, so allies and enemies are both targets; with no
        // chessman on the board the action cannot be played.
        return GamePlayManager.instance.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.Regular).Count > 0;
    }

    public override List<Vector3> getValidPoints()
    {
        return GamePlayManager.instance.bf.unitController.getNonEmptyPoints(UnitController.CapabilityFilterLevel.Regular);
    }

    public override List<Vector3> getActionArea(Vector3 fromPoint)
    {
        List<Vector3> result = new List<Vector3>();
        result.Add(fromPoint);
        return result;
    }

    public override string descriptionForCannotPlayDialog()
    {
        return DCLocalization.instance.Get("you_cannot_do_it");
    }

    public override System.Collections.IEnumerator onConfirmPoint(Vector3 placeOn)
    {
        GamePlayManager gm = GamePlayManager.instance;
        int cost = getActionSP();

        // Only a Leader pays, and a cost of zero or less is never subtracted.
        if (_chessman.type == Chessman.ChessmanType.Leader && cost > 0)
        {
            _chessman.sp -= cost;
        }

        Chessman target = null;
        if (gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.Regular))
        {
            GameObject fx = gm.resourcePool.getNextObject("pick up diamond");
            fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point, 0f));
            // The condition is added only after this one-second pause, so the effect plays before
            // the state changes.
            yield return new WaitForSeconds(1f);

            ConditionData defenseData = new ConditionData();
            defenseData.name = "Defense";
            defenseData.param = new Dictionary<string, string>();
            defenseData.param["reduceAmount"] = reduceAmount.ToString();
            target.cm.addCondition(defenseData, _chessman);
        }
        else
        {
            Debug.LogError("[ImpCastDefense] Cannot find any chessman on " + placeOn.ToString());
            yield return null;
        }

        yield return null;
    }
}
