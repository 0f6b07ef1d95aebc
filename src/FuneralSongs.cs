/*
 * Strikes a random living enemy whenever another chessman dies, at a cost to its own chessman.
 * While active it listens for DidDie. onReceiveEvent skips its own death and does nothing once its
 * hp is zero. getTarget picks from the opposing camp's living units. attackFlow then plays a
 * charge effect, flies a projectile to the target, deals damage scaled by power, and finally deals
 * damage scaled by self back to the caster.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FuneralSongs : ChessmanComponent, IDidDie {
	/// <summary>
	/// Damage power used against the target. It comes from the "power" param and is shown as {num}.
	/// </summary>
	float power = 1;
	/// <summary>
	/// Damage power the caster inflicts on itself after each strike. It comes from the "self" param
	/// and is shown as {self}.
	/// </summary>
	float self = 1;

	public override bool canBeDispelled ()
	{
		return true;
	}

	public override string getBattleTitle ()
	{
		return DCLocalization.instance.Get("battleinfo_funerals_songs_title").Replace("{num}", power.ToString());
	}

	public override string getBattleDescription ()
	{
		return DCLocalization.instance.Get("battleinfo_funerals_songs_desc").Replace("{num}", power.ToString()).Replace("{self}", self.ToString());
	}

	public override string getAddonIconName ()
	{
		return null;
	}

	public override ChessmanComponent.Type getComponentType ()
	{
		return ChessmanComponent.Type.DidDie;
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);

		if (_componentData != null && _componentData.param != null) {
			Dictionary<string, string> param = _componentData.param;
			if (param.ContainsKey("power"))
				power = float.Parse(param["power"]);
			if (param.ContainsKey("self"))
				self = float.Parse(param["self"]);
		}
	}

	public override IEnumerator onReceiveEvent (GPEvent e) {
		// The caster's own death triggers no strike.
		if (e.sender as Chessman == _chessman) yield break;
		if (_chessman.hp > 0) {
			Chessman target = getTarget();
			if (target != null) {
				yield return StartCoroutine(attackFlow(target, e.data));
			}
		}
		yield return null;
	}
	
	protected override void _activate () {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.DidDie, this);
	}
	
	protected override void _deactivate () {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.DidDie, this);
	}

	Chessman getTarget() {
		GamePlayManager gm = GamePlayManager.instance;
		List<Chessman> list = gm.bf.unitController.getChessmanList(
			gm.getPlayer(_chessman.camp).againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		if (list == null) return null;
		// Backwards removal drops enemies at zero hp or below without skipping any neighbours.
		// Random.Range with ints excludes the upper bound, so every survivor can be chosen.
		for (int i = list.Count - 1; i >= 0; i--) {
			if (list[i].hp <= 0) list.RemoveAt(i);
		}
		if (list.Count > 0)
			return list[Random.Range(0, list.Count)];
		else
			return null;
	}
	
	IEnumerator attackFlow(Chessman target, Hashtable didDieData) {
		GamePlayManager gm = GamePlayManager.instance;

		Vector3 p1 = gm.bf.pointToLocalPosition(_chessman.point);
		Vector3 p2 = gm.bf.pointToLocalPosition(target.point);
		float speed = 640;
		// Flight time scales with distance at 640 units per second, so a target 320 units away is
		// reached in 0.5 seconds.
		float duration = Vector3.Distance(p1, p2) / speed;
		float fixedTime = 0.4f;
		
		GameObject fx = gm.resourcePool.getNextObject("double fire ball purple");
		fx.placeIn(gm.bf.effectFolder, p1);
		yield return new WaitForSeconds(fixedTime);

		GameObject fxOut = gm.resourcePool.getNextObject("plasma ball");
		fxOut.placeIn(gm.bf.effectFolder, p1);
		TweenPosition tweenPosIn = DCTweenPosition.Begin(fxOut, duration, p2);
		tweenPosIn.method = UITweener.Method.EaseIn;
		yield return new WaitForSeconds(duration);
		fxOut.GetComponent<ParticleSystem>().Stop(true);

		GameObject hitFx = gm.resourcePool.getNextObject("hit");
		hitFx.placeIn(gm.bf.effectFolder, p2);

		Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
		damageData["power"] = power;
		yield return StartCoroutine(target.takeDamage(_chessman, damageData));

		Hashtable selfDamage = gm.eventCenter.getDefaultDamageData(_chessman, this, _chessman);
		selfDamage["power"] = self;
		// Self-damage runs after the target's damage has fully resolved. It uses a fresh copy of
		// the default damage data, with self as the power.
		yield return StartCoroutine(_chessman.takeDamage(_chessman, selfDamage));
	}
}
