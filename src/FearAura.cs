/*
 * Weakens enemies within range by applying a "FearAuraEffect" condition that carries
 * reductionPower, default 2, using PowerAura's tracking.
 */
using System;
using System.Collections.Generic;
using Nomads;
using UnityEngine;

public class FearAura : PowerAura {
	private ConditionData effectData;
	private float reductionPower = 2f;

	public override string getBattleTitle() {
		// Unlike the other auras' titles, this one also shows the amount through the {num}
		// placeholder.
		return DCLocalization.instance.Get("battleinfo_fear_aura_title").Replace("{num}", reductionPower.ToString());
	}
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_fear_aura_desc").Replace("{num}", reductionPower.ToString());
	}

	public override string getAddonIconName() {
		return "state bless";
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd (chessman, data, sender);

		if (_componentData.param != null) {
			if (_componentData.param.ContainsKey ("reductionPower")) {
				reductionPower = float.Parse (_componentData.param ["reductionPower"]);
			}
		}
	}

	protected override ConditionData getConditionData() {
		// Built once and cached, so the condition uses reductionPower as parsed in onAdd.
		if (effectData == null) {
			effectData = new ConditionData ();
			effectData.name = "FearAuraEffect";
			effectData.param = new Dictionary<string, string>();
			effectData.param.Add ("reductionPower", reductionPower.ToString());
		}
		return effectData;
	}

    /// <summary>
    /// Replaces PowerAura's non-enemy test, so only enemies of the holder are affected.
    /// </summary>
    protected override bool checkNewUnit(Chessman targetChessman) {
		return _chessman.isEnemy(targetChessman);
    }
}
