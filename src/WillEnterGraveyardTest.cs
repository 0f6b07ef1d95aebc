/*
 * A chessman component that listens for WillEnterGraveyard while active. Its handler stops at once
 * for events sent by other chessmen and otherwise only yields null once, taking no further action.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WillEnterGraveyardTest : ChessmanComponent, IWillEnterGraveyard {

	public WillEnterGraveyardTest() {}

	public override void onAdd(Chessman chessman, object data, IAddonSender sender) {
		base.onAdd(chessman, data, sender);
	}

	public override IEnumerator onReceiveEvent(GPEvent e) {
		if (e.sender as Chessman != _chessman) yield break;
        yield return null;
	}

	// ==========================================

	protected override void _activate() {
		GamePlayManager gamePlayManager = GamePlayManager.instance;
		gamePlayManager.eventCenter.register(Type.WillEnterGraveyard, this);
	}

	protected override void _deactivate() {
		GamePlayManager gamePlayManager = GamePlayManager.instance;
		gamePlayManager.eventCenter.unregister(Type.WillEnterGraveyard, this);
	}

}
