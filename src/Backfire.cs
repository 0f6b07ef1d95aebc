/*
 * Each time an OnLeaderSkill event reaches a living chessman, this component makes the chessman
 * damage itself. onAdd reads an optional damage amount, and _activate and _deactivate add and
 * remove the OnLeaderSkill subscription. onReceiveEvent runs takeDamage as a coroutine, so
 * handling of the event waits until the effect and the damage are finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Backfire : ChessmanComponent, IOnLeaderSkill
{
	/// <summary>
	/// Damage dealt to this chessman on each trigger. It stays 1 unless the component's param
	/// supplies "damage".
	/// </summary>
	private float damage = 1f;
	
	public Backfire()
	{
	}
	
	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
		
		if (_componentData.param != null && _componentData.param.ContainsKey("damage"))
		{
			// float.Parse throws on text that is not a number, so a malformed param value makes
			// onAdd fail.
			damage = float.Parse(_componentData.param["damage"]);
		}
	}
	
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_backfire_title").Replace("{num}", damage.ToString());
	}
	
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_backfire_desc").Replace(
							"{num}", damage.ToString());
	}
	
	public override string getAddonIconName()
	{
		return null;
	}
	
	override public IEnumerator onReceiveEvent(GPEvent e)
	{
		// The hp check skips a chessman already at zero hp or below, so a dead unit is not hit
		// again.
		if (e.type == Type.OnLeaderSkill && _chessman.hp > 0)
		{
			yield return StartCoroutine(takeDamage());
		}
		
		yield return null;
	}
	
	override protected void _activate()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.OnLeaderSkill, this);
	}
	
	override protected void _deactivate()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.OnLeaderSkill, this);
	}
	
	private IEnumerator takeDamage()
	{
		GamePlayManager gm = GamePlayManager.instance;
		Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, _chessman);
		damageData["power"] = damage;
		
		GameObject fx = gm.resourcePool.getNextObject("vortex tornado");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
		
		// The vortex effect plays for one second before the damage is applied.
		yield return new WaitForSeconds(1f);
		
		yield return StartCoroutine(_chessman.takeDamage(_chessman, damageData));
	}
}
