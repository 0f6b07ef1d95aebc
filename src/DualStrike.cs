/*
 * Lets its chessman combat twice per battle. It counts its own UnitCombat events after each
 * BattleStart, and canCombatAgain is true while fewer than maxCount have occurred. Events are
 * registered only while the condition is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DualStrike : Condition, ICanCombatAgain, IGPEventHandler {

	protected int maxCount = 2;
	/// <summary>
	/// Starts equal to maxCount, so canCombatAgain is false until the first BattleStart resets it.
	/// </summary>
	protected int currentCount = 2;

	public DualStrike() {}

	// ==========================================

	public override int getWeight() {
		return 100;
	}

	public override Category getCategory() {
		return Category.CanCombatAgain;
	}

	public override string getAddonIconName() {
		return "state dual strike";
	}

	/// <summary>
	/// Keeps only the last DualStrike in a same-weight list.
	/// </summary>
	public override List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight) {
		return _mergeByLast(conditionWithSameWeight);
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_dualstrike_title");
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_dualstrike_desc");
	}

	protected override void _activate() {
		GamePlayManager gamePlayManager = GamePlayManager.instance;
		gamePlayManager.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
		gamePlayManager.eventCenter.register(ChessmanComponent.Type.UnitCombat, this);
	}

	protected override void _deactivate() {
		GamePlayManager gamePlayManager = GamePlayManager.instance;
		gamePlayManager.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
		gamePlayManager.eventCenter.unregister(ChessmanComponent.Type.UnitCombat, this);
	}

	public virtual IEnumerator onReceiveEvent(GPEvent e) {
		ChessmanComponent component = e.sender as ChessmanComponent;
		// BattleStart resets the count whatever its sender, and UnitCombat events from other
		// chessmen's components are ignored. Example: after a reset, the first own combat makes
		// the count 1 (can combat again) and the second makes it 2 (cannot).
		if (e.type == ChessmanComponent.Type.BattleStart) {
			currentCount = 0;
		} else if (component != null && component.getChessman() == _chessman) {
			currentCount++;
		}
		yield return null;
	}

	public bool canCombatAgain() {
		return currentCount < maxCount;
	}
}
