/*
 * Grants this chessman extra power and extra max HP when another chessman that carries a
 * Detonation or Miasma addon dies. While active it listens for DidDie events and checks the dying
 * sender's addons by type name. If this chessman is still alive, it plays three effects and then
 * adds ExtraPower and ExtraHp conditions sized by amount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChemistryResearch : ChessmanComponent, IDidDie
{
	/// <summary>
	/// The bonus added to both power and max HP. It is 1 unless the component's param has an
	/// "amount" that parses as a float.
	/// </summary>
	private float amount = 1f;

	/// <summary>
	/// These are matched against each addon's full runtime type name, so only classes with exactly
	/// these names and no namespace count.
	/// </summary>
	private string[] targetAddons = new string[2] { "Detonation", "Miasma" };

	public override string getBattleTitle()
	{
		return DCLocalization.instance.Get("battleinfo_chemistry_research_title").Replace("{num}", amount.ToString());
	}

	public override string getBattleDescription()
	{
		return DCLocalization.instance.Get("battleinfo_chemistry_research_desc").Replace("{num}", amount.ToString());
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
		if (_componentData.param != null && _componentData.param.ContainsKey("amount"))
		{
			amount = float.Parse(_componentData.param["amount"]);
		}
	}

	protected override void _activate()
	{
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.register(ChessmanComponent.Type.DidDie, this);
	}

	protected override void _deactivate()
	{
		GamePlayManager instance = GamePlayManager.instance;
		instance.eventCenter.unregister(ChessmanComponent.Type.DidDie, this);
	}

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		Chessman c = e.sender as Chessman;
		// Its own death is skipped, and nothing happens once this chessman has no HP left. The
		// effect coroutine is awaited, so the event finishes only after the bonus is applied.
		if (c != _chessman && _chessman.hp > 0f && checkTarget(c))
		{
			yield return StartCoroutine(perform(GamePlayManager.instance));
		}
		yield return null;
	}

	private bool checkTarget(Chessman c)
	{
		List<IAddon> allAddons = c.getAllAddons();
		if (allAddons == null)
		{
			return false;
		}
		for (int i = 0; i < allAddons.Count; i++)
		{
			string text = allAddons[i].GetType().ToString();
			if (Array.IndexOf(targetAddons, text) >= 0)
			{
				return true;
			}
		}
		return false;
	}

	private IEnumerator perform(GamePlayManager gm)
	{
		ConditionData extraPowerData = new ConditionData();
		extraPowerData.name = "ExtraPower";
		extraPowerData.param = new Dictionary<string, string>();
		extraPowerData.param["additionPower"] = amount.ToString();
		ConditionData extraHpData = new ConditionData();
		extraHpData.name = "ExtraHp";
		extraHpData.param = new Dictionary<string, string>();
		extraHpData.param["additionMaxHp"] = amount.ToString();
		WaitForSeconds wait = new WaitForSeconds(0.5f);
		Vector3 effectOffset = new Vector3(32f, 32f);
		// The two hit lights sit diagonally on either side of the cell. A cell at local (100, 200)
		// gives p1 (132, 232) and p2 (68, 168).
		Vector3 p1 = gm.bf.pointToLocalPosition(_chessman.point, 0f);
		Vector3 p2 = p1 - effectOffset;
		p1 += effectOffset;
		GameObject fx1 = gm.resourcePool.getNextObject("hit light");
		fx1.placeIn(gm.bf.effectFolder, p1);
		yield return wait;
		GameObject fx2 = gm.resourcePool.getNextObject("hit light");
		fx2.placeIn(gm.bf.effectFolder, p2);
		yield return wait;
		GameObject firework = gm.resourcePool.getNextObject("firework blue");
		firework.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
		yield return wait;
		// The conditions are added only after three 0.5-second waits, so the bonus lands about 1.5
		// seconds in.
		_chessman.cm.addCondition(extraPowerData, _chessman);
		_chessman.cm.addCondition(extraHpData, _chessman);
		yield return wait;
	}
}
