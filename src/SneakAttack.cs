/*
 * At battle start, while alive, shoots an arrow at one random living enemy and deals damage at the
 * configured power. The target comes from the opposing camp's filtered list. The attack animation
 * plays, an arrow tweens at a fixed speed, and the hit effect and damage follow on arrival. The
 * component can be dispelled and shows no addon icon.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SneakAttack : ChessmanComponent, IBattleStart {

    /// <summary>
    /// Damage power: 1 by default, replaced by the 'power' param and shown in the title and
    /// description.
    /// </summary>
    private float power = 1;

    public override bool canBeDispelled() {
        return true;
    }

    public override string getAddonIconName() {
        return null;
    }

    public override ChessmanComponent.Type getComponentType() {
        return Type.BattleStart;
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_sneak_attack_title").Replace("{num}", power.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_sneak_attack_desc").Replace("{num}", power.ToString());
    }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);

        if (_componentData.param != null && _componentData.param.ContainsKey("power")) {
            power = float.Parse(_componentData.param["power"]);
        }
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        if (_chessman.hp > 0) {
            Chessman target = getTarget();
            if (target != null) {
                GamePlayManager gm = GamePlayManager.instance;
                yield return StartCoroutine(performAnimation(gm, target));
            }
        }
        yield return null;
    }

    protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(Type.BattleStart, this);
    }

    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(Type.BattleStart, this);
    }

    private Chessman getTarget() {
        GamePlayManager gm = GamePlayManager.instance;
        List<Chessman> targets = gm.bf.unitController.getChessmanList(gm.getPlayer(_chessman.camp).againstCamp, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if (targets == null) { return null; }

        // Dead enemies are removed backward so RemoveAt keeps the remaining indices valid.
        for (int i = targets.Count - 1; i >= 0; --i) {
            if (targets[i].hp <= 0) {
                targets.RemoveAt(i);
            }
        }
        if (targets.Count > 0) {
            return targets[Random.Range(0, targets.Count)];
        }
        return null;
    }

    private IEnumerator performAnimation(GamePlayManager gm, Chessman target) {
        Vector3 fromPosition = gm.bf.pointToLocalPosition(_chessman.point);
        Vector3 toPosition = gm.bf.pointToLocalPosition(target.point);
        _chessman.attackingDepth();
        Vector3 offset = _chessman.offsetPointToOffsetVector(fromPosition, toPosition);
        // The attack animation is started without being yielded on; a fixed pause follows instead.
        _chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(offset));
        yield return new WaitForSeconds(0.4667f);

        float speed = 960; // pixel/second
        // Flight time comes from the distance at 960 pixels per second; 480 pixels take 0.5
        // seconds.
        float duration = Vector3.Distance(fromPosition, toPosition) / speed;

        GameObject effectObj = gm.resourcePool.getNextObject("arrow");
        effectObj.placeIn(gm.bf.effectFolder, fromPosition);
        // Rotates the arrow along its path: atan2 in radians converted to degrees, so a straight
        // upward shot gives 90.
        float rad = Mathf.Atan2(toPosition.y - fromPosition.y, toPosition.x - fromPosition.x);
        effectObj.transform.localRotation = Quaternion.Euler(0, 0, rad * (180f / Mathf.PI));

        DCTweenPosition.Begin(effectObj, duration, toPosition);
        yield return new WaitForSeconds(duration);
        // The arrow is hidden on arrival, then the hit effect plays at the target and damage is
        // applied with this chessman as attacker.
        NGUITools.SetActiveSelf(effectObj, false);
        Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
        damageData["power"] = power;

        GameObject fx = gm.resourcePool.getNextObject("hit");
        fx.placeIn(gm.bf.effectFolder, toPosition);
        yield return StartCoroutine(target.takeDamage(_chessman, damageData));
    }
}
