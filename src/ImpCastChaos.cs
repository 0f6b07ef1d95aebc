/*
 * Implements an action that puts a Chaos condition on one Regular-level unit at a chosen occupied
 * point. onConfirmPoint charges a leader caster's SP and hands off to castAnimation. castAnimation
 * finds the target, flies a chaos icon from the caster to it and then adds the condition. The SP
 * cost defaults to 3, and the actionSP init parameter can override it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImpCastChaos : ComponentImplement
{
	private int costSP = 3;
	public ImpCastChaos ()
	{
	}
	public override void init (Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		base.init (chessman, action, param);
		if (param != null && param.ContainsKey ("actionSP")) {
			costSP = int.Parse(param ["actionSP"]);
		}
	}
	public override string getBattleTitle () 
	{
		return DCLocalization.instance.Get ("battleinfo_cast_chaos_title");
	}
	public override string getBattleDescription () 
	{
		return DCLocalization.instance.Get ("battleinfo_cast_chaos_desc");
	}
	public override string getIconSpriteName () 
	{
		return "action placeholder";
	}
	public override int getActionSP ()
	{
		return costSP;
	}
	public override bool canDoAction()
	{
		return GamePlayManager.instance.bf.unitController.getChessmanList (UnitController.CapabilityFilterLevel.Regular).Count > 0;
	}
	public override List<Vector3> getValidPoints()
	{
		return GamePlayManager.instance.bf.unitController.getNonEmptyPoints (UnitController.CapabilityFilterLevel.Regular);
	}
	public override List<Vector3> getActionArea(Vector3 fromPoint)
	{
		List<Vector3> list = new List<Vector3> ();
		// The affected area is only the chosen point.
		list.Add (fromPoint);
		return list;
	}
	public override string descriptionForCannotPlayDialog ()
	{
		return DCLocalization.instance.Get ("you_cannot_do_it");
	}
	public override IEnumerator onConfirmPoint (Vector3 placeOn)
	{
		GamePlayManager gm = GamePlayManager.instance;

		int sp = getActionSP ();
		// Only leaders pay, and only when the cost is positive.
		if (_chessman.type == Chessman.ChessmanType.Leader && sp > 0) {
			_chessman.sp -= sp;
        }
        
        yield return gm.StartCoroutine(castAnimation(gm, placeOn));
    }

    private IEnumerator castAnimation(GamePlayManager gm, Vector3 placeOn)
    {
        Chessman targetChessman;
        // The target is resolved before any animation. If the point holds no unit, nothing is
        // shown or applied, but SP has already been taken in onConfirmPoint.
        if (!gm.bf.unitController.tryGetChessman(placeOn, out targetChessman, UnitController.CapabilityFilterLevel.Regular))
        {
            Debug.LogError("[ImpCastChaos][castAnimation] Cannot find target chessman on point " + placeOn);
            yield break;
        }

        GameObject flying = new GameObject();
        Vector3 fromPos = gm.bf.getLocalPositionByChessman(_chessman);
        // The landing spot is offset 32 units right and up, and the flight lasts 70% of the
        // hand-play duration for that distance.
        Vector3 toPos = gm.bf.pointToLocalPosition(placeOn) + new Vector3(32, 32);
        float duration = gm.uiController.handChessmanPlayDuration(Vector3.Distance(fromPos, toPos), DCPlayer.Camp.Hero) * 0.7f;

        flying.transform.parent = gm.bf.effectFolder;
        flying.transform.localScale = Vector3.one;
        flying.transform.localPosition = fromPos;

        UISprite tauntSprite = flying.AddComponent<UISprite>();
        tauntSprite.atlas = ResourceLoader.instance.getAtlas("Atlas/ComponentIcon/component atlas");
        tauntSprite.spriteName = "state chaos";
        tauntSprite.depth = 54;
        tauntSprite.MakePixelPerfect();

        DCTweenPosition.Begin(flying, duration, toPos);
        TweenScale tweenSca = DCTweenScale.Begin(flying, duration, Vector3.one * 2);
        tweenSca.animationCurve = gm.uiController.playChessmanScaleCurve;

        yield return new WaitForSeconds(duration);

        // The temporary icon is destroyed first, so Chaos is added only after the flight has
        // completed.
        Object.Destroy(flying);

        ConditionData chaosData = new ConditionData();
        // Chaos carries no parameters; the caster is recorded as its source.
        chaosData.name = "Chaos";
        targetChessman.cm.addCondition(chaosData, _chessman);
    }
}
