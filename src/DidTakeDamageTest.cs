/*
 * Listens for DidTakeDamage events while active and reacts only to damage on its own chessman.
 * Even then it merely yields one frame and changes no state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DidTakeDamageTest : ChessmanComponent, IDidTakeDamage {
    
    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        Chessman who = e.sender as Chessman;
        // Damage to any other unit ends the coroutine here without touching the chessman or the
        // component.
        if(!who.Equals(_chessman)) { yield break; }
        
        yield return null;
    }

    protected override void _activate() {
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.DidTakeDamage, this);
    }

    protected override void _deactivate() {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.DidTakeDamage, this);
    }
}
