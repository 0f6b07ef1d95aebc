/*
 * Lowers a chessman's power by reductionPower, default 1 or the "reductionPower" parameter.
 * Activation and deactivation both call the chessman's updatePower so the change is applied and
 * removed.
 */
using UnityEngine;

public class PowerReduction : Condition, IModifyPower {
	protected float reductionPower = 1;
	
	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
		
		ConditionData conditionData = data as ConditionData;
		// data must be a ConditionData; float.Parse throws on a non-numeric value.
		if (conditionData.param != null && conditionData.param.ContainsKey("reductionPower")) {
			reductionPower = float.Parse(conditionData.param["reductionPower"]);
		}
	}

	public override string getBattleTitle() {
		string format = DCLocalization.instance.Get("battleinfo_power_reduction_title");
		
		return format.Replace("{num}", reductionPower.ToString());
	}
	
	public override string getBattleDescription() {
		string format = DCLocalization.instance.Get("battleinfo_power_reduction_desc");
		
		return format.Replace("{num}", reductionPower.ToString());
	}
	public override Category getCategory() {
		return Category.ModifyPower;
	}
	
	public override int getWeight() {
		return 103;
	}
	
	protected override void _activate() {
		_chessman.updatePower();
	}
	
	protected override void _deactivate() {
		_chessman.updatePower();
	}
	
	public float updatePower(float oldPower) {
		// No floor is applied: oldPower 0.5 with the default gives -0.5.
		return oldPower - reductionPower;
	}
}
