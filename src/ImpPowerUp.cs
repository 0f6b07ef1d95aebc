/*
 * Implements a buff action that plays a ground-impact effect on a chosen occupied unit and then
 * gives it the ExtraPower condition, carrying the configured additional power. init reads the SP
 * cost and the power. Targeting uses Regular-filtered units, with the chosen point as the whole
 * area. onConfirmPoint deducts SP, looks up the unit, waits for powerUpAnimation and then adds the
 * condition.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ImpPowerUp : ComponentImplement
{
	
	/// <summary>
	/// These fields are protected, so derived classes can read and change them. The default cost is
	/// 3 SP, which a leader is charged even without actionSP.
	/// </summary>
	protected int costSP = 3;
	protected float additionPower = 2F;
	
	
	
	
	//===========================================
	//		monobehavior
	//===========================================
	public ImpPowerUp(){}
	
	public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		base.init(chessman, action, param);
		if(param != null)
		{
			if(param.ContainsKey("actionSP"))
			{
				costSP = int.Parse(param["actionSP"]);
			}
			if(param.ContainsKey("additionPower"))
			{
				additionPower = float.Parse(param["additionPower"]);
			}
		}
	}
	
	//===========================================
	//			public override functions
	//===========================================
	#region implement.IActionComponent members
	
	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_power_up_title");
	}
	
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_power_up_desc").Replace("{num}", additionPower.ToString());
	}
	
	public override string getIconSpriteName()
	{
		return "action power up";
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

		int cost = this.getActionSP();
		if(this._chessman.type == Chessman.ChessmanType.Leader && cost > 0)
		{
			this._chessman.sp -= cost;
		}

		Chessman target = null;
		if(gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.Regular))
		{
			// The condition is added only after the animation ends, so the buff lands once the
			// effect has played.
			yield return gm.StartCoroutine(this.powerUpAnimation(gm, target));
			
			ConditionData extraPowerData = new ConditionData();
			extraPowerData.name = "ExtraPower";
			extraPowerData.param = new Dictionary<string, string>();
			// Add is used, so the fresh dictionary must not already hold this key; the value is
			// the float's string form.
			extraPowerData.param.Add("additionPower", this.additionPower.ToString());
			target.cm.addCondition(extraPowerData, this._chessman);
		}
		else
		{
			// A missing unit at the point is logged as an error, and by then the SP has already
			// been spent.
			Debug.LogError("[ImpExtraPower] Cannot find any chessman on " + placeOn.ToString());
			yield return null;
		}
	}
	
	#endregion
	
	protected IEnumerator powerUpAnimation(GamePlayManager gm, Chessman target)
	{
		// The total delay is 0.8 seconds: 0.3 before the effect and 0.5 after it.
		yield return new WaitForSeconds(0.3F);
		
		GameObject fx = gm.resourcePool.getNextObject("ground impact");
		DCExtension.placeIn(fx, gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point));

		yield return new WaitForSeconds(0.5F);
	}
}
