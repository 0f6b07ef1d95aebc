/*
 * Runs a full-screen animation, then gives every living ally of the caster an AbsoluteProtection
 * condition carrying the configured damage and an isForRainyKeelung flag. The action can always be
 * played, accepts any map point and shows the whole map as its area. onConfirmPoint gathers the
 * allies before the animation, adds the conditions after it, pauses, then waits for the event
 * center.
 */
using System.Collections.Generic;
using UnityEngine;


public class ImpDungeonUltKeelung : ComponentImplement
{
    /// <summary>
    /// init reads only damage; the SP cost comes from getActionSP, which is not overridden here.
    /// </summary>
    private float damage = 1f;


    public ImpDungeonUltKeelung()
    {
    }

    public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
    {
        base.init(chessman, action, param);
        if (param != null)
        {
            if (param.ContainsKey("damage"))
            {
                damage = float.Parse(param["damage"]);
            }
        }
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

    public override System.Collections.IEnumerator onConfirmPoint(Vector3 placeOn)
    {
        GamePlayManager gm = GamePlayManager.instance;
        int sp = getActionSP();

        if (_chessman.type == Chessman.ChessmanType.Leader && sp > 0)
        {
            _chessman.sp -= sp;
        }

        List<Chessman> allies = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if (allies != null)
        {
            // Walking backwards lets RemoveAt drop allies with hp at or below zero without
            // skipping the next entry.
            for (int i = allies.Count - 1; i >= 0; i--)
            {
                if (allies[i].hp <= 0f)
                {
                    allies.RemoveAt(i);
                }
            }
        }

        yield return gm.StartCoroutine(performAnimation(gm));
        addConditions(allies);

        yield return new WaitForSeconds(0.5f);
        yield return gm.StartCoroutine(gm.eventCenter.startEvent());
    }

	private System.Collections.IEnumerator performAnimation(GamePlayManager gm)
    {
        GameObject o = gm.resourcePool.getNextObject("dungeon utl keelung");
        o.transform.parent = gm.bf.effectFolder;
        o.transform.localScale = Vector3.one;
        o.transform.position = Vector3.zero;

        DungeonUltKeelung ult = o.GetComponent<DungeonUltKeelung>();

        // Waiting on the component's performAnimation holds back the conditions until the
        // animation is done.
        yield return ult.performAnimation();
    }

    private void addConditions(List<Chessman> allies)
    {
        if (allies != null && allies.Count > 0)
        {
            // One ConditionData object is built and passed to every ally in the loop.
            ConditionData absoluteProtectionData = new ConditionData();
            absoluteProtectionData.name = "AbsoluteProtection";
            absoluteProtectionData.param = new Dictionary<string, string>();
            absoluteProtectionData.param["damage"] = damage.ToString();
            absoluteProtectionData.param["isForRainyKeelung"] = "true";

            for (int i = 0; i < allies.Count; i++)
            {
                allies[i].cm.addCondition(absoluteProtectionData, _chessman);
            }
        }
    }
}
