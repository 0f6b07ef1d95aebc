/*
 * Gives a chessman a chance, default 50 percent, to make attacks against it miss.
 * lateModifyDamageData and preCalculateDamage both pass through modifyDamage, which rolls afresh
 * on every call and can only set "isMiss" to true.
 */
using UnityEngine;
using System.Collections;

public class Dodging : Condition, ILateModifyDamage {
	private float percent = 50f;
	
	public override int getWeight() {
		return 102;
	}
	
	public override Category getCategory() {
		return Category.LateModifyDamage;
	}
	
	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
		
		// data must be a ConditionData; float.Parse throws on a non-numeric value.
		ConditionData conditionData = data as ConditionData;
		if (conditionData.param != null && conditionData.param.ContainsKey("percent")) {
			percent = float.Parse(conditionData.param["percent"]);
		}
	}
	
	public override string getBattleTitle() {
		string format = DCLocalization.instance.Get("battleinfo_dodging_title");
		
		return format;
	}
	
	public override string getBattleDescription() {
		string format = DCLocalization.instance.Get("battleinfo_dodging_desc");
		
		return format.Replace("{percent}", percent.ToString());
	}
	
	public override string getAddonIconName() {
		return null;
	}
	
	public Hashtable lateModifyDamageData(Hashtable damageData) {
		return modifyDamage(damageData);
	}
	
	/// <summary>
	/// Each call is a new roll, so a pre-calculation and the later damage pass can come out
	/// differently.
	/// </summary>
	public Hashtable preCalculateDamage(Hashtable damageData) {
		return modifyDamage(damageData);
	}
	
	public override System.Collections.Generic.List<Condition> mergeSameWeight(System.Collections.Generic.List<Condition> conditionWithSameWeight){
		return base.mergeSameWeight(conditionWithSameWeight);
	}
	protected Hashtable modifyDamage(Hashtable damageData) {
		// Only attacks whose "attackerAddon" entry is an IUnitCombat are rolled; any other value,
		// or none, leaves the data untouched.
		IUnitCombat attacker = damageData["attackerAddon"] as IUnitCombat;
		if (attacker != null) {
			bool isMiss = (bool) damageData["isMiss"];
			if (!isMiss){
				// True when the 0 to 99 roll is below percent, e.g. rolls 0 to 49 for the default
				// 50.
				bool keepIsMiss = percent > Random.Range(0, 100);
				if (keepIsMiss) {
					damageData["isMiss"] = keepIsMiss;
				}
			}
		}
		return damageData;
	}
}
