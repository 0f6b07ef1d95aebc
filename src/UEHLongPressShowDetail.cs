/*
 * On a long press, reads the DisplayChessman on the pressed object and posts a "show detail info"
 * notification with its chessman data under "chessmanData". Every other UI event is ignored.
 */
using System.Collections.Generic;
using UnityEngine;
using Nomads;

public class UEHLongPressShowDetail : IUIEventHandler {
    public void onClick(GameObject o) {
    }

    public void onPress(GameObject o, bool isDown) {
    }

    public void onLongPress(GameObject o) {
		DisplayChessman dc = o.GetComponent<DisplayChessman>();
		Dictionary<string, object> info = new Dictionary<string, object>();
		// This data is null for cards set up by useTutorialGuide or useNomadsIcon.
		info.Add("chessmanData", dc.getChessmanData());
		NotificationCenter.DefaultCenter()
			.postNotification("show detail info", null, info);
    }

    public void onSelect(GameObject o, bool selected) {
    }

    public void onDrag(GameObject o, Vector2 delta) {
    }

    public void onDrop(GameObject o, GameObject drop) {
    }

    public void willRemove(GameObject o) {
    }
}
