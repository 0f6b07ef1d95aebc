/*
 * Gives a chosen chessman a FirstAttack condition and heals it by power, with a beam effect and a
 * floating heal number. init reads the SP cost and power. Any occupied point under the Regular
 * filter can be chosen, and only that point is marked. onConfirmPoint charges the cost, plays the
 * beam, waits half a second, applies both effects, then waits again.
 */
using System.Collections.Generic;
using UnityEngine;


public class ImpEncourage : ComponentImplement
{
    private int costSP = 3;
    private float power = 1f;


    public ImpEncourage()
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
            if (param.ContainsKey("power"))
            {
                power = float.Parse(param["power"]);
            }
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_encourage_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_encourage_desc").Replace("{num}", power.ToString());
    }

    public override string getIconSpriteName()
    {
        return "action encourage";
    }

    public override int getActionSP()
    {
        return costSP;
    }

    public override bool canDoAction()
    {
        // Chessmen of every camp are counted, so enemies can be encouraged too; an empty board
        // blocks the action.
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

        if (_chessman.type == Chessman.ChessmanType.Leader && cost > 0)
        {
            _chessman.sp -= cost;
        }

        GameObject fx = gm.resourcePool.getNextObject("beam");
        // The beam is placed at the confirmed point, not on the caster.
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(placeOn, 0f));

        yield return new WaitForSeconds(0.5f);

        Chessman target = null;
        // If the point has emptied during the wait, only the beam is seen.
        if (gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.Regular))
        {
            ConditionData c = new ConditionData();
            c.name = "FirstAttack";
            target.cm.addCondition(c, _chessman);
            
            // hp is raised directly; for example, 3 hp with the default power of 1 becomes 4, and
            // the number shows that same power.
            target.hp += power;
            GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
            number.transform.localPosition = gm.bf.pointToLocalPosition(target.point, 0f);
            number.label.text = string.Format("{0}", power);
            number.jump();
        }

        // A trailing half-second pause ends the action one second after confirmation.
        yield return new WaitForSeconds(0.5f);
    }
}
