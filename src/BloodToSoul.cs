/*
 * Adds self-damage to an inherited production-line summon. The base circular light-wall summon
 * runs first, then after a half-second pause the owning chessman damages itself with power `self`.
 * That value also fills the `{self}` placeholder in the battle title and description.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BloodToSoul : ProductionLine {
    /// <summary>
    /// Self-damage power. It defaults to 1.0 and is overridden by the "self" component parameter
    /// when that is present.
    /// </summary>
    protected float self = 1.0f;

    public BloodToSoul() {
    }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
        if (_componentData.param != null && _componentData.param.ContainsKey("self")) {
            self = float.Parse(_componentData.param["self"]);
        }
    }

    public override string getBattleTitle() {
        return base.getBattleTitle().Replace("{self}", self.ToString());
    }

    public override string getBattleDescription() {
        return base.getBattleDescription().Replace("{self}", self.ToString());
    }

    protected override IEnumerator circularLightWallSummonFlow(GamePlayManager gm, List<Vector3> validPoints) {
        yield return StartCoroutine(base.circularLightWallSummonFlow(gm, validPoints));
        yield return new WaitForSeconds(0.5f);

        Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, _chessman);
        damageData["power"] = self;
        // Passes a null attacker, so the damage is dealt with no source chessman.
        yield return StartCoroutine(_chessman.takeDamage((Chessman)null, damageData));
    }
}
