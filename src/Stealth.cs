/*
 * Tracks whether a chessman has been in combat during the current battle and shows a "Stealth"
 * tint while it has not. A UnitCombat event from its own component sets gotMe and removes the
 * tint; BattleEnd clears gotMe and puts the tint back. wouldBeTarget returns -1 while gotMe is
 * false and 0 once it is true.
 */
using UnityEngine;
using System.Collections;

public class Stealth : Condition, IModifyCombatTarget, IGPEventHandler {
	private bool gotMe;
	
	/// <summary>
	/// Half-transparent black tint applied under the "Stealth" effect name.
	/// </summary>
	private Color effectColor = new Color(0, 0, 0, 0.5f);
	
	public override int getWeight() {
		return 101;
	}
	
	public override Category getCategory() {
		return Category.ModifyCombatTarget;
	}
	
	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_stealth_title");
	}
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_stealth_desc");
	}
	
	public override System.Collections.Generic.List<Condition> mergeSameWeight(System.Collections.Generic.List<Condition> conditionWithSameWeight){
		return _mergeByLast(conditionWithSameWeight);
	}

	public int wouldBeTarget() {
		if (gotMe) {
			return 0;
		} else {
			return -1;
		}
	}
	
	public IEnumerator onReceiveEvent(GPEvent e) {
		ChessmanComponent c = e.sender as ChessmanComponent;
		if (e.type == ChessmanComponent.Type.UnitCombat) {
			// Only combat sent by this chessman's own component sets the flag.
			if (c != null && c.getChessman().Equals(_chessman)) {
				gotMe = true;
				_chessman.removeEffect("Stealth");
			}
		} else {
			gotMe = false;
			
			// The tint is re-added only when the chessman has an effect sprite.
			if (_chessman.effectSprite != null) {
				_chessman.addEffect("Stealth", effectColor);
			}
		}
		yield return null;
	}
	
	protected override void _activate() {
		// Each activation starts with the flag clear.
		gotMe = false;

		GamePlayManager gm = GamePlayManager.instance;		
		gm.eventCenter.register(ChessmanComponent.Type.UnitCombat, this);
		gm.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);

		_chessman.addEffect("Stealth", effectColor);
		
	}
	
	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.UnitCombat, this);
		gm.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
		_chessman.removeEffect("Stealth");
	}
}
