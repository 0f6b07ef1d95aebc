/*
 * Lets its chessman counter-attack for as long as the condition is attached. When several with
 * this weight are merged, only the last one stays.
 */
using UnityEngine;
using System.Collections.Generic;

public class StrikeBack : Condition, ICanCounterAttack {

	public StrikeBack() {}

	// ==========================================

	public override int getWeight() {
		return 100;
	}

	public override Category getCategory() {
		return Category.CanCounterAttack;
	}

	public override string getAddonIconName() {
		return "state strike back";
	}

	public override List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight) {
		return _mergeByLast(conditionWithSameWeight);
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_strikeback_title");
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_strikeback_desc");
	}

	/// <summary>
	/// Returns true with no further check; there is no count or timing limit here.
	/// </summary>
	public bool canCounterAttack() {
		return true;
	}
}
