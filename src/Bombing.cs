/*
 * At battle start, a living chessman fires `amount` shells at random board cells that are not next
 * to it. `onReceiveEvent` starts `performShotBombs`, which launches one shell per second and
 * starts a separate `performHitFlow` for each. Each hit flow waits for its shell to land, then
 * damages the unit on the landing cell at once and its neighbours 0.3 seconds later. `amount` and
 * `damage` come from component parameters and fill the localized title and description.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Bombing : ChessmanComponent, IBattleStart {
    int amount = 3;
    float damage = 1.0f;

    public Bombing() {
    }

    public override string getBattleTitle() {
        DCLocalization loc = DCLocalization.instance;
        return loc.Get("battleinfo_bombing_title").Replace("{num}", amount.ToString());
    }

    public override string getBattleDescription() {
        DCLocalization loc = DCLocalization.instance;
        return loc.Get("battleinfo_bombing_desc").Replace("{num}", amount.ToString()).Replace("{damage}", damage.ToString());
    }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
        if (_componentData.param != null) {
            if (_componentData.param.ContainsKey("amount")) {
                amount = int.Parse(_componentData.param["amount"]);
            }
            if (_componentData.param.ContainsKey("damage")) {
                damage = float.Parse(_componentData.param["damage"]);
            }
        }
    }

    protected override void _activate() {
        GamePlayManager.instance.eventCenter.register(Type.BattleStart, this);
    }

    protected override void _deactivate() {
        GamePlayManager.instance.eventCenter.unregister(Type.BattleStart, this);
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        // Dead chessmen skip the bombardment, though the handler still completes normally.
        if (_chessman.hp > 0.0f) {
            GamePlayManager gm = GamePlayManager.instance;
            yield return StartCoroutine(performShotBombs(gm));
        }
        yield return null;
    }

    IEnumerator performShotBombs(GamePlayManager gm) {
        List<Vector3> validPoints = getValidPoints(gm, _chessman.point);
        int count = 0;
        WaitForSeconds delay = new WaitForSeconds(1.0f);
        Vector3 fromPosition = gm.bf.pointToLocalPosition(_chessman.point);
        float speed = 480.0f;
        float duration = 0.5f;
        // The target is drawn with replacement, so two shells can land on the same cell.
        while (count < amount) {
            Vector3 toPoint = validPoints[Random.Range(0, validPoints.Count)];
            Vector3 toPosition = gm.bf.pointToLocalPosition(toPoint);
            // Flight time grows with distance at 480 local units per second, so a shell travelling
            // 240 units flies for 0.5 seconds.
            duration = Vector3.Distance(fromPosition, toPosition) / speed;

            GameObject shell = gm.resourcePool.getNextObject("shell");
            shell.placeIn(gm.bf.effectFolder, fromPosition);
            shell.transform.localScale = Vector3.one * 0.3f;
            TweenScale tweenScale = DCTweenScale.Begin(shell, duration, Vector3.one);
            // The scale curve goes 0.3 to 1 at mid-flight and back to 0.3 at landing, which makes
            // the shell appear to arc toward the camera and down again.
            tweenScale.animationCurve = new AnimationCurve(new Keyframe(0f, 0.3f, 1f, 1f), new Keyframe(0.5f, 1f, 0f, 0f), new Keyframe(1f, 0.3f, -1.5f, -1f));
            DCTweenPosition.Begin(shell, duration, toPosition);
            // Started without a yield, so several shells can be in flight while the next one
            // launches.
            StartCoroutine(performHitFlow(gm, toPoint, toPosition, shell, duration));
            yield return delay;
            count += 1;
        }
        // `duration` holds the last shell's flight time, so the coroutine ends only after that
        // shell has landed.
        yield return new WaitForSeconds(duration);
    }

    /// <summary>
    /// Scans a fixed 5x5 grid and keeps every cell more than one step from `fromPoint` on x or y.
    /// From the centre (2,2) it drops the 3x3 block and returns 16 cells. From the corner (0,0) it
    /// drops 4 cells and returns 21.
    /// </summary>
    public static List<Vector3> getValidPoints(GamePlayManager gm, Vector3 fromPoint) {
        List<Vector3> result = new List<Vector3>(25);
        for (int x = 0; x < 5; x += 1) {
            for (int y = 0; y < 5; y += 1) {
                if (Mathf.Abs(fromPoint.x - x) > 1 || Mathf.Abs(fromPoint.y - y) > 1) {
                    result.Add(new Vector3(x, y));
                }
            }
        }
        return result;
    }

    IEnumerator performHitFlow(GamePlayManager gm, Vector3 toPoint, Vector3 toPosition, GameObject bomb, float duration) {
        yield return new WaitForSeconds(duration);
        NGUITools.SetActiveSelf(bomb, false);
        GameObject fx = gm.resourcePool.getNextObject("landing03");
        fx.placeIn(gm.bf.effectFolder, toPosition);

        Chessman firstTarget = null;
        gm.bf.unitController.tryGetChessman(toPoint, out firstTarget);
        // Neighbours are looked up with the ImmuneLeaderSkill filter level.
        List<Chessman> nearList = gm.bf.unitController.getNearChessman(toPoint, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);

        if (firstTarget != null) {
            hitTarget(gm, firstTarget, toPosition);
        }
        // The 0.3-second pause separates the direct hit from the splash hits on neighbours.
        yield return new WaitForSeconds(0.3f);
        for (int i = 0; i < nearList.Count; i += 1) {
            hitTarget(gm, nearList[i], toPosition);
        }
        yield return new WaitForSeconds(1.0f);
    }

    void hitTarget(GamePlayManager gm, Chessman target, Vector3 fromPosition) {
        Hashtable damageData = gm.eventCenter.getDefaultDamageData(_chessman, this, target);
        damageData["power"] = damage;
        // Damage coroutines are started but not awaited, so every hit in one landing resolves
        // concurrently.
        StartCoroutine(target.takeDamage(fromPosition, damageData));
    }
}
