/*
 * Test component that, on each WillEnterBattlefield event it receives, sets "canSummonUnit" to
 * false and stops the event's "tweenSet".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WillEnterBattlefieldTest : ChessmanComponent, IWillEnterBattlefield {
    public WillEnterBattlefieldTest() {}

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        // No sender check is made, so this applies to every such event; e.data must hold a
        // TweenSet under "tweenSet", or the cast or the stop call fails.
        e.data["canSummonUnit"] = false;
        ((TweenSet)e.data["tweenSet"]).stop();
        yield return null;
    }

    protected override void _activate() {
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.WillEnterBattlefield, this);
    }

    protected override void _deactivate() {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.WillEnterBattlefield, this);
    }
}
