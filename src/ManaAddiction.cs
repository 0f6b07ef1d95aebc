/*
 * Makes a living chessman strike one random living enemy at battle end, unless a leader skill
 * event has arrived since activation or the last strike. `onReceiveEvent` routes BattleEnd to
 * `onBattleEnd` and every other event to the virtual `onOtherEvent`, which sets the
 * `hasChangedInTurn` flag. `selectTarget` and the virtual `attack` are shared with subclasses.
 * Subclasses change which event sets the flag and which effects the strike uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ManaAddiction : ChessmanComponent, IBattleEnd {
    /// <summary>
    /// Set by `onOtherEvent` to suppress the next battle-end strike. It is cleared on activation
    /// and after each battle end handled while alive.
    /// </summary>
    protected bool hasChangedInTurn = false;
    protected float power = 1.0f;

    public ManaAddiction() {
    }

    public override string getBattleTitle() {
        DCLocalization loc = DCLocalization.instance;
        return loc.Get("battleinfo_mana_addiction_title").Replace("{num}", power.ToString());
    }

    public override string getBattleDescription() {
        DCLocalization loc = DCLocalization.instance;
        return loc.Get("battleinfo_mana_addiction_desc").Replace("{num}", power.ToString());
    }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
        if (_componentData.param != null && _componentData.param.ContainsKey("power")) {
            power = float.Parse(_componentData.param["power"]);
        }
    }

    protected override void _activate() {
        // Clears the flag so an event seen before deactivation does not carry over into a new
        // activation.
        hasChangedInTurn = false;
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(Type.BattleEnd, this);
        gm.eventCenter.register(Type.OnLeaderSkill, this);
    }

    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(Type.BattleEnd, this);
        gm.eventCenter.unregister(Type.OnLeaderSkill, this);
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        GamePlayManager gm = GamePlayManager.instance;
        // A battle end received while dead falls to the else branch, where `onOtherEvent` ignores
        // it, so the flag is not reset in that case.
        if (e.type == Type.BattleEnd && _chessman.hp > 0.0f) {

            yield return StartCoroutine(onBattleEnd(gm, e));
            // Reset after the strike attempt so the suppression lasts only one turn.
            hasChangedInTurn = false;
        } else {
            yield return StartCoroutine(onOtherEvent(gm, e));
        }
        yield return null;
    }

    protected IEnumerator onBattleEnd(GamePlayManager gm, GPEvent e) {
        if (!hasChangedInTurn) {

            Chessman target = selectTarget(gm);
            if (target != null) {
                yield return StartCoroutine(attack(gm, target));
            }
        }
        yield return null;
    }

    protected virtual IEnumerator onOtherEvent(GamePlayManager gm, GPEvent e) {
        if (e.type == Type.OnLeaderSkill) {
            hasChangedInTurn = true;
        }
        yield return null;
    }

    protected Chessman selectTarget(GamePlayManager gm) {
        // Targets come from the opposing camp of this chessman's player.
        DCPlayer.Camp againstCamp = gm.getPlayer(_chessman.camp).againstCamp;

        List<Chessman> allise = gm.bf.unitController.getChessmanList(againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if (allise == null) {
            return null;
        }
        // Iterates backwards so removing dead units does not skip entries; if all enemies are
        // dead, null is returned and no attack happens.
        for (int i = allise.Count - 1; i >= 0; i -= 1) {
            if (allise[i].hp <= 0.0f) {
                allise.RemoveAt(i);
            }
        }
        if (allise.Count == 0) {
            return null;
        }
        return allise[UnityEngine.Random.Range(0, allise.Count)];
    }

    protected virtual IEnumerator attack(GamePlayManager gm, Chessman target) {
        Vector3 fromPosition = gm.bf.pointToLocalPosition(_chessman.point, 0.0f);
        Vector3 toPosition = gm.bf.pointToLocalPosition(target.point, 0.0f);

        GameObject preFx = gm.resourcePool.getNextObject("ground burst01");
        preFx.placeIn(gm.bf.effectFolder, fromPosition);
        yield return new UnityEngine.WaitForSeconds(0.7f);

        GameObject fx = gm.resourcePool.getNextObject("sonic");
        fx.placeIn(gm.bf.effectFolder, fromPosition);
        // Orients the projectile along the line between the two cells, with `Vector3.back` as the
        // up direction.
        fx.transform.localRotation = Quaternion.LookRotation(fromPosition - toPosition, Vector3.back);
        float speed = 720.0f;
        // At 720 units per second, a 360-unit shot takes 0.5 seconds before the hit effect and
        // damage.
        float duration = Vector3.Distance(fromPosition, toPosition) / speed;
        DCTweenPosition.Begin(fx, duration, toPosition);

        yield return new UnityEngine.WaitForSeconds(duration);
        fx.GetComponent<ParticleSystem>().Stop();
        preFx.GetComponent<ParticleSystem>().Stop();
        GameObject hitFx = gm.resourcePool.getNextObject("hit");
        hitFx.placeIn(gm.bf.effectFolder, toPosition);

        Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
        damageData["power"] = power;
        // The damage coroutine is awaited, so the battle-end handler finishes only after damage
        // resolves.
        yield return StartCoroutine(target.takeDamage(_chessman, damageData));
    }
}
