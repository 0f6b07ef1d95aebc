/*
 * Hurts its own chessman when that chessman enters the battlefield alive. woundTarget circles a
 * fireball around the unit and then hides it. It then fires an explosion and calls takeDamage on
 * the same chessman, using default damage data whose power is replaced by the damage parameter,
 * which defaults to 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Wounded : ChessmanComponent, IDidEnterBattlefield {
    // Variable
    private float damage = 1f;

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
        if (_componentData.param != null && _componentData.param.ContainsKey("damage")) {
            damage = float.Parse(_componentData.param["damage"]);
        }
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_wounded_title").Replace("{num}", damage.ToString());
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_wounded_desc").Replace("{num}", damage.ToString());
    }

    public override string getAddonIconName() {
        return null;
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        GamePlayManager gm = GamePlayManager.instance;
        Chessman c = e.sender as Chessman;
        if (e.type == ChessmanComponent.Type.DidEnterBattlefield && c == _chessman && _chessman.hp > 0f) {
            // The target passed is _chessman itself, so the unit is both the source and the
            // victim.
            yield return StartCoroutine(woundTarget(gm, _chessman));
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

    private IEnumerator woundTarget(GamePlayManager gm, Chessman target) {
        Vector3 targetPosition = gm.bf.pointToLocalPosition(target.point);
        GameObject ball = gm.resourcePool.getNextObject("fireball");
        float rotatingDuration = 1f;
        float rotatingSpeed = 800f;
        float deltaYOfPosition = 40f;
        // The ball is placed in local space but turned around this world-space position, so it
        // orbits the unit itself.
        Vector3 centerPoint = target.transform.position;
        
        ball.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        // Starts 40 units above the unit's local position.
        ball.placeIn(gm.bf.effectFolder, new Vector3(targetPosition.x, targetPosition.y + deltaYOfPosition, 0f));
        // At 800 degrees per second for 1 second, the ball sweeps about 800 degrees, a little over
        // two turns.
        yield return StartCoroutine(rotateFlame(ball, centerPoint, rotatingSpeed, rotatingDuration));
        
        ball.placeIn(gm.bf.effectFolder, targetPosition);
        // Clearing the particles and deactivating the ball hides it before the explosion appears
        // at the unit.
        ball.GetComponent<ParticleSystem>().Clear(true);
        NGUITools.SetActiveSelf(ball, false);
        
        System.Collections.Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
        // Overwrites the default power so the hit deals exactly the configured damage, which is 1
        // by default.
        damageData["power"] = damage;

        explosionAnimation(gm, targetPosition);
        yield return StartCoroutine(target.takeDamage(_chessman, damageData));
    }

    private IEnumerator rotateFlame(GameObject flameObject, Vector3 centerPoint, float speed, float duration) {
        float currentSecond = 0f;
        while (true) {
            currentSecond += Time.deltaTime;
            // The frame that reaches duration ends the loop without rotating, so the last partial
            // step is skipped.
            if (currentSecond >= duration) { break; }
            
            flameObject.transform.RotateAround(centerPoint, Vector3.back, Time.deltaTime * speed);
            yield return null;
        }
    }

    private void explosionAnimation(GamePlayManager gm, Vector3 targetPosition) {
        GameObject explosion = gm.resourcePool.getNextObject("small explosion");
        explosion.placeIn(gm.bf.effectFolder, targetPosition);
    }
}
