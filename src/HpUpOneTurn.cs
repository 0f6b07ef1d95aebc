/*
 * One-battle max HP boost built on ExtraHp. While active it listens for BattleEnd and, on that
 * event, removes itself from the chessman, so the boost lasts until the current battle ends.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 單插條件，戰場時 HP 暫增，戰後恢復。
/// </summary>
public class HpUpOneTurn : ExtraHp, IGPEventHandler {

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_hp_up_one_turn_title").Replace("{num}", additionMaxHp.ToString());
	}
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_hp_up_one_turn_desc").Replace("{num}", additionMaxHp.ToString());
	}

	public override int getWeight () {
		return 102;
	}

	protected override void _activate() {
		// The base call refreshes max HP before the handler is registered.
		base._activate ();
		GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
	}

	protected override void _deactivate() {
		base._deactivate ();
		GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
	}

	public IEnumerator onReceiveEvent (GPEvent e) {
		if (e.type == ChessmanComponent.Type.BattleEnd) {
			// Removal happens inside the handler, so the condition ends on the first BattleEnd
			// after activation.
			_chessman.cm.removeCondition(this);		
		}
		yield return null;
	}
}
