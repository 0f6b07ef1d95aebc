/*
 * At battle start, shackles one random nearby enemy: an attack animation and a flying icon play,
 * then a 'Shackled' condition is added to it. The target and the returned condition handle are
 * kept, so the condition can be removed at battle end, on deactivation, or before a new target is
 * chosen at the next battle start. _activate registers both events and _deactivate unregisters
 * them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Shackle : ChessmanComponent, IBattleStart {

    /// <summary>
    /// Chessman currently holding the shackle condition; null when none.
    /// </summary>
    Chessman _shackleTarget;
    /// <summary>
    /// Handle returned by addCondition, used to remove exactly that condition later.
    /// </summary>
    Condition _targetCondition;

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
        Dictionary<string, string> param = (data as ChessmanComponentData).param;
        if (param != null) {

        }
    }

    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_shackle_title");
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_shackle_desc");
    }

    #region IEvent

    public override IEnumerator onReceiveEvent(GPEvent e) {
        if (e.type == Type.BattleStart) {
            // An earlier shackle is released before a new target is chosen, so at most one target
            // holds it at a time.
            releaseShackleTarget();
            Chessman target = getShackleTarget();
            // A dead shackler shackles nobody, although the target lookup still runs.
            if (target != null && _chessman.hp > 0) {
                yield return StartCoroutine(shackleFlow(target));
            }
        } else if (e.type == Type.BattleEnd) {
            releaseShackleTarget();
        }
        yield return null;
    }

    #endregion

    protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(Type.BattleStart, this);
        gm.eventCenter.register(Type.BattleEnd, this);
    }

    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(Type.BattleStart, this);
        gm.eventCenter.unregister(Type.BattleEnd, this);

        releaseShackleTarget();
    }

    private Chessman getShackleTarget() {
        // Nearby enemies come filtered at the ImmuneLeaderSkill level; Random.Range excludes its
        // upper bound, so 3 targets give an index from 0 to 2.
        List<Chessman> targets = GamePlayManager.instance.bf.unitController.getNearEnemies(_chessman.camp, _chessman.point, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        if (targets != null && targets.Count > 0) {
            int random = Random.Range(0, targets.Count);
            return targets[random];
        }
        return null;
    }

    private void releaseShackleTarget() {
        // The handle is cleared even when there is no target, so both fields stay empty together.
        if (_shackleTarget == null) {
            _targetCondition = null;
            return;
        }
        _shackleTarget.cm.removeCondition(_targetCondition);
        _shackleTarget = null;
        _targetCondition = null;
    }

    private IEnumerator shackleFlow(Chessman target) {
        GamePlayManager gm = GamePlayManager.instance;

        // The target is stored before the animation; the condition handle is set only at the end
        // of the flow.
        _shackleTarget = target;

        _chessman.attackingDepth();
        yield return StartCoroutine(_chessman.playSpriteFolderAnimation(_chessman.attackAnimationName(Vector3.zero)));

        GameObject fx = gm.resourcePool.getNextObject("circular light");
        fx.placeIn(gm.bf.effectFolder, _chessman.transform.localPosition);
        yield return new WaitForSeconds(0.2f);

        GameObject flying = new GameObject();
        Vector3 fromPos = gm.bf.getLocalPositionByChessman(_chessman);
        // The icon flies to the target position offset by (32,32); the duration is 70% of the
        // hand-play duration for that distance.
        Vector3 toPos = gm.bf.pointToLocalPosition(target.point, 0) + new Vector3(32, 32);
        float duration = gm.uiController.handChessmanPlayDuration(Vector3.Distance(fromPos, toPos), DCPlayer.Camp.Hero) * 0.7f;
        flying.transform.parent = gm.bf.effectFolder;
        flying.transform.localScale = Vector3.one;
        flying.transform.localPosition = fromPos;
        UISprite tauntSprite = flying.AddComponent<UISprite>();
        tauntSprite.atlas = ResourceLoader.instance.getAtlas("Atlas/ComponentIcon/component atlas");
        tauntSprite.spriteName = "state shackled";
        tauntSprite.depth = 54;
        tauntSprite.MakePixelPerfect();
        DCTweenPosition.Begin(flying, duration, toPos);
        // The icon doubles in size along the play curve while it moves and is destroyed after the
        // wait.
        TweenScale tweenSca = DCTweenScale.Begin(flying, duration, Vector3.one * 2);
        tweenSca.animationCurve = gm.uiController.playChessmanScaleCurve;
        yield return new WaitForSeconds(duration);
        Destroy(flying);


        ConditionData conditionData = new ConditionData();
        conditionData.name = "Shackled";
        // The condition is added after the flight and attributed to this chessman; then the light
        // effect stops and the sprite reverts over 0.2 seconds before the depth is reset.
        _targetCondition = target.cm.addCondition(conditionData, _chessman);
        fx.GetComponent<ParticleSystem>().Stop();
        _chessman.revertSpriteFolder(0.2f, _chessman.resetDepth);
    }
}
