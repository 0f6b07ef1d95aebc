/*
 * Shows one chest built from five NGUI sprites and plays its show, open, get, move and destroy
 * animations. Callers choose the look with changeStyle, restore a chest to a parent with reset,
 * and run the animate coroutines. Each coroutine first sets which sprites are visible and which
 * depth band is used. The normal band 40 to 44 and the moving band 45 to 49 keep a chest that is
 * being moved, got or destroyed drawn above chests at normal depth.
 */
using System;
using System.Collections;

using UnityEngine;

public class Chest : DCBase {
    public enum Style {
        Chest0,
        Chest1,
        Chest2,
        Chest3,
        Chest4
    }

    public UISprite border;
    public UISprite borderGlow;
    public UISprite shadow;
    public UISprite sprite;
    public UISprite glow;

    public void changeStyle(int rarity)
    {
        // Rarity 1 to 4 picks Chest0 to Chest3; 5 and any other value, including 0 or negatives,
        // picks Chest4.
        switch (rarity)
        {
            case 1:
                this.changeStyle(Style.Chest0);
                break;
            case 2:
                this.changeStyle(Style.Chest1);
                break;
            case 3:
                this.changeStyle(Style.Chest2);
                break;
            case 4:
                this.changeStyle(Style.Chest3);
                break;
            case 5:
            default:
                this.changeStyle(Style.Chest4);
                break;
        }
    }
    public void changeStyle(Style style) {
        // Converting the enum to its underlying integer makes the format print a number, so Chest2
        // gives "chest 2" and "chest 2 glow".
        var temp = System.Convert.ChangeType (style, style.GetTypeCode ());
        sprite.spriteName = string.Format ("chest {0}", temp);
        glow.spriteName = string.Format ("chest {0} glow", temp);
    }
    //  depth = 40 41 42 43 44
    public void reset(Transform chestParent) {
        normalDepth ();

        transform.parent = chestParent;
        transform.localScale = Vector3.one;

        border.enabled = false;
        borderGlow.enabled = false;
        shadow.enabled = false;
        sprite.enabled = false;
        glow.enabled = false;

        // Restores alpha, position and scale that the animate coroutines change, such as the zero
        // glow alpha set by animateMove and the zero sprite scale set by animateShow.
        borderGlow.alpha = 1;
        shadow.alpha = 1;
        sprite.transform.localPosition = Vector3.zero;
        sprite.transform.localScale = Vector3.one;
        sprite.alpha = 1;
        glow.transform.localPosition = Vector3.zero;
        glow.transform.localScale = Vector3.one;
        glow.alpha = 1;
    }
    public void borderLayout() {
        normalDepth ();

        border.enabled = true;
        borderGlow.enabled = false;
        shadow.enabled = false;
        sprite.enabled = true;
        glow.enabled = false;
    }
    public IEnumerator animateOpen() {
        borderGlow.alpha = 0;
        borderGlow.enabled = true;
        // The border glow fades in over 0.25 seconds before the border and chest under it are
        // hidden; the fade-out then starts without being waited on.
        DCTweenAlpha.Begin(borderGlow.gameObject, 0.25f, 1);
        yield return new WaitForSeconds(0.25f);

        border.enabled = false;
        sprite.enabled = false;
        DCTweenAlpha.Begin(borderGlow.gameObject, 0.25f, 0);
    }
    public IEnumerator animateShow() {
        normalDepth ();

        // The sprite starts at zero scale before the "chest show" clip plays.
        sprite.transform.localScale = Vector3.zero;
        border.enabled = false;
        borderGlow.enabled = false;
        shadow.enabled = true;
        sprite.enabled = true;
        glow.enabled = false;

        GetComponent<Animation>().Play ("chest show");
        yield return StartCoroutine (waitForAnimation (GetComponent<Animation>()));
    }
    public IEnumerator animateGet() {
        movingDepth ();
        border.enabled = false;
        borderGlow.enabled = false;
        shadow.enabled = true;
        sprite.enabled = true;
        glow.enabled = false;

        GetComponent<Animation>().Play ("chest get");
        yield return StartCoroutine (waitForAnimation (GetComponent<Animation>()));
    }
    public IEnumerator animateMove() {
        movingDepth ();
        border.enabled = false;
        borderGlow.enabled = false;
        shadow.enabled = false;
        sprite.enabled = true;
        glow.enabled = true;
        glow.alpha = 0;

        GetComponent<Animation>().Play ("chest move");
        yield return new WaitForSeconds (0.7f);
        // After 0.7 seconds the glow runs 0.4 seconds along a curve that rises from 0 to 1 at the
        // midpoint and back to 0, so it flashes once; the coroutine ends when that pulse ends.
        TweenAlpha tween = DCTweenAlpha.Begin (glow.gameObject, 0.4f, 1);
        tween.animationCurve = new AnimationCurve(
            new Keyframe(0.00f, 0.00f, 0.00f, 0.00f),
            new Keyframe(0.50f, 1.00f, 0.00f, 0.00f),
            new Keyframe(1.00f, 0.00f, 0.00f, 0.00f));
        yield return new WaitForSeconds (0.4f);
    }
    public IEnumerator animateDestroy() {
        movingDepth ();
        border.enabled = false;
        borderGlow.enabled = false;
        shadow.enabled = true;
        sprite.enabled = true;
        glow.enabled = false;

        GetComponent<Animation>().Play ("chest destroy");
        yield return StartCoroutine (waitForAnimation (GetComponent<Animation>()));
    }

    private void normalDepth() {
        // Draw order from back to front: border, shadow, chest sprite, glow, border glow.
        border.depth = 40;
        borderGlow.depth = 44;
        shadow.depth = 41;
        sprite.depth = 42;
        glow.depth = 43;
    }
    private void movingDepth() {
        border.depth = 45;
        borderGlow.depth = 49;
        shadow.depth = 46;
        sprite.depth = 47;
        glow.depth = 48;
    }
}
