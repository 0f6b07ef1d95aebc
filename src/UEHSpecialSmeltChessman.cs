/*
 * Routes clicks on special smelt grid cells to showSpecialSmeltDialog on the current
 * PageSpecialSmelt after a confirm sound, and long presses to a "show detail info" notification
 * with the chessman data; all other events are ignored.
 */
using UnityEngine;
using Nomads;

public class UEHSpecialSmeltChessman : IUIEventHandler {
    /// <summary>
    /// Expects the current page to be PageSpecialSmelt; only chessman data is passed, since these
    /// cells hold no box piece.
    /// </summary>
    public void onClick(GameObject o) {
        LobbyManager lm = LobbyManager.instance;
        lm.playConfirmSound();
        DisplayChessman display = o.GetComponent<DisplayChessman>();
        (lm.getCurrentPage() as PageSpecialSmelt).showSpecialSmeltDialog(display.getChessmanData());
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
