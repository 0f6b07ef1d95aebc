/*
 * Routes clicks on smelt-page chesspieces to toggleChessman on the current PageSmelt, and long
 * presses to a "show detail info" notification carrying the chessman data; all other events are
 * ignored.
 */
using UnityEngine;
using Nomads;

public class UEHSmeltChessman : IUIEventHandler {
    /// <summary>
    /// Expects the current lobby page to be PageSmelt and the clicked object to carry a
    /// DisplayChessman with both its box data and its chessman data.
    /// </summary>
    public void onClick(GameObject o) {
        DisplayChessman display = o.GetComponent<DisplayChessman>();
        (LobbyManager.instance.getCurrentPage() as PageSmelt).toggleChessman(display.getChessData(), display.getChessmanData());
    }

    public void onPress(GameObject o, bool isDown) {
    }

    public void onLongPress(GameObject o) {
        DisplayChessman display = o.GetComponent<DisplayChessman>();
        var info = new System.Collections.Generic.Dictionary<string, object>();
        info.Add("chessmanData", display.getChessmanData());
        NotificationCenter.DefaultCenter().postNotification("show detail info", null, info);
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
