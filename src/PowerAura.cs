/*
 * Applies a condition to each chessman that Aura reports in range, by default every chessman that
 * is not an enemy of the holder. When a unit leaves, it removes exactly the condition it added.
 * effectConditions maps each affected chessman to its condition, in step with Aura's effectList.
 * Subclasses change the condition through getConditionData and the target test through
 * checkNewUnit.
 */
using System;
using System.Collections.Generic;
using Nomads;
using UnityEngine;

public class PowerAura : Aura {
	private ConditionData effectData;
	private Dictionary<Chessman, Condition> effectConditions;
	private float additionPower = 2f;

	public override string getBattleTitle() {
		return DCLocalization.instance.Get("battleinfo_power_aura_title").Replace("{num}", additionPower.ToString());
	}
	
	public override string getBattleDescription() {
		return DCLocalization.instance.Get("battleinfo_power_aura_desc").Replace("{num}", additionPower.ToString());
	}

	public override string getAddonIconName() {
		return "state power aura";
	}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd (chessman, data, sender);

		if (_componentData.param != null) {
			if (_componentData.param.ContainsKey ("additionPower")) {
				additionPower = float.Parse (_componentData.param ["additionPower"]);
			}
		}
		effectConditions = new Dictionary<Chessman, Condition>(8);
	}

    protected override bool onFindNewUnit(Chessman targetChessman) {
        if (checkNewUnit(targetChessman)) {
            Condition condition = targetChessman.cm.addCondition(this.getConditionData(), this);
            // If no condition was added, the unit is reported as not found, so Aura does not track
            // it.
            if (condition == null) {
                return false;
            }
            // Aura offers only units not already in its list, and both collections gain and lose
            // the same units, so this Add does not meet a duplicate key.
            effectConditions.Add(targetChessman, condition);
            return true;
        } 
        return false;
    }

    protected override void onAffectedUnitLeave(Chessman targetChessman) {
        if (effectConditions.ContainsKey(targetChessman)) {
            targetChessman.cm.removeCondition(effectConditions[targetChessman], true);
            effectConditions.Remove(targetChessman);
        }
    }

    protected override void _activate() {
        base._activate();
    }

    protected override void _deactivate() {
        // base._deactivate runs reset, which removes each tracked condition through
        // onAffectedUnitLeave, before the map is emptied.
        base._deactivate();
        effectConditions.Clear();
    }

	protected virtual ConditionData getConditionData() {
		if (effectData == null) {
			effectData = new ConditionData();
			effectData.name = "PowerAuraEffect";
			effectData.param = new Dictionary<string, string>();
			effectData.param.Add("additionPower", additionPower.ToString());
		}
		return effectData;
	}

	protected virtual bool checkNewUnit(Chessman targetChessman) {
		return !_chessman.isEnemy(targetChessman);
	}
}
