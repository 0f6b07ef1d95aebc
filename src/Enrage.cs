/*
 * Gives its chessman bonus power the first time it is hurt hard enough. Each DidTakeDamage on its
 * own chessman adds the power and critical amounts from the event. When they reach 1, the red
 * Enrage effect is shown, and an ExtraPower condition worth amount is added only once per
 * activation. _activate resets the running total, and _deactivate drops the effect when the bonus
 * was granted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enrage : ChessmanComponent, IDidTakeDamage {
    // Variable
    private float sum = 0;
    private float amount = 1f;
    private Color effectColor = new Color(1f, 0f, 0f, 0.3f);

    // Method
    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_enrage_title").Replace("{num}", amount.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_enrage_desc").Replace("{num}", amount.ToString());
    }

    public override string getAddonIconName() {
        return "state enrage";
    }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
        if (_componentData.param != null && _componentData.param.ContainsKey("amount")) {
            amount = float.Parse(_componentData.param["amount"]);
        }
    }
    
    public override IEnumerator onReceiveEvent(GPEvent e) {
        Chessman who = e.sender as Chessman;
        if(!who.Equals(_chessman)) { yield break; }

        float totalDamage = 0f;
        if (e.data.Contains("power")) {
            totalDamage += (float)e.data["power"];
        }
        if (e.data.Contains("critical")) {
            totalDamage += (float)e.data["critical"];
        }
        // Example: power 0.5 plus critical 0.5 gives 1 and triggers, while power 0.5 alone does
        // not; the effect is added again on each qualifying hit.
        if (totalDamage >= 1f) {
            _chessman.addEffect("Enrage", effectColor);
            
            // sum holds the power already granted since the last activation; while it is zero the
            // bonus is still pending, so ExtraPower is added just once.
            if (sum == 0f) {
                ConditionData extraPowerData = new ConditionData();
                extraPowerData.name = "ExtraPower";
                extraPowerData.param = new Dictionary<string, string>();
                extraPowerData.param["additionPower"] = amount.ToString();
                _chessman.cm.addCondition(extraPowerData, _chessman);
                sum += amount;
            }
        }
    }

    protected override void _activate() {
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.DidTakeDamage, this);
        sum = 0;
    }

    protected override void _deactivate() {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.DidTakeDamage, this);
        // sum is above zero only after the bonus was granted, and by then the effect has been
        // added.
        if (sum > 0) {
            _chessman.removeEffect("Enrage");
        }
    }
}
