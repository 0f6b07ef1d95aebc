// The scene table's lobby: the lobby manager, its frames and its pages.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class SceneTable
{
	static SceneBuilder Lobby(SceneBuilder b) {
		GameObject ui = UI(b);
		DialogController(ui);
		b.Root("LobbyManager", typeof(LobbyManager));
		return b;
	}
}
