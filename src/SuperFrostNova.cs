/*
 * Runs the makeEnemiesTardy flow inherited from FrostNova at every BattleStart, as long as its own
 * chessman is alive. It replaces its parent's trigger, listening for BattleStart and reporting
 * BattleStart as its component type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SuperFrostNova : FrostNova, IBattleStart {
    public override string getBattleTitle() {
        return DCLocalization.instance.Get("battleinfo_super_frost_nova_title");
    }

    public override string getBattleDescription() {
        return DCLocalization.instance.Get("battleinfo_super_frost_nova_desc");
    }

    public override ChessmanComponent.Type getComponentType() {
        return ChessmanComponent.Type.BattleStart;
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        // BattleStart has no sender check, so any battle start triggers it; a chessman with no hp
        // left skips it.
        if (_chessman.hp > 0f) {
            yield return StartCoroutine(makeEnemiesTardy());
        }
        yield return null;
    }

    protected override void _activate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.register(ChessmanComponent.Type.BattleStart, this);
    }

    protected override void _deactivate() {
        GamePlayManager gm = GamePlayManager.instance;
        gm.eventCenter.unregister(ChessmanComponent.Type.BattleStart, this);
    }
}
