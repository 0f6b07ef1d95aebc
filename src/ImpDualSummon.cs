/*
 * Activates the hero's single hand chessman. It can be played only when exactly one of the two
 * hand slots is filled. It charges the Leader's SP, shows an aura on the caster and on that hand
 * chessman, then calls activateHandChessman. Any map point is valid and the whole map is shown as
 * the area, since placeOn is not used.
 */
using System.Collections.Generic;
using UnityEngine;


public class ImpDualSummon : ComponentImplement
{
    private int costSP = 6;


    public ImpDualSummon()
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
        return DCLocalization.instance.Get("battleinfo_dual_summon_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_dual_summon_desc");
    }

    public override string descriptionForCannotPlayDialog()
    {
        return DCLocalization.instance.Get("bf_need_exactly_one_chesspiece_in_hand");
    }

    public override string getIconSpriteName()
    {
        return "action dual summon";
    }

    public override int getActionSP()
    {
        return costSP;
    }

    public override bool canDoAction()
    {
        GamePlayManager gm = GamePlayManager.instance;
        int chessCardInHand = 0;

        // Only slots 0 and 1 are counted; both empty or both filled gives a count of 0 or 2, which
        // blocks the action and matches the cannot-play text.
        if (gm.hero.hand[0] != null)
        {
            chessCardInHand++;
        }

        if (gm.hero.hand[1] != null)
        {
            chessCardInHand++;
        }

        return chessCardInHand == 1;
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
        int cost = getActionSP();

        if (_chessman.type == Chessman.ChessmanType.Leader && cost > 0)
        {
            _chessman.sp -= cost;
        }

        GameObject fx = gm.resourcePool.getNextObject("magic aura c red");
        fx.placeIn(gm.bf.effectFolder, gm.bf.getLocalPositionByChessman(_chessman));

        yield return new WaitForSeconds(0.5f);
        
        GameObject fx2 = gm.resourcePool.getNextObject("magic aura c red");
        // canDoAction ensures exactly one slot is filled, so this picks whichever slot holds the
        // chessman.
        Chessman c = gm.hero.hand[0] != null ? gm.hero.hand[0] : gm.hero.hand[1];
        fx2.placeIn(gm.bf.effectFolder, gm.bf.getLocalPositionByChessman(c));

        // The second aura runs for 1.5 seconds, which makes two seconds in all before activation.
        yield return new WaitForSeconds(1.5f);

        gm.hero.activateHandChessman();
    }
}
