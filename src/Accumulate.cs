/*
 * Three action-gating conditions share one pattern. Each reads an optional integer "amount" from
 * its ConditionData in onAdd, defaulting to 4. The Dungeon camp may always act; for any other
 * camp, canDoAction compares a battlefield count against that amount. Accumulate checks every hero
 * leader's sp, Contend counts Dungeon units from the unit controller, and Pioneer counts Hero
 * units in the graveyard. When the check fails, descriptionForCannotPlayDialog gives the localized
 * reason with {num} filled in. None of the three can be dispelled, and their priority and weight
 * values equal the matching P and W constants in Condition.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class Accumulate : Condition, ICanDoAction {

	/// <summary>
	/// Required threshold. It stays 4 unless onAdd finds an "amount" param, and it is also
	/// substituted for {num} in the title, description and dialog text.
	/// </summary>
	private int amount = 4;

	public Accumulate() {}

	// ==========================================

	public override int getAddonPriority() {
		return -99;
	}

	public override bool canBeDispelled() {
		return false;
	}

	public override string getAddonIconName() {
		return null;
	}

	public override Category getCategory() {
		return Category.CanDoAction;
	}

	public override int getWeight() {
		return 101;
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_accumulate_title").Replace("{num}", amount.ToString());
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_accumulate_desc").Replace("{num}", amount.ToString());
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
		// Must run after base.onAdd, which sets _conditionData. A missing param dictionary or key
		// keeps the default, while a non-numeric value makes int.Parse throw.
		if (_conditionData.param != null && _conditionData.param.ContainsKey("amount")) {
			amount = int.Parse(_conditionData .param["amount"]);
		}
	}

	/// <summary>
	/// Fails as soon as any non-null leader has sp below amount. A null leader list and null
	/// entries are skipped, so with no leaders the action is allowed. Example: with amount 4,
	/// leaders with sp 5 and 3 give false.
	/// </summary>
	public bool canDoAction() {
		if (_chessman.camp == DCPlayer.Camp.Dungeon) {
			return true;
		} else {
			GamePlayManager gamePlayManager = GamePlayManager.instance;
			if (gamePlayManager.hero.leader != null) {
				Chessman chessman = null;
				for (int i = 0; i < gamePlayManager.hero.leader.Count; i++) {
					chessman = gamePlayManager.hero.leader[i];
					if (chessman != null) {
						if (chessman.sp < amount) return false;
					}
				}
			}
		}
		return true;
	}

	public string descriptionForCannotPlayDialog() {
		return DCLocalization.instance.Get("bf_need_leader_sp").Replace("{num}", amount.ToString());
	}
}

public class Contend : Condition, ICanDoAction {

	private int amount = 4;

	public Contend() {}

	// ==========================================

	public override int getAddonPriority() {
		return -100;
	}

	public override bool canBeDispelled() {
		return false;
	}

	public override string getAddonIconName() {
		return null;
	}

	public override Category getCategory() {
		return Category.CanDoAction;
	}

	public override int getWeight() {
		return 100;
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_contend_title").Replace("{num}", amount.ToString());
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_contend_desc").Replace("{num}", amount.ToString());
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
		if (_conditionData.param != null && _conditionData.param.ContainsKey("amount")) {
			amount = int.Parse(_conditionData .param["amount"]);
		}
	}

	public bool canDoAction() {
		if (_chessman.camp == DCPlayer.Camp.Dungeon) {
			return true;
		} else {
			GamePlayManager gamePlayManager = GamePlayManager.instance;
			// Counts only the Dungeon-camp chessmen that getChessmanList returns at the
			// ImmuneLeaderSkill filter level.
			List<Chessman> enemyList = gamePlayManager.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
			// A null list counts as not enough. Example: amount 4 needs at least 4 entries, so 3
			// fails and 4 or 5 pass.
			if (enemyList != null && enemyList.Count >=  amount) return true;
		}
		return false;
	}

	public string descriptionForCannotPlayDialog() {
		return DCLocalization.instance.Get("bf_need_enemies").Replace("{num}", amount.ToString());
	}
}

public class Pioneer : Condition, ICanDoAction {

	private int amount = 4;

	public Pioneer() {}

	// ==========================================

	public override int getAddonPriority() {
		return -98;
	}

	public override bool canBeDispelled() {
		return false;
	}

	public override string getAddonIconName() {
		return null;
	}

	public override Category getCategory() {
		return Category.CanDoAction;
	}

	public override int getWeight() {
		return 102;
	}

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_pioneer_title").Replace("{num}", amount.ToString());
	}

	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_pioneer_desc").Replace("{num}", amount.ToString());
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
		if (_conditionData.param != null && _conditionData.param.ContainsKey("amount")) {
			amount = int.Parse(_conditionData .param["amount"]);
		}
	}

	public bool canDoAction() {
		if (_chessman.camp == DCPlayer.Camp.Dungeon) {
			return true;
		} else {
			GamePlayManager gamePlayManager = GamePlayManager.instance;
            // Example: with amount 4, 3 Hero units in the graveyard block the action and 4 allow
            // it.
            int graveyardNumber = gamePlayManager.bf.unitController.getNumberInGraveyard(DCPlayer.Camp.Hero);
			if (graveyardNumber < amount) {
                return false;
			}
		}
		return true;
	}

	public string descriptionForCannotPlayDialog() {
        // Recounts the graveyard so the dialog can show both the required {num} and the {current}
        // count, e.g. "4" and "3".
        int graveyardNumber = GamePlayManager.instance.bf.unitController.getNumberInGraveyard(DCPlayer.Camp.Hero);
		return DCLocalization.instance.Get("bf_need_unit_in_graveyard").Replace("{num}", amount.ToString()).Replace("{current}", graveyardNumber.ToString());
	}
}
