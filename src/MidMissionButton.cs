/*
 * Extends LobbyMidButton with one status sprite and three label fields, and holds no logic of its
 * own.
 */
using UnityEngine;

public class MidMissionButton : LobbyMidButton {
	
	public UISprite stateIcon;
	public UILabel mainLabel;
	public UILabel eventNameLabel;
	public UILabel remainTimeLabel;
}
