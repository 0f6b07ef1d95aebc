/*
 * Aura that adds additionPower, default 2, to a chessman's power. The amount may come from the
 * "additionPower" parameter. Activation and deactivation both call the chessman's updatePower, and
 * FearAuraEffect extends this class, overriding updatePower to subtract instead.
 */
using UnityEngine;

public class PowerAuraEffect : AuraCondition, IModifyPower {
	private float additionPower = 2;
	
	public override int getWeight() {
		// The weight is the inherited constant WPowerAuraEffect.
		return WPowerAuraEffect;
	}
	
	public override Category getCategory() {
		return Category.ModifyPower;
	}
	
	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
		
		ConditionData conditionData = data as ConditionData;
		if (conditionData.param != null && conditionData.param.ContainsKey("additionPower")) {
			additionPower = float.Parse(conditionData.param["additionPower"]);
		}
	}
		
	public override string getBattleTitle() {
		string format = DCLocalization.instance.Get("battleinfo_power_aura_effect_title");
		return format.Replace("{num}", additionPower.ToString());
	}
	
	public override string getBattleDescription() {
		string format = DCLocalization.instance.Get("battleinfo_power_aura_effect_desc");
		return format.Replace("{num}", additionPower.ToString());
	}
	
	public override string getAddonIconName() {
		return null;
	}
	
	protected override void _activate() {
		_chessman.updatePower();		
	}
	
	protected override void _deactivate() {
		_chessman.updatePower();	
	}
	
	public virtual float updatePower(float oldPower) {
		// Example: oldPower 4 gives 6 with the default amount.
		return oldPower + additionPower;
	}
}
