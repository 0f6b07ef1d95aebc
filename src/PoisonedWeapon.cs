/*
 * Poisons units that its chessman damages through a combat action. Every DidTakeDamage event
 * reaches onReceiveEvent. A ChronicPoison condition is added to the damaged unit, with this
 * chessman as its source, when all of these hold: the chessman and the damaged unit are both
 * alive, the event's attacker is this chessman, and its attackerAddon is an IUnitCombat. The
 * condition carries the configured damage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoisonedWeapon : ChessmanComponent, IDidTakeDamage
{
	/// <summary>
	/// Passed as text in the condition's "damage" param. Defaults to 1.
	/// </summary>
	private float damage = 1f;
	
	public PoisonedWeapon()
	{
	}
	
	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
		
		if (_componentData.param != null && _componentData.param.ContainsKey("damage"))
		{
			damage = float.Parse(_componentData.param["damage"]);
		}
	}
	
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_poisoned_weapon_title").Replace("{num}", damage.ToString());
	}
	
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_poisoned_weapon_desc").Replace(
							"{num}", damage.ToString());
	}
	
	public override string getAddonIconName()
	{
		return null;
	}

	override public IEnumerator onReceiveEvent(GPEvent e)
	{
		// The damaged unit is the event's sender, not an entry in e.data.
		Chessman target = e.sender as Chessman;
		
		if (e.type == Type.DidTakeDamage && _chessman.hp > 0 && target.hp > 0)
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
			
			// Only hits made by this chessman through an IUnitCombat addon apply poison. Damage
			// this chessman takes, or damage with no combat addon, is passed over.
			if (_chessman == attacker && actionCombat != null)
			{
				ConditionData chronicPoisonData = new ConditionData();
				chronicPoisonData.name = "ChronicPoison";
				chronicPoisonData.param = new Dictionary<string, string>();
				chronicPoisonData.param["damage"] = damage.ToString();
				// A new ConditionData is built for each qualifying hit.
				target.cm.addCondition(chronicPoisonData, _chessman);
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
}
