/*
 * Ranged combat component that attacks one enemy inside a square area around its chessman with a
 * projectile effect. onAdd reads an optional range clamped to 1..4 and an effect from a fixed
 * list, and _activate registers it for UnitCombat events that onReceiveEvent handles only when it
 * sent them. getTargetList finds enemies in the square, getCombatTargetList picks one at random,
 * getDamageData builds its damage entry, and continueAction flies the projectile, then either hits
 * the target or, when the chessman's diffusion power is above zero, spreads further damage to
 * units near it. Counters answer only the attacker itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RemoteAttack : ChessmanComponent, IUnitCombat {
    private float attackReadyTime = 0.3334f;
    private float attackTouchTime = 0.4667f;
    private int range = 2;
    private int minRange = 1;
    private int maxRange = 4;
    /// <summary>
    /// Default effect; an unsupported name read from param falls back to "arrow" instead.
    /// </summary>
    private string effect = "fireball";

    public RemoteAttack() {}

    public override bool canBeDispelled() {
        return false;
    }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);

        // Read param
        ChessmanComponentData componentData = data as ChessmanComponentData;
        Dictionary<string, string> param = componentData.param;

        if (param != null) {
            if (param.ContainsKey("range")) {
                // int.Parse throws on non-numeric text; e.g. "9" is warned about and clamped to 4.
                range = int.Parse(param["range"]);
                if (range < minRange || range > maxRange) {
                    Debug.LogWarning("[RemoteAttack][onAdd] Incorrect range: " + range);
                    range = Mathf.Clamp(range, minRange, maxRange);
                }
            }

            if (param.ContainsKey("effect") && !string.IsNullOrEmpty(param["effect"])) {
                effect = param["effect"];
                // performProjection has a branch for every listed name except "arrow", which, like
                // any unmatched name, takes its final else.
                string[] supportedEffectList = new string[] { "fireball", "big fireball", "sprite ball", "arrow", "rock", "shell", "iceball", "light ball", "pink", "lightning" };
                if (System.Array.IndexOf(supportedEffectList, effect) < 0) {
                    Debug.LogWarning("[RemoteAttack][onAdd] Not supported effect: " + effect);
                    effect = "arrow";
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
            yield return StartCoroutine(_chessman.combatFlow(this, e.data));
        } else {
            yield return null;
        }
    }

    #region IUnitCombat implement

    /// <summary>
    /// Returns every cell of the (2*range+1)-wide square centred on fromPoint except the centre,
    /// skipping those gm.bf.isOutside reports; e.g. range 2 yields up to 24 cells, from
    /// fromPoint-(2,2) to fromPoint+(2,2). The loops step floats by 1, so fromPoint is expected to
    /// hold whole-number coordinates.
    /// </summary>
    public static List<Vector3> getActionArea(Vector3 fromPoint, int range) {
        GamePlayManager gm = GamePlayManager.instance;
        List<Vector3> areaList = new List<Vector3>(range * range);
        Vector3 offset = fromPoint - new Vector3(range, range);

        Vector3 point;
        for (float y = offset.y, endOffsetY = fromPoint.y + range + 1; y < endOffsetY; y++) {
            for (float x = offset.x, endOffsetX = fromPoint.x + range + 1; x < endOffsetX; x++) {
                point = new Vector3(x, y);
                if (!gm.bf.isOutside(point) && point != fromPoint) {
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
    /// Probes each cell with the ImmuneLeaderSkill filter and keeps occupants whose camp
    /// _chessman.cm.isEnemy accepts.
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

    public List<Chessman> getCombatTargetList(List<Chessman> targetList) {
        // Picks one target uniformly at random; the list must be non-empty, and a null entry at
        // the chosen index yields null.
        int index = Random.Range(0, targetList.Count);
        Chessman chessman = targetList[index];

        if (chessman == null) {
            return null;
        }

        List<Chessman> combatTargetList = new List<Chessman>(1);
        combatTargetList.Add(chessman);
        return combatTargetList;
    }

    public List<Chessman> getCounterTargetList(Chessman attacker) {
        // The counter goes back to the attacker alone, and only when it is an enemy inside this
        // unit's square, within range cells on both axes; e.g. range 2 answers an attacker at
        // offset (2,-1) but not one at (3,0).
        if (_chessman.cm.isEnemy(attacker.camp) && getActionArea(_chessman.point).Contains(attacker.point)) {
            List<Chessman> combatTargetList = new List<Chessman>();
            combatTargetList.Add(attacker);
            return combatTargetList;
        } else {
            return null;
        }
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

    /// <summary>
    /// One damage entry per target, with "power" set to the chessman's current power;
    /// continueAction reads only attackData[0].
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

        // Together with the attackReadyTime reported by willActionDelay, this 0.1333 s wait sums
        // to attackTouchTime; it runs before the target check, so an empty list still costs it.
        yield return new WaitForSeconds(attackTouchTime - attackReadyTime);

        if (combatTargetList == null || combatTargetList.Count == 0) {
            Debug.LogError("[RemoteAttack][continueAction] No combat target");
            yield break;
        }

        // Projection
        yield return StartCoroutine(performProjection(gm, combatTargetList[0]));

        // Hit or diffusion
        float diffusionPower = _chessman.cm.getDiffusionPower();
        // Only the first target and attackData[0] are used; damage waits until the projectile has
        // arrived, and a positive value from _chessman.cm.getDiffusionPower switches to
        // performDiffusion.
        if (diffusionPower > 0f) {
            yield return StartCoroutine(performDiffusion(gm, combatTargetList[0], attackData[0], diffusionPower));
        } else {
            yield return StartCoroutine(performHit(gm, combatTargetList[0], attackData[0]));
        }
    }

    public void startActionAnimation(List<Chessman> combatTargetList) {
        GamePlayManager gm = GamePlayManager.instance;
        _chessman.attackingDepth();
        // Facing is computed from the two cells' local positions rather than the raw grid offset,
        // and only the first target counts, so the list must be non-empty.
        Vector3 offset = _chessman.offsetPointToOffsetVector(gm.bf.pointToLocalPosition(_chessman.point, 0f), gm.bf.pointToLocalPosition(combatTargetList[0].point, 0f));
        _chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(offset), null, true);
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

    #endregion


    #region Private method

    protected override void _activate() {
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.UnitCombat, this);
    }

    protected override void _deactivate() {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.UnitCombat, this);
    }

    /// <summary>
    /// Tweens the effect's object from the attacker's local position to the target's with
    /// DCTweenPosition and waits duration = distance / speed. Speed is 960 for fireball, big
    /// fireball and the arrow fallback, 720 for sprite ball, iceball, light ball, shell and
    /// lightning, and 480 for pink and rock; e.g. a 480-unit flight lasts 0.5 s at 960 and 1 s at
    /// 480. Particle effects are stopped on arrival, while fireball, rock, shell and arrow objects
    /// are deactivated with NGUITools.SetActiveSelf.
    /// </summary>
    private IEnumerator performProjection(GamePlayManager gm, Chessman target) {
        float speed = 960f;
        Vector3 fromPosition = gm.bf.pointToLocalPosition(_chessman.point, 0f);
        Vector3 toPosition = gm.bf.pointToLocalPosition(target.point, 0f);
        float duration = Vector3.Distance(fromPosition, toPosition) / speed;

        if (effect == "fireball") {
            GameObject ball = gm.resourcePool.getNextObject("fireball");
            ball.placeIn(gm.bf.effectFolder, fromPosition);
            // Forward points from the target back to the attacker, with Vector3.back as the up
            // direction.
            ball.transform.localRotation = Quaternion.LookRotation(fromPosition - toPosition, Vector3.back);
            DCTweenPosition.Begin(ball, duration, toPosition);
            yield return new WaitForSeconds(duration);
            ball.GetComponent<ParticleSystem>().Clear(true);
            NGUITools.SetActiveSelf(ball, false);
        } else if (effect == "big fireball") {
            GameObject bigBall = gm.resourcePool.getNextObject("fireball ps");
            bigBall.placeIn(gm.bf.effectFolder, fromPosition);
            DCTweenPosition.Begin(bigBall, duration, toPosition);
            yield return new WaitForSeconds(duration);
            bigBall.GetComponent<ParticleSystem>().Stop();
        } else if (effect == "sprite ball") {
            GameObject spriteBall = gm.resourcePool.getNextObject("sprite ball");
            spriteBall.placeIn(gm.bf.effectFolder, fromPosition);
            speed = 720f;
            duration = Vector3.Distance(fromPosition, toPosition) / speed;
            DCTweenPosition.Begin(spriteBall, duration, toPosition);
            yield return new WaitForSeconds(duration);
            spriteBall.GetComponent<ParticleSystem>().Stop();
        } else if (effect == "iceball") {
            GameObject ball = gm.resourcePool.getNextObject("ice ball");
            ball.placeIn(gm.bf.effectFolder, fromPosition);
            speed = 720f;
            duration = Vector3.Distance(fromPosition, toPosition) / speed;
            DCTweenPosition.Begin(ball, duration, toPosition);
            yield return new WaitForSeconds(duration);
            ball.GetComponent<ParticleSystem>().Stop();
        } else if (effect == "light ball") {
            GameObject ball = gm.resourcePool.getNextObject("light ball");
            ball.placeIn(gm.bf.effectFolder, fromPosition);
            speed = 720f;
            duration = Vector3.Distance(fromPosition, toPosition) / speed;
            DCTweenPosition.Begin(ball, duration, toPosition);
            yield return new WaitForSeconds(duration);
            ball.GetComponent<ParticleSystem>().Stop();
        } else if (effect == "pink") {
            GameObject ball = gm.resourcePool.getNextObject("light glow pink");
            ball.placeIn(gm.bf.effectFolder, fromPosition);
            speed = 480f;
            duration = Vector3.Distance(fromPosition, toPosition) / speed;
            DCTweenPosition.Begin(ball, duration, toPosition);
            yield return new WaitForSeconds(duration);
            ball.GetComponent<ParticleSystem>().Stop();
        } else if (effect == "rock") {
            GameObject rock = gm.resourcePool.getNextObject("rock");
            rock.placeIn(gm.bf.effectFolder, fromPosition);

            // Angle of the flight line in the XY plane; e.g. a target straight above gives
            // Atan2(dy, 0) = 90 degrees, so the rock is turned around Z to point along its path.
            float rad = Mathf.Atan2(toPosition.y - fromPosition.y, toPosition.x - fromPosition.x);
            rock.transform.localRotation = Quaternion.Euler(0f, 0f, rad * Mathf.Rad2Deg);

            speed = 480f;
            duration = Vector3.Distance(fromPosition, toPosition) / speed;
            rock.transform.localScale = Vector3.one * 0.3f;
            // Scale tweens from 0.3 toward 1 under a curve that peaks at 1 at mid-flight and falls
            // back to 0.3 at the end, so the object grows and then shrinks over the same duration
            // as the position tween.
            TweenScale tweenScale = DCTweenScale.Begin(rock, duration, Vector3.one);
            tweenScale.animationCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0f, 0.3f, 1f, 1f), new Keyframe(0.5f, 1f, 0f, 0f), new Keyframe(1f, 0.3f, -1.5f, -1f) });
            DCTweenPosition.Begin(rock, duration, toPosition);
            yield return new WaitForSeconds(duration);
            NGUITools.SetActiveSelf(rock, false);
        } else if (effect == "shell") {
            GameObject shell = gm.resourcePool.getNextObject("shell");
            shell.placeIn(gm.bf.effectFolder, fromPosition);

            float rad = Mathf.Atan2(toPosition.y - fromPosition.y, toPosition.x - fromPosition.x);
            shell.transform.localRotation = Quaternion.Euler(0f, 0f, rad * Mathf.Rad2Deg);

            speed = 720f;
            duration = Vector3.Distance(fromPosition, toPosition) / speed;
            shell.transform.localScale = Vector3.one * 0.3f;
            TweenScale tweenScale = DCTweenScale.Begin(shell, duration, Vector3.one);
            tweenScale.animationCurve = new AnimationCurve(new Keyframe[] { new Keyframe(0f, 0.3f, 1f, 1f), new Keyframe(0.5f, 1f, 0f, 0f), new Keyframe(1f, 0.3f, -1.5f, -1f) });
            DCTweenPosition.Begin(shell, duration, toPosition);
            yield return new WaitForSeconds(duration);
            NGUITools.SetActiveSelf(shell, false);
        } else if (effect == "lightning") {
            GameObject lightning = gm.resourcePool.getNextObject("pl eletric 02");
            lightning.placeIn(gm.bf.effectFolder, fromPosition);
            speed = 720f;
            duration = Vector3.Distance(fromPosition, toPosition) / speed;
            DCTweenPosition.Begin(lightning, duration, toPosition);
            yield return new WaitForSeconds(duration);
            lightning.GetComponent<ParticleSystem>().Stop();
        } else {
            GameObject arrow = gm.resourcePool.getNextObject("arrow");
            arrow.placeIn(gm.bf.effectFolder, fromPosition);

            // Every effect name not matched above lands here; the arrow keeps the default 960
            // speed and, like the rock, is rotated along its flight line.
            float rad = Mathf.Atan2(toPosition.y - fromPosition.y, toPosition.x - fromPosition.x);
            arrow.transform.localRotation = Quaternion.Euler(0f, 0f, rad * Mathf.Rad2Deg);

            DCTweenPosition.Begin(arrow, duration, toPosition);
            yield return new WaitForSeconds(duration);
            NGUITools.SetActiveSelf(arrow, false);
        }
    }

    /// <summary>
    /// Chooses the impact effect from the effect name, with sprite ball and light ball sharing "hit
    /// light" and rock, shell and arrow using "hit", places it on the target's cell and then waits
    /// for the target's takeDamage to finish.
    /// </summary>
    private IEnumerator performHit(GamePlayManager gm, Chessman target, Hashtable attackData) {
        GameObject fx;
        if (effect == "fireball") {
            fx = gm.resourcePool.getNextObject("small explosion");
        } else if (effect == "big fireball") {
            fx = gm.resourcePool.getNextObject("fire puff sharp 01");
        } else if (effect == "sprite ball") {
            fx = gm.resourcePool.getNextObject("hit light");
        } else if (effect == "iceball") {
            fx = gm.resourcePool.getNextObject("hit ice");
        } else if (effect == "light ball") {
            fx = gm.resourcePool.getNextObject("hit light");
        } else if (effect == "pink") {
            fx = gm.resourcePool.getNextObject("pickup heart 3");
        } else if (effect == "lightning") {
            fx = gm.resourcePool.getNextObject("pl eletric explosion 02");
        } else {
            fx = gm.resourcePool.getNextObject("hit");
        }
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point, 0f));
        yield return StartCoroutine(target.takeDamage(_chessman, attackData));
    }

    /// <summary>
    /// Places "landing03" on the target's cell and damages the target; if getNearChessman returns
    /// null or an empty list, that damage is awaited and nothing else happens. Otherwise the
    /// target's damage runs in the background, each neighbour gets an entry from
    /// getDefaultDamageData with the first IDiffusion condition as source and "power" from
    /// updateDiffusionPower, and after 0.3 s the neighbours take damage with the target passed as
    /// the attacker.
    /// </summary>
    private IEnumerator performDiffusion(GamePlayManager gm, Chessman target, Hashtable attackData, float diffusionPower) {
        List<Chessman> nearChesspieces = gm.bf.unitController.getNearChessman(target.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        GameObject fx = gm.resourcePool.getNextObject("landing03");
        fx.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(target.point, 0f));

        if (nearChesspieces == null || nearChesspieces.Count == 0) {
            yield return StartCoroutine(target.takeDamage(_chessman, attackData));
        } else {
            StartCoroutine(target.takeDamage(_chessman, attackData));

            // Calculate damage data
            List<Hashtable> diffusionDamageData = new List<Hashtable>(nearChesspieces.Count);
            // Assumes _chessman.cm holds at least one IDiffusion condition, since index 0 of an
            // empty result would throw.
            IDiffusion diffusion = (IDiffusion) _chessman.cm.getConditions<IDiffusion>()[0];

            for (int i = 0; i < nearChesspieces.Count; i++) {
                Hashtable data = gm.eventCenter.getDefaultDamageData(_chessman, diffusion as IAddon, nearChesspieces[i]);
                data["power"] = _chessman.cm.updateDiffusionPower(nearChesspieces[i], diffusionPower);
                diffusionDamageData.Add(data);
            }

            yield return new WaitForSeconds(0.3f);
            // All neighbours but the last start their damage without waiting, so they overlap; the
            // last is handled apart so the coroutine ends only after its damage. E.g. powers 10,
            // -1, 5: the first starts, the second is skipped, the third is awaited.
            for (int i = 0; i < nearChesspieces.Count - 1; i++) {
                // Neighbours with power below zero take no damage; the unboxing cast needs "power"
                // stored as a float.
                if ((float) diffusionDamageData[i]["power"] < 0f) {
                    continue;
                }
                StartCoroutine(nearChesspieces[i].takeDamage(target, diffusionDamageData[i]));
            }

            int lastIndex = nearChesspieces.Count - 1;
            if ((float) diffusionDamageData[lastIndex]["power"] < 0f) {
                // No damage for the last piece, so wait for a short while instead
                yield return new WaitForSeconds(0.5f);
            } else {
                yield return StartCoroutine(nearChesspieces[lastIndex].takeDamage(target, diffusionDamageData[lastIndex]));
            }
        }

        yield return null;
    }

    #endregion
}
