/*
 * Moves a chessman later in the battle order through a fixed offset of 1000 from getOrderOffset.
 * Activation re-sorts the unit controller's order so the offset takes effect, and same-weight
 * copies are merged by _mergeByFirst.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 攻擊順位總是晚於普通角色
/// </summary>
public class LastAttack : Condition, IModifyBattleOrder {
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
		return DCLocalization.instance.Get("battleinfo_lastattack_title");
	}
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_lastattack_desc");
	}
	
	public int getOrderOffset() {
		return 1000;
	}
	protected override void _activate() {
		GamePlayManager.instance.bf.unitController.sortByOrder();
	}
}
