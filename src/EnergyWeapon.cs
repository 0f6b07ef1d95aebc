/*
 * On every OnLeaderSkill event, this component gives its chessman a one-turn power boost and plays
 * a purple beam effect. onAdd reads an optional "extraPower" amount. _activate and _deactivate
 * pair the subscriptions to OnLeaderSkill and BattleEnd. addPower builds a PowerUpOneTurn
 * condition and adds it after a half-second delay. BattleEnd events reach onReceiveEvent but go
 * straight to the final yield.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnergyWeapon : ChessmanComponent, IOnLeaderSkill
{
	/// <summary>
	/// The amount the condition adds. It defaults to 1 and is written into the condition as text
	/// through ToString.
	/// </summary>
	private float extraPower = 1f;
	
	public EnergyWeapon()
	{
	}
	
	public override string getAddonIconName()
	{
		return null;
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_energy_weapon_title").Replace(
							"{num}", extraPower.ToString());
	}
	
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_energy_weapon_desc").Replace(
							"{num}", extraPower.ToString());
	}

	override public void onAdd(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
		
		if (_componentData.param != null)
		{
			if (_componentData.param.ContainsKey("extraPower"))
			{
				extraPower = float.Parse(_componentData.param["extraPower"]);
			}
		}
	}
	
	override public IEnumerator onReceiveEvent(GPEvent e)
	{
		// There is no hp check here, so the boost is applied whatever the chessman's hp is.
		if (e.type == Type.OnLeaderSkill)
		{
			yield return StartCoroutine(addPower());
		}
		
		yield return null;
	}
	
	override protected void _activate()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.OnLeaderSkill, this);
		gm.eventCenter.register(Type.BattleEnd, this);
	}
	
	override protected void _deactivate()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.OnLeaderSkill, this);
		gm.eventCenter.unregister(Type.BattleEnd, this);
	}
	
	private IEnumerator addPower()
	{
		GamePlayManager gm = GamePlayManager.instance;
		
		ConditionData powerUpOneTurnData = new ConditionData();
		powerUpOneTurnData.name = "PowerUpOneTurn";
		powerUpOneTurnData.param = new Dictionary<string, string>();
		powerUpOneTurnData.param["additionPower"] = extraPower.ToString();
		
		GameObject fx = gm.resourcePool.getNextObject("beam purple");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
		
		// The condition is added only after the beam has played for half a second, so the event
		// handler is held for that time.
		yield return new WaitForSeconds(.5f);
		
		_chessman.cm.addCondition(powerUpOneTurnData, _chessman);
	}
}
