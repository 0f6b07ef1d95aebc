using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses ManaAddiction's battle-end strike, but suppresses it for the turn when this chessman
/// itself took part in unit combat, instead of when a leader skill is used. It registers for
/// UnitCombat in place of OnLeaderSkill. Its strike uses fire effects and has no projectile
/// rotation, with the same 0.7-second charge, 720-units-per-second travel and `power` damage. Its
/// title and description use their own localization keys.
/// </summary>
public class MassacreAddiction : ManaAddiction {

    public MassacreAddiction() {
    }

    public override string getBattleTitle() {
        DCLocalization loc = DCLocalization.instance;
        return loc.Get("battleinfo_massacre_addiction_title").Replace("{num}", power.ToString());
    }

    public override string getBattleDescription() {
        DCLocalization loc = DCLocalization.instance;
        return loc.Get("battleinfo_massacre_addiction_desc").Replace("{num}", power.ToString());
    }

    protected override void _activate() {
        // Repeats the base activation reset because this override does not call the base version.
        hasChangedInTurn = false;
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(Type.BattleEnd, this);
        gm.eventCenter.register(Type.UnitCombat, this);
    }

    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(Type.BattleEnd, this);
        gm.eventCenter.unregister(Type.UnitCombat, this);
    }

    protected override IEnumerator onOtherEvent(GamePlayManager gm, GPEvent e) {
        if (e.type == Type.UnitCombat) {
            // The combat event's sender is treated as a component; the owning chessman is compared
            // with this one, so combat between other units leaves the flag unchanged.
            ChessmanComponent comp = e.sender as ChessmanComponent;
            Chessman c = comp.getChessman();
            if (c == _chessman) {
                hasChangedInTurn = true;
            }
        }
    yield return null;
    }

    protected override IEnumerator attack(GamePlayManager gm, Chessman target) {
        Vector3 fromPosition = gm.bf.pointToLocalPosition(_chessman.point, 0.0f);
        Vector3 toPosition = gm.bf.pointToLocalPosition(target.point, 0.0f);

        GameObject preFx = gm.resourcePool.getNextObject("fire circle 01");
        preFx.placeIn(gm.bf.effectFolder, fromPosition);
        yield return new UnityEngine.WaitForSeconds(0.7f);

        GameObject fx = gm.resourcePool.getNextObject("fireball ps");
        fx.placeIn(gm.bf.effectFolder, fromPosition);
        float speed = 720.0f;
        // Travel time scales with distance, e.g. 720 units gives 1 second of flight before the
        // hit.
        float duration = Vector3.Distance(fromPosition, toPosition) / speed;
        DCTweenPosition.Begin(fx, duration, toPosition);

        yield return new UnityEngine.WaitForSeconds(duration);
        fx.GetComponent<ParticleSystem>().Stop();
        preFx.GetComponent<ParticleSystem>().Stop();
        GameObject hitFx = gm.resourcePool.getNextObject("fire puff sharp 01");
        hitFx.placeIn(gm.bf.effectFolder, toPosition);

        Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
        damageData["power"] = power;
        yield return StartCoroutine(target.takeDamage(_chessman, damageData));
    }
}
