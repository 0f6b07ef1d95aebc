/*
 * Subscribes to BattleEnd events only while active and answers each one by yielding a single
 * frame, with no other effect.
 */
using System;
using System.Collections;
using Nomads;

public class BattleEndTest : ChessmanComponent, IBattleEnd {
    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        yield return null;
    }

    protected override void _activate() {
		GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.BattleEnd, this);
    }

    protected override void _deactivate() {
		GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.BattleEnd, this);
    }
}
