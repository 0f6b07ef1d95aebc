/*
 * Temporarily replaces its chessman's combat behaviour. On activation it removes every IUnitCombat
 * component, saving their data, and adds a CrossOne UnitCombat component attributed to the sender;
 * on deactivation it removes that component and restores the saved ones. If the sender is an ally,
 * activation also grants a PowerUpOneTurn condition carrying additionPower. It registers for
 * BattleEnd and removes itself when that event arrives, so the swap lasts until the battle ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MianasBless : Condition, IChangeCombat, IGPEventHandler {

	/// <summary>
	/// Null when the sender is not a Chessman, which makes isPositive false and selects the hostile
	/// texts.
	/// </summary>
	private Chessman _sender;

	/// <summary>
	/// Parsed from the "additionPower" param. A value of "3", for example, replaces {num} in the
	/// ally texts and is passed on as PowerUpOneTurn's additionPower.
	/// </summary>
	private float additionPower = 2.0f;
	private ChessmanComponent attackComponent;
	private List<ChessmanComponentData> oldData;

	public MianasBless() {}

	// ==========================================

	public override string getAddonIconName() {
		return "state mianas bless";
	}

	public override string getBattleTitle() {
		DCLocalization localization = DCLocalization.instance;
		if (isPositive()) {
			return localization.Get("battleinfo_mianas_bless_ally_title").Replace("{num}", additionPower.ToString());
		} else {
			return localization.Get("battleinfo_mianas_bless_title");
		}
	}

	public override string getBattleDescription() {
		DCLocalization localization = DCLocalization.instance;
		if (isPositive()) {
			return localization.Get("battleinfo_mianas_bless_ally_desc").Replace("{num}", additionPower.ToString());
		} else {
			return localization.Get("battleinfo_mianas_bless_desc");
		}
	}

	public override Category getCategory() {
		return Category.ChangeCombat;
	}

	public override int getWeight() {
		return 100;
	}

	public override List<Condition> mergeSameWeight(List<Condition> conditionWithSameWeight) {
		return _mergeByFirst(conditionWithSameWeight);
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
		_sender = sender as Chessman;
		ConditionData conditionData = data as ConditionData;
		if (conditionData.param != null) {
			if (conditionData.param.ContainsKey("additionPower")) {
				additionPower = float.Parse(conditionData.param["additionPower"]);
			}
		}
	}

	public IEnumerator onReceiveEvent(GPEvent e) {
		// Only BattleEnd is registered, so any event received ends the condition.
		_chessman.cm.removeCondition(this);
		yield return null;
	}

	// ==========================================

	protected override void _activate() {
		GamePlayManager gamePlayManager = GamePlayManager.instance;
		gamePlayManager.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);

		if (isPositive()) {
			ConditionData conditionData = new ConditionData();
			conditionData.name = "PowerUpOneTurn";
			conditionData.param = new Dictionary<string, string>() {
				{"additionPower", additionPower.ToString()}
			};
			_chessman.cm.addCondition(conditionData, null);
		}

		// The old combat components are removed before CrossOne is added, and their data is kept
		// in oldData for _deactivate.
		inactivateOldCombat(_chessman.getComponents<IUnitCombat>());
		ChessmanComponentData crossOneData = new ChessmanComponentData();
		crossOneData.type = ChessmanComponent.Type.UnitCombat;
		crossOneData.name = "CrossOne";
		attackComponent = _chessman.addComponent(crossOneData, _sender);
	}

	protected override void _deactivate() {
		GamePlayManager gamePlayManager = GamePlayManager.instance;
		gamePlayManager.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);

		_chessman.removeComponent(attackComponent, true);
		attackComponent = null;
		// Re-adds each saved component with no sender; oldData stays null if getComponents
		// returned no list.
		if (oldData != null) {
			for (int i = 0; i < oldData.Count; i++) {
				_chessman.addComponent(oldData[i], null);
			}
		}
	}

	private void inactivateOldCombat(List<IUnitCombat> oldCombats) {
		if (oldCombats != null) {
			oldData = new List<ChessmanComponentData>(oldCombats.Count);
			ChessmanComponent chessmanComponent = null;
			for (int i = 0; i < oldCombats.Count; i++) {
				chessmanComponent = oldCombats[i] as ChessmanComponent;
				oldData.Add(chessmanComponent.getComponentData());
				_chessman.removeComponent(chessmanComponent, true);
			}
		}
	}

	/// <summary>
	/// True only for a non-null sender that the owner does not count as an enemy.
	/// </summary>
	private bool isPositive() {
		if (_sender != null && !_chessman.isEnemy(_sender)) {
			return true;
		} else {
			return false;
		}
	}
}
