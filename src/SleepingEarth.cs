/*
 * At battle start, while this chessman is alive, stuns every living unit in the unit controller's
 * filtered list and then damages itself. 'self' comes from the params, sets the power of the
 * self-damage, and appears in the description. Only BattleStart is registered, so onReceiveEvent
 * does not check the event type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SleepingEarth : ChessmanComponent, IBattleStart {

    /// <summary>
    /// Defaults to 1 when the 'self' param is absent; float.Parse throws on non-numeric text.
    /// </summary>
    float self = 1f;

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_sleeping_earth_title");
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_sleeping_earth_desc").Replace("{num}", self.ToString());
    }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
        if (_componentData.param != null && _componentData.param.ContainsKey("self")) {
            self = float.Parse(_componentData.param["self"]);
        }
    }

    protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(Type.BattleStart, this);
    }

    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(Type.BattleStart, this);
    }

    #region IEvent

    public override IEnumerator onReceiveEvent(GPEvent e) {
        if (_chessman.hp > 0) {
            GamePlayManager gm = GamePlayManager.instance;
            // Units of every camp in the filtered list are kept if alive; the backward loop lets
            // RemoveAt run without skipping entries.
            List<Chessman> units = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
            if (units != null) {
                for (int i = units.Count - 1; i >= 0; --i) {
                    if (units[i].hp <= 0) {
                        units.RemoveAt(i);
                    }
                }
                if (units.Count > 0) {
                    yield return StartCoroutine(performEffect(gm, units));
                }
            }
        }
        yield return null;
    }

    #endregion

    private IEnumerator performEffect(GamePlayManager gm, List<Chessman> units) {
        ConditionData stunnedData = new ConditionData();
        stunnedData.name = "Stunned";

        // One WaitForSeconds is reused for both one-second pauses: ring effect, pause, stun all,
        // pause, self-damage.
        WaitForSeconds wait = new WaitForSeconds(1);
        GameObject fx = gm.resourcePool.getNextObject("magical ring");
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point));

        yield return wait;

        for (int i = 0; i < units.Count; ++i) {
            units[i].cm.addCondition(stunnedData, _chessman);
        }

        yield return wait;

        // This chessman is both damage source and target, with power set to self and a null
        // attacker passed to takeDamage.
        Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, _chessman);
        damageData["power"] = self;
        yield return StartCoroutine(_chessman.takeDamage(null, damageData));
    }
}
