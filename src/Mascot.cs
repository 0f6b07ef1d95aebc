/*
 * A non-dispellable capability filter that reports the All filter level. When added, it also gives
 * its chessman a NoMorale condition with showDescription set to "false" and no sender.
 */
using System.Collections.Generic;

public class Mascot : Condition, ICapabilityFilter {
	public Mascot() {}

	public override int getWeight() {
		return 101;
	}

	public override Category getCategory() {
		return Category.CapabilityFilter;
	}

	public override bool canBeDispelled() {
		return false;
	}

	public override string getAddonIconName() {
		return null;
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_mascot_title");
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_mascot_desc");
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
		// Runs after base.onAdd, because _chessman must be set before its condition manager is
		// used.
		ConditionData conditionData = new ConditionData();
		conditionData.name = "NoMorale";
		conditionData.param = new Dictionary<string, string>() {
			{"showDescription", "false"}
		};
		_chessman.cm.addCondition(conditionData, null);
	}

	public UnitController.CapabilityFilterLevel getCapabilityFilter() {
		return UnitController.CapabilityFilterLevel.All;
	}
}
