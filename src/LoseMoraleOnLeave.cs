/*
 * When a chessman leaves the battlefield, this component takes morale, tracked as camp hp, from
 * that chessman's own camp. onAdd reads the amount and whether the effect is shown in the battle
 * UI. onReceiveEvent keeps only LeaveBattlefield events for its own chessman and runs
 * showMoraleEffect. showMoraleEffect plays the morale animation, waits for its callback, subtracts
 * the amount from the camp, and then calls checkCampHp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LoseMoraleOnLeave : ChessmanComponent, ILeaveBattlefield
{
	private float loseScore = 1;
	/// <summary>
	/// When false, the title, description and icon all return null, which hides the component from
	/// the battle info while the effect still fires.
	/// </summary>
	private bool showDescription = true;
	
	public LoseMoraleOnLeave()
	{
	}
	
	override public bool canBeDispelled()
	{
		return false;
	}
	
	override public string getBattleTitle()
	{
		if (showDescription)
		{
			return DCLocalization.instance.Get("battleinfo_lose_hp_when_leave_title").Replace("{num}", loseScore.ToString());
		}
		return null;
	}
	
	override public string getBattleDescription()
	{
		if (showDescription)
		{
			DCLocalization localization = DCLocalization.instance;
			// The no-dispel notice is appended because canBeDispelled always returns false.
			return localization.Get("battleinfo_lose_hp_when_leave_desc").Replace(
							"{num}", loseScore.ToString()) + localization.Get("battleinfo_no_dispel");
		}
		return null;
	}
	
	public override string getAddonIconName()
	{
		if (showDescription)
		{
			return "state lose morale";
		}
		return null;
	}

	override public void onAdd(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
		
		ChessmanComponentData componentData = data as ChessmanComponentData;
		if (componentData.param != null)
		{
			if (componentData.param.ContainsKey("loseScore"))
			{
				float value = float.Parse(componentData.param["loseScore"]);
				// A zero or negative value would take no morale or would add morale, so it is
				// logged and replaced by 1; for example, "-2" becomes 1.
				if (value <= 0f)
				{
					Debug.LogWarning("[LoseMoraleOnLeave][onAdd] Lose score must larger than 0");
					value = 1;
				}
				loseScore = value;
			}
			
			if (componentData.param.ContainsKey("showDescription"))
			{
                showDescription = bool.Parse(componentData.param["showDescription"]);
			}
		}
	}
	
	override public IEnumerator onReceiveEvent(GPEvent e)
	{
		GamePlayManager gm = GamePlayManager.instance;
		
		if ((e.sender as Chessman) != _chessman)
		{
			yield break;
		}
		
		yield return gm.StartCoroutine(showMoraleEffect(gm));
	}
	
	override protected void _activate()
	{
		GamePlayManager.instance.eventCenter.register(Type.LeaveBattlefield, this);
	}
	
	override protected void _deactivate()
	{
		GamePlayManager.instance.eventCenter.unregister(Type.LeaveBattlefield, this);
	}
	
	IEnumerator showMoraleEffect(GamePlayManager gm)
	{
		MoraleData moraleData = new MoraleData();
		moraleData.fromPoint = _chessman.point;
		moraleData.hitHp = loseScore;
		// The target camp is the chessman's own camp: a Dungeon unit costs the Dungeon camp, and a
		// unit of any other camp costs the Hero camp.
		if (_chessman.camp == DCPlayer.Camp.Dungeon)
		{
			moraleData.spriteStyle = "e3";
			moraleData.targetCamp = DCPlayer.Camp.Dungeon;
		}
		else
		{
			moraleData.spriteStyle = "p3";
			moraleData.targetCamp = DCPlayer.Camp.Hero;
		}
		
		bool done = false;
		GameObject effect = gm.prefabCenter.getMoraleEffect(moraleData);
		gm.uiController.animateMoraleEffect(gm, moraleData, effect, 0, 0f, (obj) => {
				done = true;
		});
		
		// Polls once per frame until the animation callback sets done, so campHp changes only
		// after the effect has landed.
		do
		{
			yield return null;
		} while (!done);
		
		gm.getPlayer(moraleData.targetCamp).campHp -= moraleData.hitHp;
		
		yield return new WaitForSeconds(.2f);
		
		// checkCampHp runs 0.2 seconds after the subtraction, so it sees the reduced camp hp.
		gm.checkCampHp();
	}
}
