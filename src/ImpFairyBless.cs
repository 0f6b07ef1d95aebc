/*
 * Heals every living ally of the caster and grants each a one-turn power bonus, after a storm
 * effect. The action can always be played, accepts any map point and shows the whole map as the
 * area, since placeOn is not used. onConfirmPoint charges the cost and waits 3.5 seconds for the
 * effect. It then gathers allies with the ImmuneLeaderSkill filter, drops those with no hp, and
 * applies the heal and the condition to each in turn.
 */
using System.Collections.Generic;
using UnityEngine;

public class ImpFairyBless : ComponentImplement
{
    /// <summary>
    /// The defaults are 5 SP, a heal of 2 and a bonus of 1; each is replaced when its key is
    /// present in params.
    /// </summary>
    private int costSP = 5;
    private float amount = 2f;
    private float additionPower = 1f;


    public ImpFairyBless()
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
            if (param.ContainsKey("amount"))
            {
                amount = float.Parse(param["amount"]);
            }
            if (param.ContainsKey("additionPower"))
            {
                additionPower = float.Parse(param["additionPower"]);
            }
        }
    }

    public override string getBattleTitle()
    {
        return DCLocalization.instance.Get("battleinfo_fairy_bless_title");
    }

    public override string getBattleDescription()
    {
        string result = DCLocalization.instance.Get("battleinfo_fairy_bless_desc");
        return result.Replace("{amount}", amount.ToString()).Replace("{power}", additionPower.ToString());
    }

    public override string getIconSpriteName()
    {
        return "action fairy bless";
    }

    public override int getActionSP()
    {
        return costSP;
    }

    public override bool canDoAction()
    {
        return true;
    }

    public override List<Vector3> getValidPoints()
    {
        return GamePlayManager.instance.bf.unitController.getFullMapPoints();
    }

    public override List<Vector3> getActionArea(Vector3 fromPoint)
    {
        return getValidPoints();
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
        GameObject fx = gm.resourcePool.getNextObject("storm aura");
        // The effect sits at grid point (2, 2) converted to a local position, whatever point was
        // confirmed.
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(new Vector3(2f, 2f), 0f));

        yield return new WaitForSeconds(3.5f);

        // The list is read after the 3.5-second wait, so it reflects the board at that moment
        // rather than at confirmation.
        List<Chessman> targetList = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if(targetList != null && targetList.Count > 0)
        {
            // NOTE: 以免targetList裡面有chessman的HP被卡死沒有改變(欺壓等等的效果)，如果hp<=0，先刪除這筆資料以免產生奇怪的數字。
            for (int i = targetList.Count - 1; i >= 0; i--)
            {
                // Iterating from the end keeps RemoveAt from skipping entries.
                if (targetList[i].hp <= 0f)
                {
                    targetList.RemoveAt(i);
                }
            }
        }

        // The list is checked again because the removal can leave it empty.
        if(targetList != null && targetList.Count > 0)
        {
            for (int i = 0; i < targetList.Count; i++)
            {
                // Worked example: an ally at 3 hp with the default amount of 2 goes to 5, and the
                // heal number shows 2.
                targetList[i].hp += amount;
                GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
                number.transform.localPosition = gm.bf.pointToLocalPosition(targetList[i].point, 0f);
                number.label.text = string.Format("{0}", amount);
                number.jump();

                // A fresh ConditionData is made for each ally, with additionPower passed as text.
                ConditionData c = new ConditionData();
                c.name = "PowerUpOneTurn";
                c.param = new Dictionary<string, string>();
                c.param["additionPower"] = additionPower.ToString();
                targetList[i].cm.addCondition(c, _chessman);
            }
        }
    }
}
