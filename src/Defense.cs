/*
 * Lowers the power in a damage table by a flat amount, but only when the table carries an attacker
 * implementing IUnitCombat. The amount defaults to 1 and can be set from condition data. The live
 * late-damage pass and the precalculation share this one step.
 */
using System.Collections;
using UnityEngine;

public class Defense : Condition, ILateModifyDamage {
	protected float reduceAmount = 1.0f;

	public Defense()
	{
	}

	public override int getWeight()
	{
		return 100;
	}

	public override Condition.Category getCategory()
	{
		return Condition.Category.LateModifyDamage;
	}

	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd (chessman, data, sender);
		ConditionData conditionData = data as ConditionData;
		if (conditionData.param != null && conditionData.param.ContainsKey("reduceAmount")) {
			reduceAmount = float.Parse(conditionData.param["reduceAmount"]);
		}
	}
	
	public override string getBattleTitle()
	{
		string title = DCLocalization.instance.Get("battleinfo_defense_title");
		return title.Replace("{num}", System.Convert.ToString(reduceAmount));
	}
	
	public override string getBattleDescription()
	{			
		string desc = DCLocalization.instance.Get("battleinfo_defense_desc");
		return desc.Replace("{num}", System.Convert.ToString(reduceAmount));
	}
	
	public override string getAddonIconName()
	{
		return "state defense";
	}
	
	public Hashtable lateModifyDamageData(Hashtable damageData) {
		return modifyDamage(damageData);
	}
	
	public Hashtable preCalculateDamage(Hashtable damageData) {
		return modifyDamage(damageData);
	}
	
	protected Hashtable modifyDamage(Hashtable damageData) {
		IUnitCombat attackerAddon = damageData["attackerAddon"] as IUnitCombat;
		if (attackerAddon != null) {
			// The cast unboxes, so "power" must hold a boxed float. Example with a reduction of 1:
			// power 3 becomes 2, and 0.5 becomes 0. Using the old power as the upper bound keeps a
			// negative reduction from raising damage.
			float damage = (float)damageData["power"];
			damage = Mathf.Clamp(damage - reduceAmount, 0, damage);
			damageData["power"] = damage;
		}
		return damageData;
	}
}
