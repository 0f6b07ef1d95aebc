/*
 * Curses enemies within range by applying a "CurseAuraEffect" condition that carries the percent
 * value, default 50, using PowerAura's tracking.
 */
using System;
using System.Collections.Generic;
using Nomads;
using UnityEngine;

public class CurseAura : PowerAura {
	private ConditionData effectData;
	private float percent = 50f;

    public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_curse_aura_title");
	}
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_curse_aura_desc").Replace("{percent}", percent.ToString());
	}

	public override string getAddonIconName() {
		return "state bless";
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd (chessman, data, sender);

		if (_componentData.param != null) {
			if (_componentData.param.ContainsKey ("percent")) {
				percent = float.Parse (_componentData.param ["percent"]);
			}
		}
	}

	protected override ConditionData getConditionData() {
		// Built once and cached, so the condition carries percent as parsed in onAdd; later
		// changes to percent don't reach it.
		if (effectData == null) {
			effectData = new ConditionData ();
			effectData.name = "CurseAuraEffect";
			effectData.param = new Dictionary<string, string>();
			effectData.param.Add ("percent", percent.ToString());
		}
		return effectData;
	}

    protected override bool checkNewUnit(Chessman targetChessman) {
		// Replaces PowerAura's non-enemy test, so only enemies of the holder are affected.
		return _chessman.isEnemy(targetChessman);
    }
}
