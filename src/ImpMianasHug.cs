/*
 * Implements a targeted action that sends a dark ball to an occupied point. It then gives the unit
 * there the MianasBless condition and, if that unit is an enemy, also damages it. init reads the
 * SP cost, the damage and the additional power, and both the title and the description text show
 * the last two. Targeting uses Regular-filtered units, and the area is just the chosen point.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ImpMianasHug : ComponentImplement
{
	private int costSP = 3;
	private float damage = 1F;
	/// <summary>
	/// Passed as text to the MianasBless condition's additionPower parameter.
	/// </summary>
	private float additionPower = 2F;

	public ImpMianasHug(){}

	public override string getIconSpriteName()
	{
		return "action mianas hug";
	}

	public override SkillIcon.SkillType getActionType()
	{
		return SkillIcon.SkillType.Proactive;
	}

	public override string getBattleTitle()
	{
		DCLocalization localization = DCLocalization.instance;
		return localization.Get("battleinfo_mianas_hug_title").Replace("{damage}", damage.ToString()).Replace("{power}", additionPower.ToString());
	}
	
	public override string getBattleDescription()
	{
		DCLocalization localization = DCLocalization.instance;
		return localization.Get("battleinfo_mianas_hug_desc").Replace("{damage}", damage.ToString()).Replace("{power}", additionPower.ToString());
	}

	public override string descriptionForCannotPlayDialog()
	{
		return DCLocalization.instance.Get("you_cannot_do_it");
	}
	
	public override int getActionSP ()
	{
		return this.costSP;
	}
	
	public override void init (Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		base.init (chessman, action, param);
		if (param != null)
		{
			if(param.ContainsKey("actionSP"))
			{
				this.costSP = int.Parse(param["actionSP"]);
			}
			if(param.ContainsKey("damage"))
			{
				this.damage = float.Parse(param["damage"]);
			}
			if(param.ContainsKey("additionPower"))
			{
				this.additionPower = float.Parse(param["additionPower"]);
			}
		}
	}
	
	public override List<Vector3> getValidPoints ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		return gm.bf.unitController.getNonEmptyPoints(UnitController.CapabilityFilterLevel.Regular);
	}
	
	public override List<Vector3> getActionArea (Vector3 fromPoint)
	{
		List<Vector3> targets = new List<Vector3>();
		targets.Add(fromPoint);
		return targets;
	}
	
	public override bool canDoAction()
	{
		GamePlayManager gm = GamePlayManager.instance;
		return gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.Regular).Count > 0;
	}
	
	public override IEnumerator onConfirmPoint (Vector3 placeOn)
	{
		
		
		GamePlayManager gm 			= GamePlayManager.instance;
		int cost 					= getActionSP();
		if(_chessman.type == Chessman.ChessmanType.Leader && cost > 0)
		{
			_chessman.sp -= cost;
		}
		
		Vector3 fromPos 			= gm.bf.getLocalPositionByChessman(this._chessman);
		Vector3 toPos 				= gm.bf.pointToLocalPosition(placeOn);
		float speed					= 8F;
		// Converts distance to seconds by dividing by 128 and then by speed: a distance of 256
		// takes 256 / 128 / 8 = 0.25 seconds.
		float duration 				= Vector3.Distance(fromPos, toPos) / 128F / speed;
		
		yield return new WaitForSeconds(0.25F);
		
		GameObject moveEffect = gm.resourcePool.getNextObject("dark ball");
		DCExtension.placeIn(moveEffect, gm.bf.effectFolder, fromPos);
		DCTweenPosition.Begin(moveEffect, duration, toPos);
		
		ParticleSystem particle 	= moveEffect.GetComponent<ParticleSystem>();
		particle.Play(true);
		
		// The tween itself is not awaited; waiting for its duration keeps the particle stop and
		// hide in step with the ball's arrival.
		yield return new WaitForSeconds(duration);
		particle.Stop(true);
		particle.Clear(true);
		NGUITools.SetActiveSelf(moveEffect, false);
		
		
		
		
		// The impact effect appears even when no unit is found at the point.
		GameObject exEffect = gm.resourcePool.getNextObject("poison ball");
		DCExtension.placeIn(exEffect, gm.bf.effectFolder, toPos);
		
		Chessman target = null;
		if(gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.Regular))
		{
			// Any unit found gets the condition, whether allied or enemy; only the damage depends
			// on isEnemy.
			ConditionData conditionData = new ConditionData();
			conditionData.name = "MianasBless";
			conditionData.param = new Dictionary<string, string>();
			conditionData.param["additionPower"] = additionPower.ToString();
			target.cm.addCondition(conditionData, _chessman);
			
			if(_chessman.isEnemy(target))
			{
				Hashtable damageData 	= gm.eventCenter.getDefaultDamageData(this._chessman, _action as IAddon, target);
				damageData["power"] 	= damage;
				// Damage names the caster as source, and event processing starts only after
				// takeDamage completes.
				yield return gm.StartCoroutine(target.takeDamage(this._chessman, damageData));
				yield return gm.StartCoroutine(gm.eventCenter.startEvent());
			}
		}
	}

}
