/*
 * Sends a summoned chessman back into its leader at battle end. The leader is the sender passed to
 * `onAdd`. The unit frees any castle on its cell and tweens to the leader's slot while growing to
 * 1.5x scale. When the tweens finish, it converts its remaining HP into leader SP, capped by
 * `maxRecoverSP`, then removes itself from the board and destroys its object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReturnLeaderPositionOnBattleEnd : ChessmanComponent, IBattleEnd {
    Chessman _leader;
    /// <summary>
    /// Defaults to 0 when the parameter is absent, in which case the leader gains no SP.
    /// </summary>
    float maxRecoverSP;

    public ReturnLeaderPositionOnBattleEnd() {
    }

    public override bool canBeDispelled() {
        // Not dispellable, so the unit always has this return behaviour.
        return false;
    }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
        _leader = sender as Chessman;
        ChessmanComponentData componentData = data as ChessmanComponentData;
        Dictionary<string, string> param = componentData.param;
        if (param != null && param.ContainsKey("maxRecoverSP")) {
            maxRecoverSP = float.Parse(param["maxRecoverSP"]);
        }
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        GamePlayManager gm = GamePlayManager.instance;
        // Runs on the manager rather than on this component, so the flow can continue while this
        // object is destroyed at its end.
        yield return gm.StartCoroutine(moveToLeaderPosition(gm, _chessman.point));
    }

    protected override void _activate() {
        GamePlayManager.instance.eventCenter.register(Type.BattleEnd, this);
    }

    protected override void _deactivate() {
        GamePlayManager.instance.eventCenter.unregister(Type.BattleEnd, this);
    }

    IEnumerator moveToLeaderPosition(GamePlayManager gm, Vector3 point) {
        _chessman.battlefieldLayout(false);
        _chessman.movingDepth();

        GamePlayCastle castle = null;
        if (gm.bf.castleController.tryGetCastle(point, out castle)) {
            castle.release();
        }

        Vector4 targetPosition = gm.bf.getLocalPositionByChessman(_leader);
        // Duration is computed with the Hero camp's hand-play timing regardless of this unit's
        // camp.
        float duration = gm.uiController.handChessmanPlayDuration(Vector3.Distance(_chessman.transform.localPosition, targetPosition), DCPlayer.Camp.Hero);
        TweenPosition tweenPos = TweenPosition.Begin(_chessman.gameObject, duration, targetPosition);
        tweenPos.animationCurve = gm.uiController.playChessmanPositionCurve;
        TweenScale tweenSca = TweenScale.Begin(_chessman.gameObject, duration, Vector3.one * 1.5f);
        tweenSca.animationCurve = gm.uiController.playChessmanScaleCurve;

        TweenSet tSet = TweenSet.create();
        tSet.addTween(tweenPos);
        tSet.addTween(tweenSca);
        bool isDone = false;
        // Cleanup runs only after both tweens finish: the grid slot is freed, positions are
        // re-posted and sorted, and then the object is destroyed.
        tSet.onFinished += delegate () {
            recoverLeader(_chessman.hp);
            gm.bf.unitController.removeUnit(point);
            gm.bf.unitController.postUnitPositionChange();
            _chessman.hiddenLayout();
            _chessman.inBattle = false;
            gm.bf.unitController.sortByOrder();
            Destroy(_chessman.gameObject);
            isDone = true;
            return;
        };
        // Polls once per frame until the tween callback sets `isDone`, so callers waiting on this
        // coroutine resume after cleanup.
        do {
            yield return null;
        } while (!isDone);
    }

    void recoverLeader(float remainHP) {
        _leader.disabledLayout();
        _leader.inBattle = true;
        // HP is capped by `maxRecoverSP`; for example 5 HP with a cap of 3 gives 3 SP, and zero or
        // negative HP adds nothing.
        if (remainHP > maxRecoverSP) {
            remainHP = maxRecoverSP;
        }
        if (remainHP > 0) {
            _leader.sp += remainHP;
        }
    }

    void OnDestroy() {
        _leader = null;
    }
}
