/*
 * When its own chessman dies, poisons and weakens every living chessman near its point.
 * SelfDieListener places a dark ball effect during the death animation. perform first stops that
 * effect, then plays a poison ball, waits 0.3 seconds, and gives each target a PowerReduction
 * condition and a ChronicPoison condition built from powerReduction and poisonDamage. Because
 * stopDeadFx clears deadFx, the base class then skips its own stop step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Miasma : SelfDieListener {
	float powerReduction = 1;
	float poisonDamage = 1;

	public override bool canBeDispelled()
	{
		return true;
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_miasma_title").Replace("{num}", powerReduction.ToString());
	}
	
	public override string getBattleDescription() {
		DCLocalization local = DCLocalization.instance;
		string ret = local.Get("battleinfo_miasma_desc");
		ret = ret.Replace("{num}", powerReduction.ToString());
		// The chronic poison title, with its own {num} filled in, is nested into the description
		// at {chronic_poison}.
		string poison = local.Get("battleinfo_chronic_poison_title").Replace("{num}", poisonDamage.ToString());
		ret = ret.Replace("{chronic_poison}", poison);
		return ret;
	}
	
	public override string getAddonIconName() {
		return null;
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
		if (_componentData != null && _componentData.param != null) {
			Dictionary<string, string> param = _componentData.param;
			if (param.ContainsKey("powerReduction"))
				powerReduction = float.Parse(param["powerReduction"]);
			if (param.ContainsKey("poisonDamage"))
				poisonDamage = float.Parse(param["poisonDamage"]);
		}
	}

	protected override GameObject getDeadFx (GamePlayManager gm)
	{
		return gm.resourcePool.getNextObject("dark ball");
	}

	protected override IEnumerator perform(GamePlayManager gm, GPEvent e) {
		// Stopping first waits 0.5 seconds while the dark ball is present, so the poison effect
		// follows the death effect.
		yield return gm.StartCoroutine(stopDeadFx(gm));
		GameObject fx = gm.resourcePool.getNextObject("poison ball");
		fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));
		yield return new WaitForSeconds(.3f);
		List<Chessman> targets = getTargets(gm);
		if (targets.Count > 0) {
			ConditionData powerReductionData;
			powerReductionData = new ConditionData();
			powerReductionData.name = "PowerReduction";
			powerReductionData.param = new Dictionary<string, string>();
			// Condition params are strings, so the floats are converted back with ToString. The
			// same two ConditionData objects are passed for every target.
			powerReductionData.param["reductionPower"] = powerReduction.ToString();
			ConditionData poisonData = new ConditionData();
			poisonData.name = "ChronicPoison";
			poisonData.param = new Dictionary<string, string>();
			poisonData.param["damage"] = poisonDamage.ToString();
			for (int i = 0; i < targets.Count; ++i) {
				targets[i].cm.addCondition(powerReductionData, _chessman);
				targets[i].cm.addCondition(poisonData, _chessman);
			}
			yield return new WaitForSeconds(.5f);
		}
		yield return null;
	}

	List<Chessman> getTargets(GamePlayManager gm) {
		// The search takes only a point and no camp. Units at zero hp or below are removed from
		// the returned list.
		List<Chessman> list = gm.bf.unitController.getNearChessman(_chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		for (int i = list.Count - 1; i >= 0; --i) {
			if (list[i].hp <= 0) list.RemoveAt(i);
		}
		return list;
	}
}
