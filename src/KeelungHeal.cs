/*
 * Replaces the inherited firestorm's battle-end behaviour with a heal. Up to `healNum` randomly
 * chosen living, injured allies are restored to full HP. When the inherited `isTargetInGraveyard`
 * flag is set, up to `newHealNum` allies are healed instead. Both counts come from component
 * parameters and fill the description, alongside a formatted tag string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KeelungHeal : KeelungFirestorm {
    int healNum = 1;
    int newHealNum = 2;

    public KeelungHeal() {
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_keelung_heal_title");
    }

    public override string getBattleDescription() {
        DCLocalization loc = DCLocalization.instance;
        string tag = string.Format(loc.Get("tag_format"), loc.Get("tag_rainy_keelung_lead_actor"));
        return loc.Get("battleinfo_keelung_heal_desc").Replace("{tag_rainy_keelung_lead_actor}", tag).Replace("{num}", healNum.ToString()).Replace("{newNum}", newHealNum.ToString());
    }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
        if (_componentData.param != null) {
            Dictionary<string, string> param = _componentData.param;
            if (param.ContainsKey("healNum")) {
                healNum = int.Parse(param["healNum"]);
            }
            if (param.ContainsKey("newHealNum")) {
                newHealNum = int.Parse(param["newHealNum"]);
            }
        }
    }

    protected override IEnumerator onBattleEnd(GPEvent e) {
        GamePlayManager gm = GamePlayManager.instance;
        List<Chessman> targets = getHealingTargets(gm);
        // With no eligible ally, no animation or effect plays.
        if (targets.Count > 0) {
            yield return StartCoroutine(performHeal(gm, targets));
        }
        yield return null;
    }

    List<Chessman> getHealingTargets(GamePlayManager gm) {
        List<Chessman> result = new List<Chessman>();
        List<Chessman> allise = gm.bf.unitController.getChessmanList(_chessman.camp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if (allise == null) {
            return result;
        }
        // Iterates backwards so `RemoveAt` does not shift the indices still to be checked.
        for (int i = allise.Count - 1; i >= 0; i -= 1) {
            // Dead units and units already at full HP are excluded; HP is compared for exact
            // equality with `maxHp`.
            if (allise[i].hp <= 0.0f || allise[i].maxHp == allise[i].hp) {
                allise.RemoveAt(i);
            }
        }
        // Picks without replacement until the count runs out or no candidates remain. For example,
        // with `healNum` 1 and three injured allies, exactly one is chosen.
        for (int life = isTargetInGraveyard ? newHealNum : healNum; life > 0 && allise.Count > 0; life -= 1) {
            int index = UnityEngine.Random.Range(0, allise.Count);
            result.Add(allise[index]);
            allise.RemoveAt(index);
        }
        return result;
    }

    IEnumerator performHeal(GamePlayManager gm, List<Chessman> targets) {
        _chessman.attackingDepth();
        yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero), false));
        GameObject fx = gm.resourcePool.getNextObject("heal01");
        fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
        yield return new UnityEngine.WaitForSeconds(0.95f);
        for (int i = 0; i < targets.Count; i += 1) {
            // The delta is read before HP is set to max, so the popup shows how much was actually
            // restored, e.g. 7 for a unit at 3/10.
            float delta = targets[i].maxHp - targets[i].hp;
            targets[i].hp = targets[i].maxHp;
            GamePlayNumber number = gm.prefabCenter.getNextNumber(GamePlayNumber.Style.Heal);
            number.transform.localPosition = gm.bf.pointToLocalPosition(targets[i].point, 0.0f);
            number.label.text = delta.ToString();
            number.jump();
        }
        fx.GetComponent<ParticleSystem>().Stop();
        _chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
    }
}
