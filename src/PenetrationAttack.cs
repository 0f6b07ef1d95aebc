/*
 * Ranged combat component that strikes every enemy along one straight grid line from its chessman.
 * onAdd reads an optional range, clamped to 1..4, and an effect, "hit" or "lightning"; _activate
 * registers it for UnitCombat events, and onReceiveEvent runs _chessman.combatFlow only for events
 * it sent itself. getActionArea and getTargetList find enemies on the four axis lines,
 * getCombatTargetList picks one line, getDamageData builds one entry per target in the same order,
 * and continueAction plays the effect while applying that damage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PenetrationAttack : ChessmanComponent, IUnitCombat {
    /// <summary>
    /// willActionDelay reports attackReadyTime; continueAction then waits attackTouchTime -
    /// attackReadyTime, 0.1333 s, so the two delays sum to attackTouchTime.
    /// </summary>
    private float attackReadyTime = 0.3334f;
    private float attackTouchTime = 0.4667f;
    /// <summary>
    /// Cells reached per direction; maxRange 4 equals the length of each _area row, so clamping
    /// into minRange..maxRange keeps every _area[d][i] index valid.
    /// </summary>
    private int range = 2;
    private int minRange = 1;
    private int maxRange = 4;
    private string effect = "hit";

    public PenetrationAttack() {}

    public override bool canBeDispelled() {
        return false;
    }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);

        // Read param
        ChessmanComponentData componentData = data as ChessmanComponentData;
        // data must be a ChessmanComponentData because it is dereferenced unchecked; a null param
        // dictionary keeps all defaults.
        Dictionary<string, string> param = componentData.param;

        if (param != null) {
            if (param.ContainsKey("range")) {
                // int.Parse throws on non-numeric text; out-of-range values are warned about and
                // clamped, e.g. "7" becomes 4 and "0" becomes 1.
                range = int.Parse(param["range"]);
                if (range < minRange || range > maxRange) {
                    Debug.LogWarning("[PenetrationAttack][onAdd] Incorrect range: " + range);
                    range = Mathf.Clamp(range, minRange, maxRange);
                }
            }

            // A missing or empty effect keeps the default; any name other than the two supported
            // ones becomes "hit".
            if (param.ContainsKey("effect") && !string.IsNullOrEmpty(param["effect"])) {
                effect = param["effect"];
                if (effect != "hit" && effect != "lightning") {
                    Debug.LogWarning("[PenetrationAttack][onAdd] Not supported effect: " + effect);
                    effect = "hit";
                }
            }
        }
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        if (!e.sender.Equals(this)) {
            yield break;
        }

        // Attack
        if (_chessman.power > 0f) {
            // Combat runs only with power above zero; otherwise the coroutine just yields one
            // frame.
            yield return StartCoroutine(_chessman.combatFlow(this, e.data));
        } else {
            yield return null;
        }
    }

    #region IUnitCombat implement

    /// <summary>
    /// For each of the four _area directions, takes the first range cells out from fromPoint and
    /// drops those gm.bf.isOutside reports; e.g. range 2 from (3,3) gives at most
    /// (4,3),(5,3),(3,4),(3,5),(2,3),(1,3),(3,2),(3,1). range must be 1..4 to stay inside the _area
    /// rows.
    /// </summary>
    public static List<Vector3> getActionArea(Vector3 fromPoint, int range) {
        GamePlayManager gm = GamePlayManager.instance;
        List<Vector3> areaList = new List<Vector3>(range * 4);

        // Select by continue way
        Vector3 point;
        for (int i = 0; i < 4; i++) {
            for (int realRange = 0; realRange < range; realRange++) {
                point = fromPoint + _area[i][realRange];
                if (!gm.bf.isOutside(point)) {
                    areaList.Add(point);
                }
            }
        }

        return areaList;
    }

    public int getRange() {
        return range;
    }

    public List<Vector3> getActionArea(Vector3 fromPoint) {
        return getActionArea(fromPoint, range);
    }

    /// <summary>
    /// Probes each action-area cell with the ImmuneLeaderSkill filter and keeps occupants whose
    /// camp _chessman.cm.isEnemy accepts, so targets come direction by direction, nearest first.
    /// </summary>
    public List<Chessman> getTargetList(Hashtable combatData) {
        GamePlayManager gm = GamePlayManager.instance;
        List<Vector3> areaList = getActionArea(_chessman.point);
        List<Chessman> targetList = new List<Chessman>(areaList.Count);

        for (int i = 0, count = areaList.Count; i < count; i++) {
            Chessman testee;
            if (gm.bf.unitController.tryGetChessman(areaList[i], out testee, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill)) {
                if (_chessman.cm.isEnemy(testee.camp)) {
                    targetList.Add(testee);
                }
            }
        }

        return targetList;
    }

    /// <summary>
    /// Collects each target's direction once, dropping zero or diagonal offsets, then picks one at
    /// random; null means no target lay on an axis line.
    /// </summary>
    public List<Chessman> getCombatTargetList(List<Chessman> targetList) {
        // Get directions
        List<int> directionList = new List<int>();
        for (int i = 0, count = targetList.Count; i < count; i++) {
            int direction = offsetToDirection(targetList[i].point - _chessman.point);
            if (direction >= 0 && !directionList.Contains(direction)) {
                directionList.Add(direction);
            }
        }

        if (directionList.Count == 0) {
            return null;
        }

        // Random select direction then select combat target list
        int selectedDirection = directionList[Random.Range(0, directionList.Count)];
        GamePlayManager gm = GamePlayManager.instance;
        List<Chessman> combatTargetList = new List<Chessman>(range);

        Vector3 point;
        Chessman testee;
        // Rescans the chosen line from the nearest cell outward, so the result holds every enemy
        // on it within range, nearest first; runActionWithHitEffect relies on this order to match
        // targets to cells. E.g. enemies 1 and 2 cells east with range 2 give both, in that order.
        for (int i = 0; i < range; i++) {
            point = _area[selectedDirection][i] + _chessman.point;
            if (gm.bf.unitController.tryGetChessman(point, out testee, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill)) {
                if (_chessman.cm.isEnemy(testee.camp)) {
                    combatTargetList.Add(testee);
                }
            }
        }

        return combatTargetList;
    }

    /// <summary>
    /// Counters only an enemy on an axis line within range: with range 2, an attacker at offset
    /// (0,3) has magnitude 3 and gets null, while one at (0,2) does not.
    /// </summary>
    public List<Chessman> getCounterTargetList(Chessman attacker) {
        if (!_chessman.cm.isEnemy(attacker.camp)) {
            return null;
        }

        Vector3 offset = attacker.point - _chessman.point;
        int direction = offsetToDirection(offset);
        if (direction == -1 || offset.magnitude > range) {
            return null;
        }

        GamePlayManager gm = GamePlayManager.instance;
        List<Chessman> combatTargetList = new List<Chessman>(range);

        Vector3 point;
        Chessman testee;
        // The counter strikes every enemy on the attacker's line up to range, nearest first, so
        // the attacker need not be the first entry.
        for (int i = 0; i < range; i++) {
            point = _chessman.point + _area[direction][i];
            if (gm.bf.unitController.tryGetChessman(point, out testee, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill)) {
                if (_chessman.cm.isEnemy(testee.camp)) {
                    combatTargetList.Add(testee);
                }
            }
        }

        return combatTargetList;
    }

    /// <summary>
    /// One damage Hashtable per target, at the same index as combatTargetList, with "power"
    /// overwritten by the chessman's current power; the effect helpers pair attackData[i] with
    /// combatTargetList[i].
    /// </summary>
    public List<Hashtable> getDamageData(List<Chessman> combatTargetList) {
        // Calculate damage data
        GamePlayManager gm = GamePlayManager.instance;
        List<Hashtable> damageDataList = new List<Hashtable>(combatTargetList.Count);

        for (int i = 0, count = combatTargetList.Count; i < count; i++) {
            Hashtable data = gm.eventCenter.getDefaultDamageData(_chessman, this, combatTargetList[i]);
            data["power"] = _chessman.power;
            damageDataList.Add(data);
        }

        return damageDataList;
    }

    public IEnumerator continueAction(List<Chessman> combatTargetList, List<Hashtable> attackData) {
        GamePlayManager gm = GamePlayManager.instance;

        yield return new WaitForSeconds(attackTouchTime - attackReadyTime);

        if (combatTargetList == null || combatTargetList.Count == 0) {
            Debug.LogError("[PenetrationAttack][continueAction] No combat target");
            yield break;
        }

        if (effect == "hit") {
            yield return StartCoroutine(runActionWithHitEffect(gm, combatTargetList, attackData));
        } else if (effect == "lightning") {
            yield return StartCoroutine(runActionWithLightning(gm, combatTargetList, attackData));
        } else {
            Debug.LogError("[PenetrationAttack][continueAction] Incorrect effect: " + effect);
            yield break;
        }

        yield return null;
    }

    /// <summary>
    /// Faces toward the first target's normalized offset, so the list must be non-empty.
    /// </summary>
    public void startActionAnimation(List<Chessman> combatTargetList) {
        _chessman.attackingDepth();
        Vector3 offset = combatTargetList[0].point - _chessman.point;
        _chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(offset.normalized), null, true);
    }

    public void pauseActionAnimation() {
        _chessman.pauseSpriteFolderAnimation();
    }

    public void resumeActionAnimation() {
        _chessman.resumeSpriteFolderAnimation();
    }

    public void stopActionAnimation() {
        _chessman.revertSpriteFolder();
    }
    public bool isCounterCombat() {
        return true;
    }

    public bool isAttackCombat() {
        return true;
    }

    public float willActionDelay() {
        return attackReadyTime;
    }

    #endregion


    #region Private method

    protected override void _activate() {
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.UnitCombat, this);
    }

    protected override void _deactivate() {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.UnitCombat, this);
    }

    /// <summary>
    /// Walks range cells along the first target's direction, placing a "hit" effect on each and
    /// pausing 0.2 s per cell, and stops at the first cell gm.bf.isOutside reports. Damage starts,
    /// not awaited, when a cell equals combatTargetList[targetIndex], so the list must be nearest
    /// first on that line; e.g. range 3 with enemies at +1 and +3 starts damage at 0 s and 0.4 s,
    /// while cell +2 only shows the effect.
    /// </summary>
    private IEnumerator runActionWithHitEffect(GamePlayManager gm, List<Chessman> combatTargetList, List<Hashtable> attackData) {
        int direction = offsetToDirection(combatTargetList[0].point - _chessman.point);
        int i = 0;
        int count = range;
        int targetIndex = 0;
        while (i < count) {
            Vector3 p = _area[direction][i] + _chessman.point;
            if (gm.bf.isOutside(p)) {
                break;
            }

            // Fire
            GameObject fx = gm.resourcePool.getNextObject("hit");
            fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(p, 0f));

            // Damage
            if (targetIndex < combatTargetList.Count) {
                if (combatTargetList[targetIndex].point.Equals(p)) {
                    StartCoroutine(combatTargetList[targetIndex].takeDamage(_chessman, attackData[targetIndex]));
                    targetIndex++;
                }
            }

            yield return new WaitForSeconds(0.2f);
            i++;
        }

        // Ends only after the last target's animation and then the attacker's have been waited
        // for.
        yield return StartCoroutine(waitForAnimation(combatTargetList[combatTargetList.Count - 1].spriteFolder.GetComponent<Animation>()));
        yield return StartCoroutine(waitForAnimation(_chessman.spriteFolder.GetComponent<Animation>()));
    }

    /// <summary>
    /// Spawns one "electricity bolt" at the attacker's cell with z -10, turned toward the first
    /// target's direction, then starts each target's damage 0.1 s apart in list order without
    /// awaiting them.
    /// </summary>
    private IEnumerator runActionWithLightning(GamePlayManager gm, List<Chessman> combatTargetList, List<Hashtable> attackData) {
        int direction = offsetToDirection(combatTargetList[0].point - _chessman.point);

        // Hit
        GameObject fx = gm.resourcePool.getNextObject("electricity bolt");
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(_chessman.point, -10f));

        // The X angle is 90 degrees times the direction index: 0 for +x, 90 for +y, 180 for -x,
        // 270 for -y; any other value uses the +x rotation.
        switch (direction) {
        case 1:
            fx.transform.localRotation = Quaternion.Euler(90f, 270f, 0f);
            break;

        case 2:
            fx.transform.localRotation = Quaternion.Euler(180f, 270f, 0f);
            break;

        case 3:
            fx.transform.localRotation = Quaternion.Euler(270f, 270f, 0f);
            break;

        case 0:
        default:
            fx.transform.localRotation = Quaternion.Euler(0f, 270f, 0f);
            break;
        }

        // Damage
        int i = 0;
        int count = combatTargetList.Count;

        while (i < count) {
            StartCoroutine(combatTargetList[i].takeDamage(_chessman, attackData[i]));
            yield return new WaitForSeconds(0.1f);
            i++;
        }

        yield return StartCoroutine(waitForAnimation(combatTargetList[combatTargetList.Count - 1].spriteFolder.GetComponent<Animation>()));
        yield return StartCoroutine(_chessman.waitForAnimation(_chessman.spriteFolder.GetComponent<Animation>()));
    }

    /// <summary>
    /// Returns the _area row for an axis offset: 0 for +x, 1 for +y, 2 for -x, 3 for -y, and -1 for
    /// a zero or diagonal offset; only the sign counts, e.g. (0,-2) gives 3 and (1,1) gives -1.
    /// </summary>
    private int offsetToDirection(Vector3 offset) {
        if (offset.x == 0 && offset.y == 0) {
            return -1;
        }
        if (offset.x != 0 && offset.y != 0) {
            return -1;
        }

        if (offset.x > 0) {
            return 0;
        } else if (offset.x < 0) {
            return 2;
        } else if (offset.y > 0) {
            return 1;
        } else if (offset.y < 0) {
            return 3;
        } else {
            Debug.LogError("[PenetrationAttack][offsetToDirection] Incorrect offset. " + offset);
            return 0;
        }
    }

    #endregion


    #region Private data

    /// <summary>
    /// Row d holds the offsets for direction d from offsetToDirection; column i is the cell i+1
    /// steps away, up to 4.
    /// </summary>
    private static Vector3[][] _area = new Vector3[][] {
        new Vector3[] { new Vector3(1f, 0f), new Vector3(2f, 0f), new Vector3(3f, 0f), new Vector3(4f, 0f) },
        new Vector3[] { new Vector3(0f, 1f), new Vector3(0f, 2f), new Vector3(0f, 3f), new Vector3(0f, 4f) },
        new Vector3[] { new Vector3(-1f, 0f), new Vector3(-2f, 0f), new Vector3(-3f, 0f), new Vector3(-4f, 0f) },
        new Vector3[] { new Vector3(0f, -1f), new Vector3(0f, -2f), new Vector3(0f, -3f), new Vector3(0f, -4f) }
    };

    #endregion
}
