/*
 * Strips a chosen chessman of its components and conditions after a flash effect. init reads only
 * the SP cost. Any occupied point under the Regular filter can be picked, and only that point is
 * marked. onConfirmPoint charges the cost, plays the flash, then clears the target, with pauses of
 * 0.25, 0.5 and 0.5 seconds, about 1.25 seconds in total.
 */
using System.Collections.Generic;
using UnityEngine;


public class ImpDispel : ComponentImplement
{
    private int costSP = 3;


    public ImpDispel()
    {
    }

    public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
    {
        base.init(chessman, action, param);
        if(param != null)
        {
            if (param.ContainsKey("actionSP"))
            {
                costSP = int.Parse(param["actionSP"]);
            }
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_dispel_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_dispel_desc");
    }

    public override string getIconSpriteName()
    {
        return "action dispel";
    }

    public override int getActionSP()
    {
        return costSP;
    }

    public override bool canDoAction()
    {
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

        // The short delay comes before the flash, and another half second passes before the target
        // is touched.
        yield return new WaitForSeconds(0.25f);

        Vector3 targetPosition = gm.bf.pointToLocalPosition(placeOn, 0f);
        GameObject fx = gm.resourcePool.getNextObject("flash");
        fx.placeIn(gm.bf.effectFolder, targetPosition);

        yield return new WaitForSeconds(0.5f);

        Chessman target = null;
        // The lookup happens after the effect, so if the point is empty by then, only the flash is
        // seen and nothing is cleared.
        if (gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.Regular))
        {
            // Both calls receive false, and components are cleared before conditions.
            target.clearComponents(false);
            target.cm.clearConditions(false);
        }

        yield return new WaitForSeconds(0.5f);
    }
}
