/*
 * Stuns units that its chessman damages through a combat action. On each DidTakeDamage event where
 * both units are alive, onReceiveEvent checks that the event's attacker is this chessman and that
 * its attackerAddon is an IUnitCombat. It then adds a Stunned condition with no params to the
 * damaged unit, with this chessman as its source.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Slam : ChessmanComponent, IDidTakeDamage
{
	public Slam()
	{
	}
	
	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
	}
	
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_slam_title");
	}
	
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_slam_desc");
	}
	
	public override string getAddonIconName()
	{
		return null;
	}

	override public IEnumerator onReceiveEvent(GPEvent e)
	{
		Chessman target = e.sender as Chessman;
		
		// The damaged unit comes from the event's sender. The attacker check below makes sure only
		// hits by this chessman cause the stun.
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
			
			if (_chessman == attacker && actionCombat != null)
			{
				// The condition carries only its name, with no param dictionary, unlike the
				// conditions built by the weapon components.
				ConditionData stunnedData = new ConditionData();
				stunnedData.name = "Stunned";
				target.cm.addCondition(stunnedData, _chessman);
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
