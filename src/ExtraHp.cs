/*
 * Adds a fixed amount, additionMaxHp, to a chessman's maximum HP. The amount defaults to 1 and may
 * be set by the "additionMaxHp" parameter. Activation and deactivation both call the chessman's
 * updateMaxHp, and updateMaxHp is virtual so subclasses can make the bonus conditional.
 */
using UnityEngine;

public class ExtraHp : Condition, IModifyMaxHp   {
	/// <summary>
	///  HP上限增加值
	/// </summary>
	protected float additionMaxHp = 1;
	
	public override void onAdd(Chessman chessman, object data, IAddonSender sender){
		base.onAdd (chessman, data, sender);
		
		// data must be a ConditionData; any other type makes param null and the check throws.
		var param = data as ConditionData;
		if (param.param != null && param.param.ContainsKey("additionMaxHp")) {
			additionMaxHp = float.Parse(param.param["additionMaxHp"]);
		}
	}

	public override string getBattleTitle() {
		var locale = DCLocalization.instance;
		var format = locale.Get("battleinfo_extra_hp_title");
		
		return format.Replace("{num}", additionMaxHp.ToString());
	}
	
	public override string getBattleDescription() {
		var locale = DCLocalization.instance;
		var format = locale.Get("battleinfo_extra_hp_desc");
		
		return format.Replace("{num}", additionMaxHp.ToString());
	}
	public override Category getCategory() {
		return Category.ModifyMaxHp;		
	}
	
	public override int getWeight() {
		return 101;
	}
	
	protected override void _activate() {
		_chessman.updateMaxHp();
	}
	
	protected override void _deactivate() {
		_chessman.updateMaxHp();
	}
	
	public virtual float updateMaxHp(float oldMaxHp) {
		// Example: oldMaxHp 10 with the default amount gives 11.
		return oldMaxHp + additionMaxHp;
	}
}
