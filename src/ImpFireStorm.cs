/*
 * Implements a battle action that hits every opposing unit at once with a random whole-number
 * power. init reads the SP cost and the power range from the parameter dictionary. onConfirmPoint
 * deducts SP, plays the storm effect to completion, then runs the damage flow. The chosen point is
 * not used: valid points and the action area are both the full map, and targets come from the
 * opposing camp's unit list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

public class ImpFireStorm : ComponentImplement
{
	
	
	// variables
	private int costSP = -1;
	/// <summary>
	/// Bounds of the random power roll; only their integer parts reach getPower.
	/// </summary>
	private float minPower = 1F;
	private float maxPower = 3F;
	
	
	
	
	//===========================================
	//		monobehavior
	//===========================================
	public ImpFireStorm(){}

	public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		base.init(chessman, action, param);
		if(param != null)
		{
			if(param.ContainsKey("actionSP"))
			{
				costSP = int.Parse(param["actionSP"]);
			}
			if(param.ContainsKey("minPower"))
			{
				minPower = float.Parse(param["minPower"]);
			}
			if(param.ContainsKey("maxPower"))
			{
				maxPower = float.Parse(param["maxPower"]);
			}
		}
		
		// Swaps the bounds when they are configured in reverse, so getPower's Range call always
		// receives the lower value first; for example, minPower 4 and maxPower 2 become 2 and 4.
		if(minPower > maxPower)
		{
			float temp = minPower;
			minPower = maxPower;
			maxPower = temp;
		}
	}

	//===========================================
	//			public override functions
	//===========================================
	#region implement.IActionComponent members

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_firestorm_title");
	}
	
	public override string getBattleDescription()
	{
		string desc = DCLocalization.instance.Get("battleinfo_firestorm_desc");
		return desc.Replace("{min}", Convert.ToString(minPower)).Replace("{max}", Convert.ToString(maxPower));
	}

	public override string getIconSpriteName()
	{
		return "action firestorm";
	}

	public override int getActionSP()
	{
		return costSP;
	}


	public override bool canDoAction()
	{
		return true;
	}
	
	public override System.Collections.Generic.List<Vector3> getValidPoints()
	{
		// all
		return GamePlayManager.instance.bf.unitController.getFullMapPoints();
	}

	public override System.Collections.Generic.List<Vector3> getActionArea(Vector3 fromPoint)
	{
		return getValidPoints();
	}

	public override string descriptionForCannotPlayDialog()
	{
		return DCLocalization.instance.Get("you_cannot_do_it");
	}

	public override System.Collections.IEnumerator onConfirmPoint(Vector3 placeOn)
	{
		GamePlayManager gm = GamePlayManager.instance;

		int sp = getActionSP();
		// Only a leader pays SP, and only for a positive cost; the default costSP of -1 leaves SP
		// untouched unless actionSP is configured.
		if(this._chessman.type == Chessman.ChessmanType.Leader && sp > 0)
		{
			this._chessman.sp -= sp;
		}

		yield return gm.StartCoroutine(this.waitForFireStorm(gm));
		yield return gm.StartCoroutine(this.runDamageFlow(gm));
	}



	#endregion

	IEnumerator waitForFireStorm(GamePlayManager gm)
	{
		GameObject effect = gm.resourcePool.getNextObject("firestorm");
		effect.transform.parent = gm.bf.effectFolder;
		effect.transform.localScale = Vector3.one;
		Firestorm firestorm = effect.GetComponent<Firestorm>();
		yield return firestorm.startEffect(gm.bf.effectFolder, gm.uiController.gameplayPanel.gameObject);

		// Deactivates the effect object once its effect coroutine has finished.
		NGUITools.SetActiveSelf(effect, false);
	}

	IEnumerator runDamageFlow(GamePlayManager gm)
	{
		List<Chessman> targets = null;
		// A hero caster targets dungeon units and any other camp targets heroes; the
		// ImmuneLeaderSkill filter level is passed to the lookup.
		if(this._chessman.camp == DCPlayer.Camp.Hero)
		{
			targets = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		}
		else
		{
			targets = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		}

		if(targets == null || targets.Count == 0)
		{
			yield break;
		}

		// All damage data is built before any takeDamage starts, with power rolled separately for
		// each target.
		List<Hashtable> dataList = new List<Hashtable>(targets.Count);
		for(int i = 0, max = targets.Count; i < max; i++)
		{
			Hashtable data = gm.eventCenter.getDefaultDamageData(this._chessman, this._action as IAddon, targets[i]);
			data["power"] = this.getPower();
			dataList.Add(data);
		}

		// takeDamage coroutines are started without waiting and with a null source; the flow then
		// waits only on the event center's event run.
		for(int i = 0, max = targets.Count; i < max; i++)
		{
			gm.StartCoroutine(targets[i].takeDamage(null, dataList[i]));
		}

		yield return gm.StartCoroutine(gm.eventCenter.startEvent());
	}

	float getPower()
	{
		// The int overload of Range excludes its max, so adding 1 makes maxPower reachable:
		// minPower 1.5 and maxPower 3 truncate to Range(1, 4), giving 1, 2 or 3.
		return UnityEngine.Random.Range((int)minPower, (int)maxPower + 1);
	}
}
