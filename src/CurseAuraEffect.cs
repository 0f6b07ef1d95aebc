/*
 * Aura that can turn an attack into a miss with a chance of percent, default 50. It only ever sets
 * "isMiss" to true and leaves attacks that already miss as they are.
 */
using UnityEngine;
using System.Collections;

public class CurseAuraEffect : AuraCondition, IModifyDamage {
	private float percent = 50f;
	
	public override int getWeight() {
		return 100;
	}
	
	public override Category getCategory() {
		return Category.ModifyDamage;
	}
	
	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
		
		// data must be a ConditionData, or the parameter check throws.
		ConditionData conditionData = data as ConditionData;
		if (conditionData.param != null && conditionData.param.ContainsKey("percent")) {
			percent = float.Parse(conditionData.param["percent"]);
		}
	}
	
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_curse_aura_effect_title");
	}
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_curse_aura_effect_desc").Replace("{percent}", percent.ToString());
	}
	
	public override string getAddonIconName() {
		return null;
	}
	
	public Hashtable modifyDamageData(Hashtable damageData) {
		bool isMiss = (bool) damageData["isMiss"];
		if (!isMiss) {
			// The roll is 0 to 99: with percent 30, rolls 0 to 29 make the attack miss.
			isMiss = percent > Random.Range(0, 100);
			if (isMiss) {
				damageData["isMiss"] = true;
			}
		}
		return damageData;
	}
}
