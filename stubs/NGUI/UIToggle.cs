// Part of the NGUI stand-in: UIToggle (a check box, or a radio button when it has a group: turning
// one on turns the others of its group off; every change runs onChange) and UIInput (a text field:
// setting value runs onChange when the text changes; Submit runs onSubmit; its label shows the
// value, or defaultText while the value is empty).
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	static readonly List<UIToggle> s_Toggles = new List<UIToggle>();

	/// <summary>The toggle whose onChange is running.</summary>
	public static UIToggle current;

	/// <summary>Radio group; 0 for none.</summary>
	public int group;

	/// <summary>Whether a tap may turn off the one radio button of a group that is on.</summary>
	public bool optionCanBeNone;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	bool mValue;

	public bool value {
		get { return mValue; }
		set { Set(value); }
	}

	/// <summary>The first live toggle of the group that is on, or null.</summary>
	public static UIToggle GetActiveToggle(int group) {
		s_Toggles.RemoveAll(t => t == null);
		foreach (UIToggle t in s_Toggles)
			if (t.group == group && t.mValue) return t;
		return null;
	}

	void Awake() {
		Register();
	}

	void OnDestroy() {
		s_Toggles.Remove(this);
	}

	void Register() {
		if (!s_Toggles.Contains(this)) s_Toggles.Add(this);
	}

	/// <summary>A tap flips it; a radio button that is on stays on unless optionCanBeNone.</summary>
	void OnClick() {
		if (!enabled) return;
		if (mValue && group != 0 && !optionCanBeNone) return;
		value = !mValue;
	}

	void Set(bool state) {
		Register();
		if (mValue == state) return;
		if (state && group != 0) {
			s_Toggles.RemoveAll(t => t == null);
			foreach (UIToggle other in s_Toggles.ToArray())
				if (other != this && other.group == group && other.mValue) other.Set(false);
		}
		mValue = state;
		UIToggle previous = current;
		current = this;
		try {
			EventDelegate.Execute(onChange);
		} finally {
			current = previous;
		}
	}
}

public class UIInput : MonoBehaviour
{
	/// <summary>The input whose onChange or onSubmit is running.</summary>
	public static UIInput current;

	/// <summary>The label that shows the text.</summary>
	public UILabel label;

	/// <summary>Longest text kept (0: no limit).</summary>
	public int characterLimit;

	public List<EventDelegate> onChange = new List<EventDelegate>();
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	string mValue = "";
	string mDefaultText = "";
	bool mDefaultTaken;

	/// <summary>The text; setting a different text runs onChange.</summary>
	public string value {
		get { return mValue; }
		set {
			string v = value ?? "";
			if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
			if (v == mValue) return;
			mValue = v;
			UpdateLabel();
			UIInput previous = current;
			current = this;
			try {
				EventDelegate.Execute(onChange);
			} finally {
				current = previous;
			}
		}
	}

	/// <summary>The text shown while the value is empty.</summary>
	public string defaultText {
		get { return mDefaultText; }
		set {
			mDefaultTaken = true;
			mDefaultText = value ?? "";
			UpdateLabel();
		}
	}

	void Start() {
		// A label's own text, as the scene gave it, is the placeholder until one is set.
		if (!mDefaultTaken && label != null) {
			mDefaultTaken = true;
			mDefaultText = label.text;
		}
		UpdateLabel();
	}

	void UpdateLabel() {
		if (label != null) label.text = mValue.Length > 0 ? mValue : mDefaultText;
	}

}
