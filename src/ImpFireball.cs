/*
 * Implements a single-target attack that flies a fireball from the caster to a chosen occupied
 * point and deals a fixed power of damage there. init reads the SP cost and the power. canDoAction
 * and getValidPoints use Regular-filtered units, and the area is just the chosen point.
 * onConfirmPoint deducts SP and then waits for fireballMovingAnimation, which runs the flight,
 * checks for a unit at the point, plays the explosion and resolves damage through the event
 * center.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ImpFireball : ComponentImplement
{
	
	
	private int costSP = -1;
	/// <summary>
	/// Damage power written into the damage data; the description also shows it as {num}.
	/// </summary>
	private float power = 3F;




	//===========================================
	//		monobehavior
	//===========================================
	public ImpFireball(){}

	public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		base.init(chessman, action, param);
		if(param != null)
		{
			if(param.ContainsKey("actionSP"))
			{
				costSP = int.Parse(param["actionSP"]);
			}
			if(param.ContainsKey("power"))
			{
				power = float.Parse(param["power"]);
			}
		}
	}

	//===========================================
	//			public override functions
	//===========================================
	#region implement.IActionComponent members
	
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_fireball_title");
	}
	
	public override string getBattleDescription()
	{
		string desc = DCLocalization.instance.Get("battleinfo_fireball_desc");
		return desc.Replace("{num}", Convert.ToString(power));
	}
	
	public override string getIconSpriteName()
	{
		return "action fireball";
	}
	
	public override int getActionSP()
	{
		return this.costSP;
	}
	
	
	public override bool canDoAction()
	{
		GamePlayManager gamePlayManager = GamePlayManager.instance;
		return gamePlayManager.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.Regular).Count > 0;
	}
	
	public override System.Collections.Generic.List<Vector3> getValidPoints()
	{
		return GamePlayManager.instance.bf.unitController.getNonEmptyPoints(UnitController.CapabilityFilterLevel.Regular);
	}
	
	public override System.Collections.Generic.List<Vector3> getActionArea(Vector3 fromPoint)
	{
		List<Vector3> actionArea = new List<Vector3>();
		actionArea.Add(fromPoint);
		return actionArea;
	}
	
	public override string descriptionForCannotPlayDialog()
	{
		return DCLocalization.instance.Get("you_cannot_do_it");
	}
	
	public override System.Collections.IEnumerator onConfirmPoint(Vector3 placeOn)
	{
		GamePlayManager gm = GamePlayManager.instance;

		int sp = getActionSP();
		// Only a leader pays SP, and only for a positive cost; the default of -1 costs nothing
		// unless actionSP is set.
		if(this._chessman.type == Chessman.ChessmanType.Leader && sp > 0)
		{
			this._chessman.sp -= sp;
		}

		yield return gm.StartCoroutine(this.fireballMovingAnimation(gm, placeOn));
	}



	#endregion
	
	IEnumerator fireballMovingAnimation(GamePlayManager gm, Vector3 placeOn)
	{
		Vector3 targetPosition = gm.bf.pointToLocalPosition(placeOn);
		Vector3 senderPosition = gm.bf.getLocalPositionByChessman(this._chessman);
		
		yield return gm.StartCoroutine(this.movingAnimation(gm, senderPosition, targetPosition));

		Chessman targetChessman = null;
		// The unit is looked up only after the flight ends; if no unit is found at the point, only
		// the explosion plays and no damage is dealt.
		if(gm.bf.unitController.tryGetChessman(placeOn, out targetChessman, UnitController.CapabilityFilterLevel.Regular))
		{
			System.Collections.Hashtable damageData = gm.eventCenter.getDefaultDamageData(this._chessman, this._action as IAddon, targetChessman);
			damageData["power"] = this.power;
			this.explosionAnimation(gm, targetPosition);
			// Damage names the caster as source, and it is awaited before the event center's
			// events are run.
			yield return gm.StartCoroutine(targetChessman.takeDamage(this._chessman, damageData));
			yield return gm.StartCoroutine(gm.eventCenter.startEvent());
		}
		else
		{
			this.explosionAnimation(gm, targetPosition);
		}

		yield return null;
	}
	
	IEnumerator movingAnimation(GamePlayManager gm, Vector3 senderPosition, Vector3 targetPosition)
	{
		float speed = 960F;
		// Travel time scales with distance at 960 local units per second, so a 480-unit flight
		// lasts 0.5 seconds.
		float duration = Vector3.Distance(senderPosition, targetPosition) / speed;
		bool movingDone = false;
		
		// effect
		GameObject ball = gm.resourcePool.getNextObject("fireball");
		DCExtension.placeIn(ball, gm.bf.effectFolder, senderPosition);
		// Orients the ball along the target-to-sender direction, with Vector3.back as its up axis.
		ball.transform.localRotation = Quaternion.LookRotation(senderPosition - targetPosition, Vector3.back);
		TweenPosition tweenPos = TweenPosition.Begin(ball, duration, targetPosition);
		TweenSet tweenSet = TweenSet.create();
		tweenSet.addTween(tweenPos);
		// The finish callback is the only place where movingDone becomes true; it also clears the
		// particles and deactivates the ball.
		tweenSet.onFinished += delegate
		{
			movingDone = true;
			ball.GetComponent<ParticleSystem>().Clear();
			NGUITools.SetActiveSelf(ball, false);
		};
		
		// Polls once per frame until the tween's finish callback fires.
		do
		{
			yield return null;
		}while(!movingDone);
		
		yield return null;
	}

	void explosionAnimation(GamePlayManager gm, Vector3 targetPosition)
	{
		GameObject explosionEffect = gm.resourcePool.getNextObject("small explosion");
		DCExtension.placeIn(explosionEffect, gm.bf.effectFolder, targetPosition);
	}
}
