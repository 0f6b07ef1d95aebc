/*
 * A title bar that slides between an inactive and an active position. show sets the text and the
 * background width. With a callback it shows a back icon, wires the click to the callback and
 * enables the click sound. Without one it shows a decorative icon and clears the click action.
 * Both show and hide return the tween duration so callers can wait for the slide.
 */
using UnityEngine;

public class LobbyTitleBar : DCBase
{
	public enum Size
	{
		Normal,
		Long,
	}

	public Vector3 inactivePosition;
	public Vector3 activePosition;
	public int normalWidth;
	public int longWidth;

	public UISprite icon;
	public UILabel label;
	public UIButton button;
	public UISprite background;
	public UIPlaySound playSound;

	private float animateDuration = 0.4f;

	public float show(string titleText, Size size, EventDelegate.Callback callback)
	{
		label.text = titleText;
		if (size == Size.Normal)
		{
			background.width = normalWidth;
		}
		else
		{
			background.width = longWidth;
		}
		
		if(callback != null)
		{
			icon.spriteName = "back button";
			EventDelegate.Set(button.onClick, callback);
			playSound.enabled = true;
		}
		else
		{
			icon.spriteName = "title deco";
			button.onClick.Clear();
			playSound.enabled = false;
		}

		TweenPosition tweenPos = DCTweenPosition.Begin(gameObject, animateDuration, activePosition);
		tweenPos.method = UITweener.Method.EaseInOut;
		return animateDuration;
	}

	public float hide()
	{
		TweenPosition tweenPos = DCTweenPosition.Begin(gameObject, animateDuration, inactivePosition);
		tweenPos.method = UITweener.Method.EaseInOut;
		return animateDuration;
	}
}
