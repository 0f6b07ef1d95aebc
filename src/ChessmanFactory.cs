/*
 * Builds chessman objects from the "Chessman" prefab and keeps one reusable chessman for showing
 * info. The factory is a lazily created singleton. Both shorter createChessman overloads end in
 * the five-argument one, defaulting to the origin and a null sender.
 */
using System;
using UnityEngine;

public class ChessmanFactory : DCScriptBase {
    private static ChessmanFactory mInstance;

    private Chessman _tempChessman;

    public static ChessmanFactory instance {
        get {
            if (mInstance == null) {
                mInstance = ScriptableObject.CreateInstance<ChessmanFactory>();
            }
            return mInstance;
        }
    }

    void OnDestroy() {
        // Clears the static only when this is the live instance, so the next access to instance
        // creates a fresh one.
        if (mInstance == this) {
            mInstance = null;
        }
    }

    public Chessman createChessman(ChessmanData data, Transform parent, DCPlayer.Camp camp) {
        return createChessman(data, parent, Vector3.zero, camp);
    }

    public Chessman createChessman(ChessmanData data, Transform parent, Vector3 localPosition, DCPlayer.Camp camp) {
        return createChessman (data, parent, localPosition, camp, null);
    }

    public Chessman createChessman(
        ChessmanData data, Transform parent, Vector3 localPosition,
        DCPlayer.Camp camp, IAddonSender sender
    ) {
        ResourceLoader rl = ResourceLoader.instance;
        GameObject prefab = rl.getPrefab("Chessman");
        GameObject obj = (GameObject)GameObject.Instantiate(prefab);
        obj.name = data.id;
        obj.transform.parent = parent;
        obj.transform.localPosition = localPosition;
        // Assigning parent keeps the world transform, so the local scale is reset to one
        // afterwards.
        obj.transform.localScale = Vector3.one;

        Chessman chessman = obj.GetComponent<Chessman>();
        chessman.sprite.atlas = rl.getAtlas("Atlas/Chessman/{atlas}".Replace("{atlas}", data.atlas));
        chessman.sprite.spriteName = data.sprite;
        chessman.init(data, camp, sender);

        return chessman;
    }

    public Chessman resetInfoChessman(ChessmanData data) {
        Chessman obj = getTempChessman();
        // Components and conditions left from the previous data are cleared before init, so one
        // temporary chessman can be reused for any data in the Hero camp.
        obj.clearComponents(true);
        obj.cm.clearConditions(true);
        obj.init(data, DCPlayer.Camp.Hero);
        return obj;
    }

    private Chessman getTempChessman() {
        // Created on first use from the chessman data with id "0", placed under the current UI
        // camera, and reused after that.
        if (_tempChessman == null) {
            _tempChessman = createChessman(
                ResourceLoader.instance.getChessmanData("0"),
                UICamera.currentCamera.transform,
                DCPlayer.Camp.Hero
            );
        }
        return _tempChessman;
    }
}
