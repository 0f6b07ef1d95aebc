/*
 * When its own chessman's entry event arrives, it grants SP to hero leaders and plays effects
 * along any line the chessman makes. onReceiveEvent asks PointMakeLine for a line of lineLength
 * points. supplyFlow then starts matchConditionEffect on the other line points and plays the
 * caster's animation. After that it adds amount SP to one random leader and, if a line was made
 * and there are at least two leaders, to a second leader as well.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SPSupply : ChessmanComponent, IDidEnterBattlefield {
	
	private float amount = 1.0f;
	/// <summary>
	/// The line length passed to PointMakeLine. Unlike amount, it is not read from param.
	/// </summary>
	private int lineLength = 3;
	
	public override string getBattleTitle ()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_sp_supply_title").Replace("{num}", amount.ToString());
	}
	
	public override string getBattleDescription ()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_sp_supply_desc").Replace("{num}", amount.ToString());
	}
	
	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd (chessman, data, sender);
		if (_componentData.param!=null && _componentData.param.ContainsKey("amount")){
			amount = float.Parse(_componentData.param["amount"]);
		}
	}
	
	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		Chessman c = e.sender as Chessman;
		if (c==_chessman){
			GamePlayManager gm = GamePlayManager.instance;
			Hashtable param = new Hashtable();
			param.Add("length", lineLength);
			IBattlefieldCondition lineChecker = new PointMakeLine();
			List<Vector3> points = lineChecker.getAllMatchPoints(gm, _chessman.point, param);
			yield return StartCoroutine(supplyFlow(gm, points));
		}
		yield return null;
	}
	
	protected override void _activate ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.DidEnterBattlefield, this);
	}
	
	protected override void _deactivate ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.DidEnterBattlefield, this);
	}
	
	private IEnumerator supplyFlow(GamePlayManager gm, List<Vector3> matchPoints){
		if (matchPoints!=null){
			// The caster's own point is removed so stars appear only on the other line points.
			// This changes the list that was passed in.
			matchPoints.Remove(_chessman.point);
			// fx
			gm.StartCoroutine(matchConditionEffect(gm, matchPoints));
		}
		yield return new WaitForSeconds(0.3f);
		// main fx
		_chessman.attackingDepth();
		yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero)));
		// fx
		GameObject fx = gm.resourcePool.getNextObject("circular light");
		fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		yield return new WaitForSeconds(0.75f);
		// Only the Hero camp gains SP; other camps still play the animation.
		if (_chessman.camp==DCPlayer.Camp.Hero && gm.hero.leader!=null && gm.hero.leader.Count>0){
			int r = Random.Range(0, gm.hero.leader.Count);
			Chessman target = gm.hero.leader[r];
			target.sp += amount;
			GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.SP);
			number.transform.localPosition = gm.bf.getLocalPositionByChessman(target);
			number.label.text = string.Format("{0}", amount);
			number.jump();
			if (matchPoints!=null && gm.hero.leader.Count>1){
				// Chooses the second leader by index: r = 0 gives 1, and r = 1 or r = 2 gives 0.
				int otherIndex = r==0?1:0;
				Chessman other = gm.hero.leader[otherIndex];
				other.sp += amount;
				GamePlayNumber number2 = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.SP);
				number2.transform.localPosition = gm.bf.getLocalPositionByChessman(other);
				number2.label.text = string.Format("{0}", amount);
				number2.jump();
			}
		}
		fx.GetComponent<ParticleSystem>().Stop();
		_chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
	}
	
	private IEnumerator matchConditionEffect(GamePlayManager gm, List<Vector3> points){
		// fx
		float delay = 0.2f;
		// Points are sorted outward from the caster. The 0.2 second wait happens only when the
		// distance grows, so points at equal distance light up together.
		points.Sort(delegate (Vector3 x, Vector3 y) { return Vector3.Distance(_chessman.point, x).CompareTo(Vector3.Distance(_chessman.point, y)); });
		float minDistance = 0;
		for (int i=0; i<points.Count; ++i){
			float d = Vector3.Distance(_chessman.point, points[i]);
			if (d>minDistance){
				minDistance = d;
				yield return new WaitForSeconds(delay);
			}
			GameObject fx = gm.resourcePool.getNextObject("soft star");
			fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(points[i]));
		}
		yield return null;
	}
}
