/*
 * Registers for the battle-start event while active and unregisters on deactivation, but its event
 * handler only yields once and performs no action, so receiving the event changes nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleStartTest : ChessmanComponent, IBattleStart {

    public BattleStartTest() {
    }

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        yield return null;
    }

    protected override void _activate() {
        GamePlayManager.instance.eventCenter.register(Type.BattleStart, this);
    }

    protected override void _deactivate() {
        GamePlayManager.instance.eventCenter.unregister(Type.BattleStart, this);
    }
}
