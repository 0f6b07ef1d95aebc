/*
 * Hands out pooled battlefield objects and takes them back. Each getter pulls an instance by
 * string key from GamePlayManager.instance.resourcePool, parents it under a folder of the
 * battlefield bf, resets what the caller relies on and returns its component. hideObject and
 * hideGamePlayFlags reverse this: they park objects at TInactiveFlag's local position, restore
 * scale to one, remove tweens and deactivate them.
 */
using UnityEngine;
using System.Collections.Generic;

public class GamePlayPrefabCenter : DCBase {
    /// <summary>
    /// Its localPosition marks where hidden objects are parked; it must be assigned before any hide
    /// call.
    /// </summary>
    public Transform TInactiveFlag;

    public Chest getNextChest() {
        GamePlayManager gpm = GamePlayManager.instance;
        GameObject g = gpm.resourcePool.getNextObject("chest");
        Chest c = g.GetComponent<Chest>();
        // Chests are placed through Chest.reset with the chest folder instead of placeIn.
        c.reset(gpm.bf.chestFolder);
        return c;
    }

    public ChestLight getNextChestLight() {
        GamePlayManager gpm = GamePlayManager.instance;
        GameObject g = gpm.resourcePool.getNextObject("chest light");
        g.placeIn(gpm.bf.effectFolder, Vector3.zero);
        return g.GetComponent<ChestLight>();
    }

    public ChestExplosion getNextChestExplosion() {
        GamePlayManager gpm = GamePlayManager.instance;
        GameObject g = gpm.resourcePool.getNextObject("chest explosion");
        g.placeIn(gpm.bf.effectFolder, Vector3.zero);
        return g.GetComponent<ChestExplosion>();
    }

    public GamePlayNumber getNextNumber(GamePlayNumber.Style style) {
        GamePlayManager gpm = GamePlayManager.instance;
        GameObject g = gpm.resourcePool.getNextObject("number");
        g.placeIn(gpm.bf.numberFolder, Vector3.zero);
        GamePlayNumber n = g.GetComponent<GamePlayNumber>();
        n.changeStyle(style);
        return n;
    }

    public GameObject getMoraleEffect(MoraleData data) {
        GamePlayManager gpm = GamePlayManager.instance;
        GameObject g = gpm.resourcePool.getNextObject("morale");
        // Positioned at the battlefield point data.fromPoint, converted with a z of 0.
        g.placeIn(gpm.bf.effectFolder, gpm.bf.pointToLocalPosition(data.fromPoint, 0f));
        UISprite sprite = g.GetComponent<UISprite>();
        sprite.alpha = 0; //== start show
        sprite.spriteName = data.spriteStyle;
        // Runs after spriteName is set so the size matches the new sprite; the object is returned
        // invisible, with alpha 0 and zero scale, so the caller must raise both for it to show.
        sprite.MakePixelPerfect();
        g.transform.localScale = Vector3.zero;
        return g;
    }

    public GamePlayCastle createCastle() {
        GamePlayManager gpm = GamePlayManager.instance;
        GameObject g = gpm.resourcePool.getNextObject("castle");
        g.placeIn(gpm.bf.castleFolder, Vector3.zero);
        return g.GetComponent<GamePlayCastle>();
    }

    public void hideObject(DCBase n) {
        n.transform.localPosition = TInactiveFlag.localPosition;
        n.transform.localScale = Vector3.one;
        n.removeTweener(n.gameObject, true);
        NGUITools.SetActiveSelf(n.gameObject, false);
    }

    public List<GamePlayFlag> getGamePlayFlags(int number, GamePlayFlag.Style style) {
        GamePlayManager gpm = GamePlayManager.instance;
        List<GamePlayFlag> l = new List<GamePlayFlag>(number);
        GamePlayFlag d;
        string prefabKey;
        switch (style) {
            case GamePlayFlag.Style.Confirm:
                // Confirm always yields one flag whatever number was requested; the list above was
                // sized to the requested number, which only affects its capacity.
                number = 1;
                prefabKey = "flag confirm";
                break;
            case GamePlayFlag.Style.Sacrifice:
            case GamePlayFlag.Style.SacrificeSelected:
                prefabKey = "flag sacrifice";
                break;
            case GamePlayFlag.Style.Action:
                prefabKey = "flag action";
                break;
            default:
                prefabKey = "flag default";
                break;
        }
        // The loop indexes gs from 0 to number-1, so the pool must return at least that many
        // objects.
        List<GameObject> gs = gpm.resourcePool.getNextObject(prefabKey, number);
        for (int i = 0; i < number; ++i) {
            // Assigning transform.parent directly keeps the flag's world position; only scale is
            // reset here.
            gs[i].transform.parent = gpm.bf.flagFolder;
            gs[i].transform.localScale = Vector3.one;
            d = gs[i].GetComponent<GamePlayFlag>();
            d.style = style;
            l.Add(d);
        }
        return l;
    }

    public void hideGamePlayFlags(List<GamePlayFlag> flags) {
        if (flags == null) return;
        GamePlayFlag flag;
        // A null list is ignored. Clearing the handler and restoring alpha to 1 leaves a hidden
        // flag with no callback or fade, and the caller's list is emptied at the end.
        for (int i = flags.Count - 1; i >= 0; --i) {
            flag = flags[i];
            flag.setHandler(null);
            flag.transform.localPosition = TInactiveFlag.localPosition;
            flag.transform.localScale = Vector3.one;
            flag.sprite.alpha = 1;
            flag.removeTweener(flag.gameObject, true);
            NGUITools.SetActiveSelf(flag.gameObject, false);
        }
        flags.Clear();
    }   
}
