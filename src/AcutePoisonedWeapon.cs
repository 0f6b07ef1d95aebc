/*
 * Poisons the units its chessman hits with an attack. onAdd reads an optional damage parameter,
 * and the title and description show that number. While active, the component hears every
 * DidTakeDamage event. When its own chessman was the attacker and the hit came with an attack
 * addon, it puts an AcutePoison condition carrying that damage on the unit that was hit.
 */
using System.Collections;
using System.Collections.Generic;

public class AcutePoisonedWeapon : ChessmanComponent, IDidTakeDamage {
    // Variable
    private float damage = 1f;

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
        // The param text goes through float.Parse, so "2" gives a damage of 2; with no param the
        // damage stays at 1.
        if (_componentData.param != null && _componentData.param.ContainsKey("damage")) {
            damage = float.Parse(_componentData.param["damage"]);
        }
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_acute_poisoned_weapon_title").Replace("{num}", damage.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_acute_poisoned_weapon_desc").Replace("{num}", damage.ToString());
    }

    public override string getAddonIconName() {
        return null;
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        // For DidTakeDamage the sender is the unit that was hit, not the attacker, so it becomes
        // the poison target.
        Chessman target = e.sender as Chessman;
        if (e.type == ChessmanComponent.Type.DidTakeDamage && _chessman.hp > 0f && target.hp > 0f) {
            Chessman attacker = null;
            if (e.data.Contains("attacker")) {
                attacker = e.data["attacker"] as Chessman;
            }
            IUnitCombat actionCombat = null;
            if (e.data.Contains("attackerAddon")) {
                actionCombat = e.data["attackerAddon"] as IUnitCombat;
            }
            // Both checks are needed: the attacker must be this chessman and the hit must come
            // through an IUnitCombat addon, so damage from other sources does not poison.
            if (_chessman == attacker && actionCombat != null) {
                ConditionData acutePoisonData = new ConditionData();
                acutePoisonData.name = "AcutePoison";
                acutePoisonData.param = new Dictionary<string, string>();
                acutePoisonData.param["damage"] = damage.ToString();
                target.cm.addCondition(acutePoisonData, _chessman);
            }
        }

        yield return null;
    }

    protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.DidTakeDamage, this);
    }

    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.DidTakeDamage, this);
    }
}
