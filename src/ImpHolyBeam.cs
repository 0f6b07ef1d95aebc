/*
 * Implements a single-target heal. A beam effect appears on the chosen occupied point, then the
 * unit there gains a fixed amount of hp and a heal number pops up over it. init reads the SP cost
 * and the heal amount. Targeting uses Regular-filtered units, with an area of just the chosen
 * point.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ImpHolyBeam : ComponentImplement
{
	
	
	/// <summary>
	/// The default cost is 3 SP, so a leader pays even without an actionSP parameter.
	/// </summary>
	private int costSP = 3;
	private float power = 2F;
	
	
	
	
	//===========================================
	//		monobehavior
	//===========================================
	public ImpHolyBeam(){}
	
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
		return DCLocalization.instance.Get("battleinfo_holybeam_title");
	}
	
	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_holybeam_desc").Replace("{num}", power.ToString());
	}
	
	public override string getIconSpriteName()
	{
		return "action holy beam";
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
		// Cost is taken only from a leader and only when it is positive.
		if(this._chessman.type == Chessman.ChessmanType.Leader && cost > 0)
		{
			this._chessman.sp -= cost;
		}

		Vector3 targetPosition = gm.bf.pointToLocalPosition(placeOn);
		GameObject fx = gm.resourcePool.getNextObject("beam");
		DCExtension.placeIn(fx, gm.bf.effectFolder, targetPosition);

		// The unit is checked only after this half-second delay, while the beam effect is already
		// showing.
		yield return new WaitForSeconds(0.5F);
		Chessman target = null;
		if(gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.Regular))
		{
			// A unit with hp at or below zero is not healed, and the coroutine ends without the
			// trailing wait.
			if(target.hp <= 0F)
			{
				yield break;
			}

			// The heal amount is added directly to hp; for example, hp 3 and power 2 give 5. The
			// popup then shows the same amount at the unit's point.
			target.hp += this.power;
			GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
			number.transform.localPosition = gm.bf.pointToLocalPosition(target.point);
			number.label.text = string.Format("{0}", this.power);
			number.jump();
		}
		yield return new WaitForSeconds(0.5F);
	}

	#endregion
}
