/*
 * Lowers the power of close-range attacks by reduceAmount, default 1, without going below zero.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 遠端攻擊，區域在範圍內時對攻擊力系統 進行 減法
/// </summary>
public class Shooter : Condition, IModifyDamage {
	private float reduceAmount = 1;
	
	public override int getWeight() {
		return 101;
	}
	
	public override Category getCategory() {
		return Category.ModifyDamage;
	}
	
	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
		
		// data must be a ConditionData; float.Parse throws on a non-numeric value.
		ConditionData conditionData = data as ConditionData;
		if (conditionData.param != null && conditionData.param.ContainsKey("reduceAmount")) {
			reduceAmount = float.Parse(conditionData.param["reduceAmount"]);
		}
	}
		
	public override string getBattleTitle() {
		string format = DCLocalization.instance.Get("battleinfo_shooter_title");
		
		return format.Replace("{num}", System.Convert.ToString(reduceAmount));
	}
	
	public override string getBattleDescription() {
		string format = DCLocalization.instance.Get("battleinfo_shooter_desc");
		
		return format.Replace("{num}", System.Convert.ToString(reduceAmount));
	}
	
	public Hashtable modifyDamageData(Hashtable willTakeDamageData) {
		Chessman attacker = willTakeDamageData["attacker"] as Chessman;
		Chessman target = willTakeDamageData["target"] as Chessman;
		// The "power" entry must hold a boxed float.
		float power = (float) willTakeDamageData["power"];
		
		// The reduction applies only when both chessmen are present and their points are less than
		// 2 apart; farther attacks keep their power.
		if (attacker != null && target != null && Vector3.Distance(attacker.point, target.point) < 2f ) {
			// Clamp keeps the result between 0 and power: power 3 gives 2, and power 0.5 gives 0.
			power = Mathf.Clamp (power - reduceAmount, 0f, power);
			willTakeDamageData["power"] = power;
		}
		return willTakeDamageData;
	}
}
