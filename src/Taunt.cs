/*
 * Makes wouldBeTarget always return 1 for the chessman and shows the "state taunt" icon.
 * Same-weight copies merge by _mergeByLast, and it uses no events or parameters.
 */
using UnityEngine;

public class Taunt : Condition, IModifyCombatTarget {
	public override int getWeight() {
		return 100;
	}
	
	public override Category getCategory() {
		return Category.ModifyCombatTarget;
	}
	
	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
	}
	
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_taunt_title");
	}
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_taunt_desc");
	}
	
	public override string getAddonIconName() {
		return "state taunt";
	}
	
	public override System.Collections.Generic.List<Condition> mergeSameWeight(System.Collections.Generic.List<Condition> conditionWithSameWeight){
		return _mergeByLast(conditionWithSameWeight);
	}

	public int wouldBeTarget() {
		return 1;
	}
}
