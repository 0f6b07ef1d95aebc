/*
 * Aura that lowers power by reductionPower, default 2, reusing PowerAuraEffect's activation and
 * category but replacing its addition with a subtraction.
 */
using UnityEngine;

public class FearAuraEffect : PowerAuraEffect {
	private float reductionPower = 2;
	
	public override int getWeight() {
		return WFearAuraEffect;
	}
		
	public override string getBattleTitle() {
		string format = DCLocalization.instance.Get("battleinfo_fear_aura_effect_title");
		return format.Replace("{num}", reductionPower.ToString());
	}
	
	public override string getBattleDescription() {
		string format = DCLocalization.instance.Get("battleinfo_fear_aura_effect_desc");
		return format.Replace("{num}", reductionPower.ToString());
	}
	
	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		// The base onAdd still parses "additionPower", though this class's updatePower does not
		// use it.
		base.onAdd(chessman, data, sender);
		
		ConditionData conditionData = data as ConditionData;
		if (conditionData.param != null && conditionData.param.ContainsKey("reductionPower")) {
			reductionPower = float.Parse(conditionData.param["reductionPower"]);
		}
	}
	
	public override float updatePower(float oldPower) {
		// No lower bound is applied: oldPower 1 with the default reduction gives -1.
		return oldPower - reductionPower;
	}
}
