/*
 * Gives a chessman extra power after a battle in which it did not fight. Three battle events drive
 * one hasAttacked flag: BattleStart clears it, a UnitCombat sent by this chessman's own component
 * sets it, and BattleEnd reads it. At BattleEnd the flag either resets powerUpTurn or advances it,
 * showing an aura the first time, and then calls the chessman's updatePower. updatePower adds
 * additionPower only while the flag is clear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChargingStrike : Condition, IModifyPower, IGPEventHandler {
	/// <summary>
	/// Starts true and is set true again on activation, so updatePower adds nothing until a
	/// BattleStart clears it.
	/// </summary>
	private bool hasAttacked = false;
	private int powerUpTurn = 0;
	private float additionPower = 1;
	

	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);

		// data must be a ConditionData, or conditionData is null and the check throws; float.Parse
		// throws on text that is not a number.
		ConditionData conditionData = data as ConditionData;
		if (conditionData.param != null && conditionData.param.ContainsKey("additionPower")) {
			additionPower = float.Parse(conditionData.param["additionPower"]);
		}
	}
	
	public override string getBattleTitle() {
		string format = DCLocalization.instance.Get("battleinfo_charging_strike_title");
		
		return format.Replace("{num}", additionPower.ToString());
	}
	
	public override string getBattleDescription() {
		string format = DCLocalization.instance.Get("battleinfo_charging_strike_desc");
		
		return format.Replace("{num}", additionPower.ToString());
	}
	
	public override string getAddonIconName() {
		return null;
	}
	
	public override Category getCategory() {
		return Category.ModifyPower;
	}

	public override int getWeight() {
		return 102;
	}
	
	public override List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight) {
		return conditionWithSameWeight;
	}
	
	protected override void _activate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(ChessmanComponent.Type.UnitCombat, this);
		gm.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
		gm.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);

		hasAttacked = true;
	}

	protected override void _deactivate() {
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(ChessmanComponent.Type.UnitCombat, this);
		gm.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
		gm.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
		
		_chessman.updatePower();
	}

	public IEnumerator onReceiveEvent(GPEvent e){
		if (e.type == ChessmanComponent.Type.UnitCombat) {
			// Events that arrive while the chessman has no HP left change nothing.
			if (_chessman.hp > 0) {
				ChessmanComponent comp  = e.sender as ChessmanComponent;
				if (comp.getChessman() == _chessman) {
					hasAttacked = true;
				}
			}
		} else if (e.type == ChessmanComponent.Type.BattleStart) {
			if (_chessman.hp > 0) {
				hasAttacked = false;
			}
		}else if (e.type == ChessmanComponent.Type.BattleEnd) {
			if (_chessman.hp > 0) {
				if (hasAttacked) {
					powerUpTurn = 0;
				} else {
					// Only the first idle battle in a row places the aura and waits one second;
					// later idle battles just count up, and a battle with combat resets the count
					// to 0.
					if (powerUpTurn == 0) {					
						powerUpTurn++;
						GamePlayManager gm = GamePlayManager.instance;
						GameObject fx = gm.resourcePool.getNextObject("power aura");
						fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point,0));
						yield return new WaitForSeconds(1);
					} else {
						powerUpTurn++;
					}	
				}
				// Runs on both branches, so the bonus drops after a battle with combat and stays
				// after an idle one.
				_chessman.updatePower();
			}
		}
		yield return null;
	}	

	public float updatePower(float oldPower) {
		// Example: additionPower 1 and oldPower 3 give 4 while the flag is clear, and 3 once the
		// chessman has fought.
		if (hasAttacked) {
			return oldPower;
		} else {
			return oldPower + additionPower;
		}
	}
}
