/*
 * Casts Taunt on any chessman on the board by flying a taunt icon from the caster to the target
 * and then adding a Taunt condition with no parameters. init reads only the SP cost. The targeting
 * methods accept any occupied point under the Regular filter and mark just that point.
 * onConfirmPoint charges the cost and waits for castAnimation, which does the lookup, the flight
 * and the condition, in that order.
 */
using System.Collections.Generic;
using UnityEngine;


public class ImpCastTaunt : ComponentImplement
{
    /// <summary>
    /// With the default of -1 nothing is deducted unless actionSP is configured, because
    /// onConfirmPoint only subtracts positive costs from a Leader.
    /// </summary>
    private int costSP = -1;


    public ImpCastTaunt()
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
        return DCLocalization.instance.Get("battleinfo_cast_taunt_title");
    }

    public override string getBattleDescription()
    {
        return DCLocalization.instance.Get("battleinfo_cast_taunt_desc");
    }

    public override string getIconSpriteName()
    {
        return "action cast taunt";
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
        int sp = getActionSP();

        if (_chessman.type == Chessman.ChessmanType.Leader && sp > 0)
        {
            _chessman.sp -= sp;
        }

        yield return gm.StartCoroutine(castAnimation(gm, placeOn));
    }

    private System.Collections.IEnumerator castAnimation(GamePlayManager gm, Vector3 placeOn)
    {
        Chessman targetChessman = null;

        // When there is no chessman at the point, the coroutine ends before any effect or
        // condition is created.
        if (!gm.bf.unitController.tryGetChessman(placeOn, out targetChessman, UnitController.CapabilityFilterLevel.Regular))
        {
            Debug.LogError("[ImpCastTaount][castAnimation] Cannot find target chessman on point " + placeOn);
            yield break;
        }

        // A bare GameObject carries the sprite and the tweens, and it is destroyed once the flight
        // ends.
        GameObject flying = new GameObject();

        Vector3 fromPos = gm.bf.getLocalPositionByChessman(_chessman);
        Vector3 toPos = gm.bf.pointToLocalPosition(placeOn, 0f) + new Vector3(32f, 32f);
        float distance = Vector3.Distance(fromPos, toPos);
        // Flight time grows with distance through the UI controller's hand-play timing, then is
        // cut to 70% of that value.
        float duration = gm.uiController.handChessmanPlayDuration(distance, DCPlayer.Camp.Hero) * 0.7f;

        flying.transform.parent = gm.bf.effectFolder;
        flying.transform.localScale = Vector3.one;
        flying.transform.localPosition = fromPos;


        UISprite tauntSprite = flying.AddComponent<UISprite>();
        tauntSprite.atlas = ResourceLoader.instance.getAtlas("Atlas/ComponentIcon/component atlas");
        tauntSprite.spriteName = "state taunt";
        tauntSprite.depth = 54;
        tauntSprite.MakePixelPerfect();

        DCTweenPosition.Begin(flying, duration, toPos);

        // The position and scale tweens share one duration, so the icon grows toward twice its
        // size as it arrives, shaped by playChessmanScaleCurve.
        TweenScale tweenSca = DCTweenScale.Begin(flying, duration, Vector3.one * 2f);
        tweenSca.animationCurve = gm.uiController.playChessmanScaleCurve;

        // Waiting the full duration lets both tweens finish before the object is destroyed and the
        // condition is added.
        yield return new WaitForSeconds(duration);

        Object.Destroy(flying);

        ConditionData tauntData = new ConditionData();
        tauntData.name = "Taunt";
        targetChessman.cm.addCondition(tauntData, _chessman);
    }
}
