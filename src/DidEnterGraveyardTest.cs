/*
 * Listens for DidEnterGraveyard events while active and returns at once for any other chessman;
 * for its own chessman it only yields one frame, so it takes no game action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DidEnterGraveyardTest : ChessmanComponent, IDidEnterGraveyard {
    
    public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
        base.onAdd(chessman, data, sender);
    }

    public override IEnumerator onReceiveEvent(GPEvent e) {
        Chessman who = e.sender as Chessman;
        // A reference comparison; an event sent by any other unit ends the coroutine here with no
        // effect.
        if(who != _chessman) { yield break; }
        
        yield return null;
    }

    protected override void _activate() {
        GamePlayManager.instance.eventCenter.register(ChessmanComponent.Type.DidEnterGraveyard, this);
    }

    protected override void _deactivate() {
        GamePlayManager.instance.eventCenter.unregister(ChessmanComponent.Type.DidEnterGraveyard, this);
    }
}
