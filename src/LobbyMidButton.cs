/*
 * Base for lobby middle buttons: forwards clicks to an assignable callback and shows a mask while
 * disabled. It also switches a state sprite between a blinking "new" icon, a steady "clear" icon
 * and hidden. Subclasses choose the state through setStateIcon.
 */
using UnityEngine;

public class LobbyMidButton : DCBase {
    public UISprite mask;

    public delegate void OnClickButton(LobbyMidButton button);

    public OnClickButton onClickButton = null;

    public enum StateIconStyle {
        None,
        Clear,
        New,
    };

    /// <summary>
    /// Defaults to enabled; the mask is synced only when isEnabled is assigned.
    /// </summary>
    protected bool _isEnabled = true;

    // ------------------------------------------ //
    #region - Interface
    
    public bool isEnabled {
        set {
            _isEnabled = value;
            NGUITools.SetActiveSelf(mask.gameObject, !_isEnabled);
        }
        get { return _isEnabled; }
    }
    
    #endregion
    
    // ------------------------------------------ //
    #region - Event Hander

    private void OnClick() {
        // Does nothing when no callback is assigned.
        if (onClickButton != null) onClickButton(this);
    }
    
    #endregion
    
    // ------------------------------------------ //
    #region - Inner Method

    protected void setStateIcon(UISprite sprite, StateIconStyle style) {
        // A style outside the three listed changes nothing.
        if (style == StateIconStyle.Clear) {
            toClearIcon(sprite);
        } else if (style == StateIconStyle.New) {
            toNewIcon(sprite);
        } else if (style == StateIconStyle.None) {
            toNoIcon(sprite);
        }
    }

    protected void toNewIcon(UISprite sprite) {
        NGUITools.SetActiveSelf(sprite.gameObject, true);
        sprite.spriteName = "mission new";
        shiningObject(sprite.gameObject, true);
    }

    protected void toClearIcon(UISprite sprite) {
        NGUITools.SetActiveSelf(sprite.gameObject, true);
        sprite.spriteName = "mission clear";
        shiningObject(sprite.gameObject, false);
    }

    protected void toNoIcon(UISprite sprite) {
        NGUITools.SetActiveSelf(sprite.gameObject, false);
    }
    
    protected void shiningObject(GameObject o, bool turnOn) {
        TweenAlpha tweenAlpha = null;
        if (turnOn) {
            // Tweens over 2 seconds, from 1 toward 0, on a loop; the curve keyframes run 0, 1, -1,
            // 0, -1, 1, 0 across the cycle.
            tweenAlpha = DCTweenAlpha.Begin(o, 2f, 0f);
            tweenAlpha.from = 1f;
            tweenAlpha.style = UITweener.Style.Loop;
            tweenAlpha.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0f), new Keyframe(0.125f, 1f, 0f, 0f), new Keyframe(0.375f, -1f, 0f, 0f), new Keyframe(0.5f, 0f, 0f, 0f), new Keyframe(0.625f, -1f, 0f, 0f), new Keyframe(0.875f, 1f, 0f, 0f), new Keyframe(1f, 0f, 0f, 0f));
            TweenAlphaTogether.sync(o);
        } else {
            // Turning off stops any existing tween and restores full opacity, so a clear icon
            // never stays faded mid-blink.
            tweenAlpha = o.GetComponent<TweenAlpha>();
            if (tweenAlpha != null) {
                tweenAlpha.enabled = false;
            }
            
            UIWidget widget = o.GetComponent<UIWidget>();
            if (widget != null) {
                widget.alpha = 1f;
            }
        }
    }
    
    #endregion
}
