/*
 * Implements an action that stuns one unit. The player picks any occupied point at the Regular
 * filter level, and a leader caster pays the SP cost. A volley of light-ball projectiles then
 * flies from the caster to the target, and only after the volley ends does the target receive a
 * Stunned condition. The SP cost defaults to 3 and the actionSP init parameter can override it.
 * onConfirmPoint drives the sequence, performAnimation staggers the shots, and shotOne moves and
 * stops a single projectile and punches the target sprite.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ImpAmazingStrike : ComponentImplement
{
	private int costSP = 3;
	public ImpAmazingStrike ()
	{
	}
	public override void init (Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		base.init (chessman, action, param);
		// The default of 3 is kept when param is null or has no actionSP key.
		if (param != null && param.ContainsKey ("actionSP")) {
			costSP = int.Parse(param ["actionSP"]);
		}
	}
	public override string getBattleTitle () 
	{
		return DCLocalization.instance.Get ("battleinfo_amazing_strike_title");
	}
	public override string getBattleDescription () 
	{
		return DCLocalization.instance.Get ("battleinfo_amazing_strike_desc");
	}
	public override string getIconSpriteName () 
	{
		return "action amazing strike";
	}
	public override int getActionSP ()
	{
		return costSP;
	}
	public override bool canDoAction()
	{
		// Playable when the Regular-level unit list is non-empty; getValidPoints offers the
		// matching occupied points.
		return GamePlayManager.instance.bf.unitController.getChessmanList (UnitController.CapabilityFilterLevel.Regular).Count > 0;
	}
	public override List<Vector3> getValidPoints()
	{
		return GamePlayManager.instance.bf.unitController.getNonEmptyPoints (UnitController.CapabilityFilterLevel.Regular);
	}
	public override List<Vector3> getActionArea(Vector3 fromPoint)
	{
		List<Vector3> list = new List<Vector3> ();
		// The affected area is just the chosen point, so only that cell is highlighted.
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
		// Only leaders pay SP; other casters, or a cost of zero, leave sp unchanged.
		if (_chessman.type == Chessman.ChessmanType.Leader && cost > 0) {
			_chessman.sp -= cost;
		}

		Chessman target = null;
		if (gm.bf.unitController.tryGetChessman (placeOn, out target, UnitController.CapabilityFilterLevel.Regular)) {
			// The stun is applied only after the whole volley coroutine has finished.
			yield return gm.StartCoroutine(performAnimation(gm, target));

			ConditionData stunnedData = new ConditionData ();
			stunnedData.name = "Stunned";
			target.cm.addCondition (stunnedData, _chessman);
		} else {
			Debug.LogError ("[ImpTurnedStrike] Cannot find any chessman on " + placeOn.ToString ());
		  yield return null;
		}
		yield return null;
	}

	private IEnumerator performAnimation(GamePlayManager gm, Chessman target)
	{
		Vector3 fromPosition = gm.bf.getLocalPositionByChessman (_chessman);
		Vector3 toPosition = gm.bf.pointToLocalPosition (target.point);

		WaitForSeconds delay = new WaitForSeconds (0.3f);
		int bulletNum = 6;
		// Travel time is the distance divided by 720 local units per second, so a 360-unit shot
		// takes 0.5 s.
		float duration = Vector3.Distance(fromPosition, toPosition) / 720.0f;

		// Five of the six shots are started without waiting, 0.3 s apart, each aimed at a random
		// spot within 64 units of the target. The sixth hits the exact point and is awaited, so it
		// starts about 1.5 s in.
		for (int i = 0; i < bulletNum - 1; ++i) {
			gm.StartCoroutine(shotOne(gm, target, fromPosition, toPosition + Random.insideUnitSphere * 64.0f, duration));
			yield return delay;
		}
		yield return gm.StartCoroutine (shotOne (gm, target, fromPosition, toPosition, duration));

	}
	private IEnumerator shotOne(GamePlayManager gm, Chessman target, Vector3 fromPosition, Vector3 toPosition, float duration)
	{
		Vector3[] path = { fromPosition, toPosition };

		GameObject fx = gm.resourcePool.getNextObject ("light ball");
		fx.placeIn (gm.bf.effectFolder, fromPosition);

		Hashtable param = new Hashtable ();
		param ["position"] = toPosition;
		param ["path"] = path;
		param ["time"] = duration;
		param ["easetype"] = iTween.EaseType.linear;
		param ["islocal"] = true;
		param ["movetopath"] = false;
		iTween.MoveTo (fx, param);

		yield return new WaitForSeconds (duration);

		// Stopping the particle system ends the ball's emission; the hit effect then spawns where
		// the shot landed.
		fx.GetComponent<ParticleSystem> ().Stop ();
		// light hit effect
		GameObject hitFx = gm.resourcePool.getNextObject ("hit light");
		hitFx.placeIn (gm.bf.effectFolder, toPosition);

		// target punch effect
		float punchDuration = 0.5f;
		// The punch pushes the target sprite 0.08 units along the shot direction, so scattered
		// shots jolt it slightly differently.
		Vector3 offset = ( toPosition - fromPosition ).normalized * 0.08f;
		iTween.PunchPosition(target.spriteFolder, offset, punchDuration);
		yield return new WaitForSeconds (punchDuration);
	}
}
