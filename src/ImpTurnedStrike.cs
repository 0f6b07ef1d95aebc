/*
 * Action implementation that hits a chosen chessman with damage equal to that chessman's own
 * power. Any occupied cell at the Regular filter level is a valid target. On confirm, a leader
 * pays the SP cost and a sonic effect flies from the caster to the target. A flash, the damage and
 * the event center's startEvent follow.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImpTurnedStrike : ComponentImplement
{
	/// <summary>
	/// It is 3 unless the param sets actionSP, and a leader is charged only when the cost is
	/// positive.
	/// </summary>
	private int costSP = 3;

	public override void init(Chessman chessman, IChessmanAction action, Dictionary<string, string> param)
	{
		base.init(chessman, action, param);
		if (param != null && param.ContainsKey("actionSP"))
		{
			costSP = int.Parse(param["actionSP"]);
		}
	}

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_turned_strike_title");
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_turned_strike_desc");
	}

	public override string getIconSpriteName()
	{
		return "action turned strike";
	}

	public override int getActionSP()
	{
		return costSP;
	}

	public override bool canDoAction()
	{
		UnitController unitController = GamePlayManager.instance.bf.unitController;
		return unitController.getChessmanList(UnitController.CapabilityFilterLevel.Regular).Count > 0;
	}

	public override List<Vector3> getValidPoints()
	{
		UnitController unitController = GamePlayManager.instance.bf.unitController;
		return unitController.getNonEmptyPoints(UnitController.CapabilityFilterLevel.Regular);
	}

	public override List<Vector3> getActionArea(Vector3 fromPoint)
	{
		List<Vector3> list = new List<Vector3>();
		list.Add(fromPoint);
		return list;
	}

	public override string descriptionForCannotPlayDialog()
	{
		return DCLocalization.instance.Get("you_cannot_do_it");
	}

	public override IEnumerator onConfirmPoint(Vector3 placeOn)
	{
		GamePlayManager gm = GamePlayManager.instance;
		int cost = getActionSP();
		if (_chessman.type == Chessman.ChessmanType.Leader && cost > 0)
		{
			_chessman.sp -= cost;
		}
		Chessman target = null;
		if (gm.bf.unitController.tryGetChessman(placeOn, out target, UnitController.CapabilityFilterLevel.Regular))
		{
			// The sonic effect moves at 960 units per second, so its flight time scales with
			// distance: 480 units takes 0.5 seconds.
			float speed = 960f;
			Vector3 startPosition = gm.bf.getLocalPositionByChessman(_chessman);
			Vector3 endPosition = gm.bf.pointToLocalPosition(target.point, 0f);
			GameObject fx = gm.resourcePool.getNextObject("sonic");
			fx.placeIn(gm.bf.effectFolder, startPosition);
			fx.transform.localRotation = Quaternion.LookRotation(startPosition - endPosition, Vector3.back);
			float duration = Vector3.Distance(startPosition, endPosition) / speed;
			DCTweenPosition.Begin(fx, duration, endPosition);
			yield return new WaitForSeconds(duration);
			fx.GetComponent<ParticleSystem>().Stop();
			GameObject hitFx = gm.resourcePool.getNextObject("flash fx");
			hitFx.placeIn(gm.bf.effectFolder, endPosition);
			yield return new WaitForSeconds(0.5f);
			Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, _action as IAddon, target);
			// The power comes from the target itself, so stronger targets take more damage.
			damageData["power"] = target.power;
			yield return gm.StartCoroutine(target.takeDamage(_chessman, damageData));
			yield return gm.StartCoroutine(gm.eventCenter.startEvent());
		}
		else
		{
			// With no chessman on the point, only an error is logged. SP has already been charged,
			// and no damage or startEvent follows.
			Debug.LogError("[ImpTurnedStrike] Cannot find any chessman on " + placeOn);
			yield return null;
		}
	}
}
