/*
 * Implements a buff on one unit. The player picks any Regular-level occupied point, and a leader
 * caster pays SP. A bless icon then flies from the caster to the target, and the target gains an
 * ExtraHp and an ExtraPower condition. SP cost, max HP bonus and power bonus default to 6, 2 and
 * 2, and init parameters can override them. The two bonuses also fill the description text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ImpBless : ComponentImplement
{
	private int costSP = 6;
	private float additionMaxHp = 2;
	private float additionPower = 2;
	public ImpBless ()
	{
	}
	public override void init (Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		base.init (chessman, action, param);
		if (param != null) {
			if (param.ContainsKey ("actionSP")) {
				costSP = int.Parse(param ["actionSP"]);
			}
			if (param.ContainsKey ("additionMaxHp")) {
				additionMaxHp = float.Parse(param ["additionMaxHp"]);
			}
			if (param.ContainsKey ("additionPower")) {
				additionPower = float.Parse(param ["additionPower"]);
			}
			
		}
	}
	public override string getBattleTitle () 
	{
		return DCLocalization.instance.Get ("battleinfo_cast_bless_title");
	}
	public override string getBattleDescription () 
	{
		string descri = DCLocalization.instance.Get ("battleinfo_cast_bless_desc");
		// Replaces {maxHp} and {power} with the configured bonuses, for example 2 and 2 by
		// default.
		descri = descri.Replace ("{maxHp}", additionMaxHp.ToString ()).Replace ("{power}", additionPower.ToString ());
		return descri;
	}
	public override string getIconSpriteName () 
	{
		return "action bless";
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
		// Only the chosen point is highlighted.
		List<Vector3> list = new List<Vector3> ();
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
		
		int cost = getActionSP ();
		// SP is taken before the target is looked up, so a leader pays even when the point turns
		// out to hold no unit.
		if (_chessman.type == Chessman.ChessmanType.Leader && cost > 0) {
			_chessman.sp -= cost;
		}
		
		Chessman target = null;
		if (gm.bf.unitController.tryGetChessman (placeOn, out target, UnitController.CapabilityFilterLevel.Regular)) {
			// The conditions are added only once the flying icon has arrived.
			yield return gm.StartCoroutine(castAnimation(gm, target));
			
			ConditionData extraHpData = new ConditionData ();
			extraHpData.name = "ExtraHp";
			extraHpData.param = new Dictionary<string, string>();
			// Condition parameters are string-typed, so the float bonuses are stored through
			// ToString.
			extraHpData.param ["additionMaxHp"] = additionMaxHp.ToString ();
			ConditionData extraPowerData = new ConditionData ();
			extraPowerData.name = "ExtraPower";
			extraPowerData.param = new Dictionary<string, string>();
			extraPowerData.param ["additionPower"] = additionPower.ToString ();
			
			// The caster is passed as the source of both conditions, which go to the same target,
			// HP first and then power.
			target.cm.addCondition (extraHpData, _chessman);
			target.cm.addCondition (extraPowerData, _chessman);
		} else {
			Debug.LogError ("[ImpBless] Cannot find any chessman on " + placeOn.ToString ());
			yield return null;
		}
	}

    private IEnumerator castAnimation(GamePlayManager gm, Chessman target)
    {
        GameObject flying = new GameObject();
        Vector3 fromPos = gm.bf.getLocalPositionByChessman(_chessman);
        // The icon lands 32 units right of and above the target point's local position.
        Vector3 toPos = gm.bf.pointToLocalPosition(target.point) + new Vector3(32, 32);
        // Flight time reuses the hand-play timing for this distance, cut to 70%.
        float duration = gm.uiController.handChessmanPlayDuration( Vector3.Distance(fromPos, toPos), DCPlayer.Camp.Hero) * 0.7f;
        
        flying.transform.parent = gm.bf.effectFolder;
        flying.transform.localScale = Vector3.one;
        flying.transform.localPosition = fromPos;

        // A temporary object carries the bless sprite at depth 54 and is destroyed when the flight
        // ends.
        UISprite tauntSprite = flying.AddComponent<UISprite>();
        tauntSprite.atlas = ResourceLoader.instance.getAtlas( "Atlas/ComponentIcon/component atlas" );
        tauntSprite.spriteName = "state bless";
        tauntSprite.depth = 54;
        tauntSprite.MakePixelPerfect();
		
        DCTweenPosition.Begin(flying, duration, toPos);
		// During the flight the icon grows to twice its size, following the shared play-chessman
		// scale curve.
		TweenScale tweenSca = DCTweenScale.Begin (flying, duration, Vector3.one * 2);
		tweenSca.animationCurve = gm.uiController.playChessmanScaleCurve;

		yield return new WaitForSeconds(duration);

        Object.Destroy(flying);
    }
}
