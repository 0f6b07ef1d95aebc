/*
 * Adds a fixed amount, additionPower, to a chessman's power. It defaults to 1 and may be set by
 * the "additionPower" parameter. Activation and deactivation both call the chessman's updatePower,
 * and the virtual updatePower lets subclasses make the bonus conditional.
 */
using UnityEngine;

public class ExtraPower : Condition, IModifyPower  {
	/// <summary>
	/// 攻擊力增加值
	/// </summary>
	protected float additionPower = 1;
	
	public override void onAdd(Chessman chessman, object data, IAddonSender sender){
		base.onAdd (chessman, data, sender);
		
		// data must be a ConditionData; float.Parse throws on a non-numeric value.
		ConditionData conditionData = data as ConditionData;
		if (conditionData.param != null && conditionData.param.ContainsKey("additionPower")) {
			additionPower = float.Parse(conditionData.param["additionPower"]);
		}
	}

	public override string getBattleTitle() {
		string format = DCLocalization.instance.Get("battleinfo_extra_power_title");
		
		return format.Replace("{num}", additionPower.ToString());
	}
	
	public override string getBattleDescription() {
		string format = DCLocalization.instance.Get("battleinfo_extra_power_desc");
		
		return format.Replace("{num}", additionPower.ToString());
	}
	public override Category getCategory() {
		return Category.ModifyPower;
	}
	
	public override int getWeight() {
		return 100;
	}
	
	protected override void _activate() {
		_chessman.updatePower();
	}
	
	protected override void _deactivate() {
		_chessman.updatePower();
	}

	public virtual float updatePower(float oldPower) {
		// Example: oldPower 3 with additionPower 2 gives 5.
		return oldPower + additionPower;
	}
}
