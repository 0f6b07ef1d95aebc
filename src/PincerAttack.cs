/*
 * When an ally's combat action damages a unit near this chessman, the chessman joins in and hits
 * that unit again. onReceiveEvent takes the damaged unit from the event sender, and the attacker
 * and attacking addon from the event data. The follow-up happens only when the attacker is a
 * different chessman of the same camp, the addon implements IUnitCombat, and the damaged unit is
 * in the near list. pincerAttack then plays an alert, flies a sonic effect to the target and deals
 * the configured power as damage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PincerAttack : ChessmanComponent, IDidTakeDamage
{
	private float power = 1;
	
	public PincerAttack()
	{
	}
	
	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
		
		if (_componentData.param != null && _componentData.param.ContainsKey("power"))
		{
			power = float.Parse(_componentData.param["power"]);
		}
	}
	
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_pincer_attack_title").Replace("{num}", power.ToString());
	}
	
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_pincer_attack_desc").Replace(
							"{num}", power.ToString());
	}
	
	public override string getAddonIconName()
	{
		return null;
	}
	
	override public IEnumerator onReceiveEvent(GPEvent e)
	{
		GamePlayManager gm = GamePlayManager.instance;
		Chessman target = e.sender as Chessman;
		
		// Both units must still be alive, and a chessman never follows up on damage to itself.
		if (e.type == Type.DidTakeDamage && _chessman != target &&
			target.hp > 0 && _chessman.hp > 0)
		{
			Chessman attacker = null;
			if (e.data.Contains("attacker"))
			{
				attacker = e.data["attacker"] as Chessman;
			}
			
			IUnitCombat actionCombat = null;
			if (e.data.Contains("attackerAddon"))
			{
				actionCombat = e.data["attackerAddon"] as IUnitCombat;
			}
			
			if (attacker != null && attacker.camp == _chessman.camp &&
				attacker != _chessman && actionCombat != null)
			{
				List<Chessman> nearChessmanList = gm.bf.unitController.getNearChessman(_chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
				// The damaged unit must be in this chessman's near list, which is taken with the
				// ImmuneLeaderSkill filter level.
				if (nearChessmanList.Contains(target))
				{
					yield return StartCoroutine(pincerAttack(gm, target));
				}
			}
		}
		
		yield return null;
	}
	
	override protected void _activate()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.DidTakeDamage, this);
	}
	
	override protected void _deactivate()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.DidTakeDamage, this);
	}
	
	private IEnumerator pincerAttack(GamePlayManager gm, Chessman target)
	{
		Vector3 startPosition = gm.bf.pointToLocalPosition(_chessman.point, 0);
		Vector3 endPosition = gm.bf.pointToLocalPosition(target.point, 0);
		
		GameObject exclamation = gm.resourcePool.getNextObject("alert");
		// The alert is placed 32 units right and 32 units up from the chessman's own local
		// position.
		exclamation.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition + new Vector3(32f, 32f));
		exclamation.GetComponent<Animation>().Play("alert");
		
		yield return new WaitForSeconds(1f);
		
		NGUITools.SetActiveSelf(exclamation, false);
		
		
		GameObject fx = gm.resourcePool.getNextObject("sonic");
		fx.placeIn(gm.bf.effectFolder, startPosition);
		// The effect is turned to face along the line from the target to the chessman, with
		// Vector3.back as up.
		fx.transform.localRotation = Quaternion.LookRotation(startPosition - endPosition, Vector3.back);
		float speed = 480f;
		// Travel time grows with distance at 480 units per second; for example, a 240-unit gap
		// gives a flight of 0.5 seconds.
		float duration = Vector3.Distance(startPosition, endPosition) / speed;
		DCTweenPosition.Begin(fx, duration, endPosition);
		
		yield return new WaitForSeconds(duration);
		fx.GetComponent<ParticleSystem>().Stop(true);
		
		
		GameObject hitFx = gm.resourcePool.getNextObject("hit");
		hitFx.placeIn(gm.bf.effectFolder, endPosition);
		
		
		Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
		damageData["power"] = power;
		yield return StartCoroutine(target.takeDamage(_chessman, damageData));
	}
}
