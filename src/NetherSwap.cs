/*
 * When its own chessman enters the battlefield alive, it swaps places with a random living enemy
 * taken from getNearEnemies and stuns it. swapWithTarget shakes both units and tweens each to the
 * other's square. It then fires light balls at the target through performStunnedEffect and
 * shotOne, adds a Stunned condition, and finally updates the unit controller. Because the board
 * points change only at the end, the effect code still reads the pre-swap points while the sprites
 * already stand in the swapped positions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class NetherSwap : ChessmanComponent, IDidEnterBattlefield {
	
	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd (chessman, data, sender);
	}

	public override string getBattleTitle ()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_nether_swap_title");
	}

	public override string getBattleDescription ()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_nether_swap_desc");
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
	
	public override IEnumerator onReceiveEvent (GPEvent e)
	{
		GamePlayManager gm = GamePlayManager.instance;
		Chessman c = e.sender as Chessman;
		if (c==_chessman && _chessman.hp>0){
			Chessman target = getTarget(gm);
			if (target!=null){
				yield return StartCoroutine(swapWithTarget(gm, target));
			}
		}
		yield return null;
	}
	
	private Chessman getTarget(GamePlayManager gm){
		List<Chessman> e = gm.bf.unitController.getNearEnemies(_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		// no hp 0
		for (int i=e.Count-1; i>=0; --i){
			if (e[i].hp<=0){
				e.RemoveAt(i);
			}
		}
		if (e.Count==0){
			return null;
		}
		// Random.Range with int arguments excludes the upper bound, so any index from 0 to Count-1
		// can be picked.
		return e[UnityEngine.Random.Range(0, e.Count)];
	}
	
	private IEnumerator swapWithTarget(GamePlayManager gm, Chessman target){
		_chessman.attackingDepth();
		target.movingDepth();
		// fx, shake
		float shakeDuration = 0.5f;
		// Both shakes use the same duration and run together. Only the target's shake is waited
		// on.
		StartCoroutine(gm.uiController.shakePosition(_chessman.gameObject, shakeDuration));
		yield return StartCoroutine(gm.uiController.shakePosition(target.gameObject, shakeDuration));
		// move chessman
		float duration = 0.5f;
		// Both tweens read the unchanged logical points, so each unit moves to where the other one
		// stood.
		moveChessman(_chessman, gm.bf.pointToLocalPosition(target.point), duration);
		moveChessman(target, gm.bf.pointToLocalPosition(_chessman.point), duration);
		yield return new WaitForSeconds(duration);
		// resume chessman
		_chessman.resetDepth();
		target.resetDepth();
		yield return StartCoroutine(performStunnedEffect(gm, target));
		ConditionData stunnedData = new ConditionData();
		stunnedData.name = "Stunned";
		target.cm.addCondition(stunnedData, _chessman);
		// The logical move happens after the stun effects, so those effects keep using the old
		// points.
		gm.bf.unitController.moveChessman(_chessman, target.point);
		gm.bf.unitController.postUnitPositionChange();
	}
	
	private void moveChessman(Chessman c, Vector3 toPosition, float duration){
		Hashtable h = new Hashtable();
		h["position"] = toPosition;
		h["time"] = duration;
		h["ignoretimescale"] = false;
		h["islocal"] = true;
		h["easetype"] = iTween.EaseType.easeInOutBack;
		iTween.MoveTo(c.gameObject, h);
	}
	
	private IEnumerator performStunnedEffect(GamePlayManager gm, Chessman target){
		// fx
		Vector3 fromPosition = gm.bf.pointToLocalPosition(target.point);
		// Both positions come from pre-swap points. fromPosition is the target's old square, where
		// the caster now stands. toPosition is the caster's old square, where the target now
		// stands.
		Vector3 toPosition = gm.bf.pointToLocalPosition(_chessman.point);
		WaitForSeconds delay = new WaitForSeconds(0.3f);
		// power
		int bulletNum = 6;
		// The shot time keeps a speed of 720 local units per second. For example, a distance of
		// 360 gives 0.5 seconds.
		float duration = Vector3.Distance(fromPosition, toPosition) / 720;
		// The first five of the six shots land within 64 units of the target and start 0.3 seconds
		// apart without being waited on. The last shot aims exactly at the target and is waited
		// on.
		for (int i=0; i<bulletNum-1; ++i){
			gm.StartCoroutine(shotOne(gm, target, fromPosition, toPosition + Random.insideUnitSphere * 64, duration));
			yield return delay;
		}
		yield return gm.StartCoroutine(shotOne(gm, target, fromPosition, toPosition, duration));
	}
	
	/// <summary>
	/// Moves one pooled light ball along a two-point path from fromPosition to toPosition. At the
	/// end it replaces the ball with a hit effect and punches the target's sprite folder 0.08 units
	/// along the flight direction.
	/// </summary>
	private IEnumerator shotOne(GamePlayManager gm, Chessman target, Vector3 fromPosition, Vector3 toPosition, float duration){
		Vector3[] waypoints = new Vector3[2]{fromPosition, toPosition};
		Vector3[] path = waypoints;
		path = waypoints;
		GameObject fx = gm.resourcePool.getNextObject("light ball");
		fx.placeIn(gm.bf.effectFolder, fromPosition);
		Hashtable param = new Hashtable();
		param["position"] = toPosition;
		param["path"] = path;
		param["time"] = duration;
		param["easetype"] = iTween.EaseType.easeInSine;
		param["islocal"] = true;
		param["movetopath"] = false;
		iTween.MoveTo(fx, param);
		yield return new WaitForSeconds(duration);
		fx.GetComponent<ParticleSystem>().Stop();
		GameObject hitFx = gm.resourcePool.getNextObject("hit light");
		hitFx.placeIn(gm.bf.effectFolder, toPosition);
		// punch
		float punchDuration = 0.5f;
		Vector3 offset = (toPosition-fromPosition).normalized * 0.08f;
		iTween.PunchPosition(target.spriteFolder, offset, punchDuration);
		yield return new WaitForSeconds(punchDuration);
	}
}
