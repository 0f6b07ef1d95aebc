/*
 * Picks a stance when its chessman enters the battlefield alive. After a one-second teleporter
 * effect it becomes Bear if any ally stands nearby, gaining Taunt and extra max hp. Otherwise it
 * becomes Leopard, gaining FirstAttack and extra power. amount sets both bonuses and the numbers
 * in the texts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WildRoar : ChessmanComponent, IDidEnterBattlefield {
    // Variable
    public enum WildRoarType {Bear, Leopard}; // 熊 豹
    /// <summary>
    /// Reads Bear, the enum default, until the first entry chooses a stance.
    /// </summary>
    private WildRoarType wildRoarType;
    private float amount = 1f;
    
    // Method
    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
        if (_componentData.param != null && _componentData.param.ContainsKey("amount")) {
            // Example: a param of "2" makes Bear add 2 max hp and Leopard add 2 power.
            amount = float.Parse(_componentData.param["amount"]);
        }
    }

    public override string getBattleTitle() {
        DCLocalization localization = DCLocalization.instance;
        // Before battle the generic title is used, since the stance is only chosen on entry.
        if (_chessman.inBattle) {
            if (getType() == WildRoarType.Bear) { // 熊 (Taunt/ExtraHp)
                return localization.Get("battleinfo_wild_roar_title_bear").Replace("{num}", amount.ToString());
            } else { // 豹 (FirstAttack/ExtraPower)
                return localization.Get("battleinfo_wild_roar_title_leopard").Replace("{num}", amount.ToString());
            }
        } else {
            return localization.Get("battleinfo_wild_roar_title").Replace("{num}", amount.ToString());
        }
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_wild_roar_desc").Replace("{num}", amount.ToString());
    }

    public override string getAddonIconName() {
        return null;
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        GamePlayManager gm = GamePlayManager.instance;
        Chessman c = e.sender as Chessman;
        if (e.type == ChessmanComponent.Type.DidEnterBattlefield && c == _chessman && _chessman.hp > 0f) {
            // The ally list is taken before the one-second wait, so units that arrive during the
            // wait do not change the choice.
            List<Chessman> nearAllyList = gm.bf.unitController.getNearAllies(_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

            GameObject fx = gm.resourcePool.getNextObject("donut teleporter");
            fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
            yield return new WaitForSeconds(1f);

            // A null or empty list counts as no allies and leads to Leopard.
            if (nearAllyList != null && nearAllyList.Count > 0) {
                setType(WildRoarType.Bear);
            } else {
                setType(WildRoarType.Leopard);
            }

            yield return new WaitForSeconds(0.2f);
        }

        yield return null;
    }

    protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.DidEnterBattlefield, this);
    }

    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.DidEnterBattlefield, this);
    }

    public WildRoarType getType() {
		return wildRoarType;
    }

    private void setType(WildRoarType newType) {
        // All four conditions are built on each call, but only the two for the chosen stance are
        // added; nothing is removed, so conditions from an earlier call stay.
        wildRoarType = newType;
        ConditionData taunt = new ConditionData();
        taunt.name = "Taunt";
        ConditionData extraHp = new ConditionData();
        extraHp.name = "ExtraHp";
        extraHp.param = new Dictionary<string, string>();
        // The bonus is passed as text from amount.ToString, so 1f becomes "1".
        extraHp.param["additionMaxHp"] = amount.ToString();
        ConditionData firstAttack = new ConditionData();
        firstAttack.name = "FirstAttack";
#region FirstAttack        
        ConditionData extraPower = new ConditionData();
        extraPower.name = "ExtraPower";
        extraPower.param = new Dictionary<string, string>();
        extraPower.param["additionPower"] = amount.ToString();

        if (newType == WildRoarType.Bear) {
            _chessman.cm.addCondition(taunt, _chessman);
            _chessman.cm.addCondition(extraHp, _chessman);
        } else { // Leopard
            _chessman.cm.addCondition(firstAttack, _chessman);
            _chessman.cm.addCondition(extraPower, _chessman);
        }
#endregion
    }
}
