/*
 * A DualStrike that lasts one battle. It also listens for BattleEnd and then removes itself
 * through its chessman's condition manager, while inheriting the counting logic and
 * canCombatAgain. Its weight is 101 rather than DualStrike's 100.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DualStrikeOneTurn : DualStrike {

	public DualStrikeOneTurn() {}

	// ==========================================

	public override int getWeight() {
		return 101;
	}

	public override string getAddonIconName() {
		return "state dual strike one turn";
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_dualstrike_oneturn_title");
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_dualstrike_oneturn_desc");
	}

	protected override void _activate() {
		GamePlayManager gamePlayManager = GamePlayManager.instance;
		gamePlayManager.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
		gamePlayManager.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
		gamePlayManager.eventCenter.register(ChessmanComponent.Type.UnitCombat, this);
	}

	/// <summary>
	/// Unregisters the same three event types that _activate registered, including the added
	/// BattleEnd.
	/// </summary>
	protected override void _deactivate() {
		GamePlayManager gamePlayManager = GamePlayManager.instance;
		gamePlayManager.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
		gamePlayManager.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
		gamePlayManager.eventCenter.unregister(ChessmanComponent.Type.UnitCombat, this);
	}

	/// <summary>
	/// Same counting as the base, with one added branch: BattleEnd removes the condition and leaves
	/// the count untouched.
	/// </summary>
	public override IEnumerator onReceiveEvent(GPEvent e) {
		ChessmanComponent component = e.sender as ChessmanComponent;
		if (e.type == ChessmanComponent.Type.BattleStart) {
			currentCount = 0;
		} else if (e.type == ChessmanComponent.Type.BattleEnd) {
			// remove condition at battle end.
			_chessman.cm.removeCondition(this);
		} else if (component != null && component.getChessman() == _chessman) {
			currentCount++;
		}
		yield return null;
	}
}
