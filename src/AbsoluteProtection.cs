/*
 * Caps incoming damage for the chessman it is on: the power and the critical value of a damage
 * table are both lowered to a ceiling. The ceiling defaults to 1 and can be set from the condition
 * data. The live late-damage pass and the damage precalculation share this one cap, and the flag
 * only swaps which localized title and description are shown.
 */
using System.Collections.Generic;
using System.Collections;

public class AbsoluteProtection : Condition, ILateModifyDamage {
	private bool isForRainyKeelung;
	private float damage = 1.0f;

	public AbsoluteProtection()
	{	
	}
	
	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd (chessman, data, sender);
		ConditionData conditionData = data as ConditionData;
		// Params are strings, so a non-numeric "damage" or a non-boolean flag makes Parse throw,
		// while missing keys keep the defaults of 1 and false.
		if (conditionData.param != null) {
			if (conditionData.param.ContainsKey("damage")) {
				damage = float.Parse(conditionData.param["damage"]);
			}
			if (conditionData.param.ContainsKey("isForRainyKeelung")) {
				isForRainyKeelung = bool.Parse(conditionData.param["isForRainyKeelung"]);
			}
		}
	}

	public override string getBattleTitle()
	{
		if( isForRainyKeelung )
		{
			return DCLocalization.instance.Get("battleinfo_party_card_title").Replace("{num}", damage.ToString());
		}
		else
		{
			return DCLocalization.instance.Get("battleinfo_absolute_protection_title").Replace("{num}", damage.ToString());
		}
	}

	public override string getBattleDescription()
	{
		if( isForRainyKeelung )
		{
			return DCLocalization.instance.Get("battleinfo_party_card_desc").Replace("{num}", damage.ToString());
		}
		else
		{
			return DCLocalization.instance.Get("battleinfo_absolute_protection_desc").Replace("{num}", damage.ToString());
		}
		
	}
	
	public override string getAddonIconName()
	{
		return "state defense";
	}
	
	public override Condition.Category getCategory()
	{
		return Condition.Category.LateModifyDamage;
	}
	
	public override int getWeight()
	{
		return Condition.WAbsoluteProtection;
	}
	
	public override List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight)
	{
		return _mergeByFirst(conditionWithSameWeight);
	}
	
	public Hashtable lateModifyDamageData(Hashtable damageData) {
		return modifyDamage(damageData);
	}

	public Hashtable preCalculateDamage(Hashtable damageData) {
		return modifyDamage(damageData);
	}
	
	protected Hashtable modifyDamage(Hashtable damageData) {
		// Going through ToString and float.Parse accepts whatever numeric type was boxed into the
		// table. Example with a ceiling of 1: power 5 and critical 3 both become 1, and a power of
		// 0.5 is left as is.
		float power = float.Parse(damageData["power"].ToString());
		float critical = float.Parse(damageData["critical"].ToString());
		if (power > damage) {
			damageData["power"] = damage;
		}
		if (critical > damage) {
			damageData["critical"] = damage;
		}
		return damageData;
	}
}
