/*
 * On each OnLeaderSkill event, a living chessman heals one randomly chosen wounded ally near it by
 * a fixed amount. onReceiveEvent asks the unit controller for nearby allies and drops those that
 * are dead or at full hp. It then picks one at random and runs healTarget. healTarget plays a heal
 * effect at the caster, waits, raises the target's hp and shows a floating number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MagicHeal : ChessmanComponent, IOnLeaderSkill
{
	private float amount = 1f;

	public MagicHeal()
	{
	}
	
	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
		
		if (_componentData.param != null && _componentData.param.ContainsKey("amount"))
		{
			amount = float.Parse(_componentData.param["amount"]);
		}
	}
	
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_magic_heal_title").Replace("{num}", amount.ToString());
	}
	
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_magic_heal_desc").Replace(
							"{num}", amount.ToString());
	}
	
	public override string getAddonIconName()
	{
		return null;
	}
	
	override public IEnumerator onReceiveEvent(GPEvent e)
	{
		if (e.type == Type.OnLeaderSkill && _chessman.hp > 0)
		{
			GamePlayManager gm = GamePlayManager.instance;
			List<Chessman> friendList = gm.bf.unitController.getNearAllies(_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
			if (friendList != null && friendList.Count > 0)
			{
				// Walking backwards keeps the indices valid while RemoveAt shrinks the list. The
				// list returned by getNearAllies is changed in place.
				for (int i = friendList.Count - 1; i >= 0; --i)
				{
					if (friendList[i].hp <= 0 || friendList[i].hp >= friendList[i].maxHp)
					{
						friendList.RemoveAt(i);
					}
				}
			}
			
			if (friendList != null && friendList.Count > 0)
			{
				// Random.Range with int arguments excludes its upper bound, so the index stays
				// between 0 and Count - 1. With three candidates it gives 0, 1 or 2.
				Chessman target = friendList[UnityEngine.Random.Range(0, friendList.Count)];
				yield return StartCoroutine(healTarget(gm, target));
			}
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
	
	private IEnumerator healTarget(GamePlayManager gm, Chessman target)
	{
		GameObject fx = gm.resourcePool.getNextObject("heal01");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
		
		yield return new WaitForSeconds(1.5f);
		
		// The heal lands 1.5 seconds after the effect starts. The number shown is the configured
		// amount.
		target.hp += amount;
		
		GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
		number.transform.localPosition = gm.bf.pointToLocalPosition(target.point);
		number.label.text = string.Format("{0}", amount);
		number.jump();
		
		// The particle effect is stopped after the number appears, and the extra half second holds
		// the handler while the number plays.
		fx.GetComponent<ParticleSystem>().Stop(true);
		yield return new WaitForSeconds(.5f);
	}
}
