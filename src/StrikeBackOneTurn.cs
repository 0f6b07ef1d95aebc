/*
 * A StrikeBack limited to one battle. While active it listens for BattleEnd and removes itself
 * through its chessman's condition manager when that event arrives. It keeps the parent's
 * counter-attack answer and icon but uses weight 101 instead of 100.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StrikeBackOneTurn : StrikeBack, IGPEventHandler {

	public StrikeBackOneTurn() {}

	// ==========================================

	public override int getWeight() {
		return 101;
	}

	public override string getAddonIconName() {
		return "state strike back";
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_strikeback_oneturn_title");
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_strikeback_oneturn_desc");
	}

	protected override void _activate() {
		GamePlayManager gamePlayManager = GamePlayManager.instance;
		gamePlayManager.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
	}

	protected override void _deactivate() {
		GamePlayManager gamePlayManager = GamePlayManager.instance;
		gamePlayManager.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
	}

	public IEnumerator onReceiveEvent(GPEvent e) {
		// The type is checked even though BattleEnd is the only registered event.
		if (e.type == ChessmanComponent.Type.BattleEnd) {
			// remove condition at battle end.
			_chessman.cm.removeCondition(this);
		}
		yield return null;
	}
}
