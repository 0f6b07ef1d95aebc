/*
 * A non-dispellable capability filter that reports the ImmuneLeaderSkill filter level, the same
 * level Contend passes when querying the unit controller. When several share its weight, only the
 * first is kept.
 */
using UnityEngine;
using System.Collections.Generic;

public class ImmuneLeaderSkill : Condition, ICapabilityFilter {

	public ImmuneLeaderSkill() {}

	// ==========================================

	public override bool canBeDispelled() {
		return false;
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_immune_leader_skill_title");
	}

	public override string getBattleDescription() {
		DCLocalization localization = DCLocalization.instance;
		// Appends the shared no-dispel sentence to the description, in line with canBeDispelled
		// returning false.
		return localization.Get("battleinfo_immune_leader_skill_desc") + localization.Get("battleinfo_no_dispel");
	}
	
		public override string getAddonIconName() {
			return null;
		}

	public override Category getCategory() {
		return Category.CapabilityFilter;
	}

	public override int getWeight() {
		return 100;
	}

	public override List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight) {
		return _mergeByFirst(conditionWithSameWeight);
	}

	// ==========================================

	public UnitController.CapabilityFilterLevel getCapabilityFilter() {
		return UnitController.CapabilityFilterLevel.ImmuneLeaderSkill;
	}
}
