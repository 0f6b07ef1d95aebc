// Part of the NGUI stand-in: UIButton (runs its onClick list when UICamera delivers a click and
// the button is enabled; turning it off turns its collider off too and shows the disabled sprite),
// UIButtonScale (press feedback, nothing to show here) and UIPlaySound (plays its clip on click).
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	/// <summary>The button whose onClick is running.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>The sprite shown while the button is disabled ("" for the normal one).</summary>
	public string disabledSprite = "";

	string mNormalSprite;
	bool mIsEnabled = true;

	/// <summary>
	/// Enabled when the component is, and its collider is on (without a collider, as last set).
	/// Setting it turns the collider on or off and swaps the sprite.
	/// </summary>
	public virtual bool isEnabled {
		get {
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col != null ? col.enabled : mIsEnabled;
		}
		set {
			mIsEnabled = value;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			ShowSprite(value);
		}
	}

	/// <summary>The sprite shown while enabled; by default the sprite's name when first asked.</summary>
	public string normalSprite {
		get {
			if (mNormalSprite == null) {
				UISprite sprite = GetComponent<UISprite>();
				mNormalSprite = sprite != null ? sprite.spriteName : "";
			}
			return mNormalSprite;
		}
		set {
			string old = normalSprite;
			mNormalSprite = value ?? "";
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null && (sprite.spriteName == old || string.IsNullOrEmpty(sprite.spriteName)) && mIsEnabled)
				sprite.spriteName = mNormalSprite;
		}
	}

	void ShowSprite(bool on) {
		UISprite sprite = GetComponent<UISprite>();
		if (sprite == null) return;
		string normal = normalSprite;
		if (!on && !string.IsNullOrEmpty(disabledSprite)) sprite.spriteName = disabledSprite;
		else if (!string.IsNullOrEmpty(normal)) sprite.spriteName = normal;
	}

	/// <summary>Sent by UICamera on a tap.</summary>
	void OnClick() {
		if (!isEnabled) return;
		UIButton previous = current;
		current = this;
		try {
			EventDelegate.Execute(onClick);
		} finally {
			current = previous;
		}
	}
}

/// <summary>Scales the button while it is pressed; no one sees it here, so it does nothing.</summary>
public class UIButtonScale : MonoBehaviour
{
}

public class UIPlaySound : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		Custom
	}

	public AudioClip audioClip;
	public Trigger trigger = Trigger.OnClick;
	public float volume = 1f;
	public float pitch = 1f;

	void OnClick() {
		if (enabled && trigger == Trigger.OnClick) Play();
	}

	void OnPress(bool isPressed) {
		if (!enabled) return;
		if ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease)) Play();
	}

	public void Play() {
		NGUITools.PlaySound(audioClip, volume, pitch);
	}
}
