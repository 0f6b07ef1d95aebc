/*
 * Test component registered for WillDie events that reacts only when the event's sender is its own
 * chessman, and then only yields one frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WillDieTest : ChessmanComponent, IWillDie {
    public WillDieTest() {}

    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        // The as-cast gives null for non-Chessman senders, so those events are ignored too.
        if (e.sender as Chessman != _chessman) {
            yield break;
        }
        yield return null;
    }

    protected override void _activate() {
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.WillDie, this);
    }

    protected override void _deactivate() {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.WillDie, this);
    }
}
