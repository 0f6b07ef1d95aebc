/*
 * Moves a chessman earlier in the battle order by supplying the offset PWIP through
 * getOrderOffset. Activating re-sorts the unit controller's order so the offset applies at once,
 * and same-weight copies are merged by _mergeByFirst.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 攻擊順位總是優先於普通角色
/// </summary>
public class FirstAttack : Condition, IModifyBattleOrder {
	public override int getWeight() {
		return 100;
	}
	
	public override Category getCategory() {
		return Category.ModifyBattleOrder;
	}
	
	public override List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight) {
		return _mergeByFirst(conditionWithSameWeight);
	}
	
	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
	}
	
	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_firstattack_title");
	}
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_firstattack_desc");
	}
	
	public int getOrderOffset() {
		return PWIP;
	}

	protected override void _activate() {
		GamePlayManager.instance.bf.unitController.sortByOrder();
	}
}
