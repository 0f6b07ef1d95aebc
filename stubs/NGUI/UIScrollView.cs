// Part of the NGUI stand-in: the scrolling and value controls. UIProgressBar (UISlider and
// UIScrollBar derive from it) holds a value from 0 to 1 and its background/foreground widgets;
// UIScrollView moves its content under its panel's clip region and tells the panel
// (onClipMove); UIDragScrollView names the scroll view that drags on its object move;
// UICenterOnChild reports the child it centres on, and UICenterOnClick centres on its tapped
// object; UITextList keeps lines of text.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	/// <summary>The bar whose onChange is running.</summary>
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	float mValue = 1f;
	UIWidget mBG;
	UIWidget mFG;

	/// <summary>0 to 1; a change runs onChange.</summary>
	public float value {
		get { return mValue; }
		set {
			float v = Mathf.Clamp01(value);
			if (v == mValue) return;
			mValue = v;
			UIProgressBar previous = current;
			current = this;
			try {
				EventDelegate.Execute(onChange);
			} finally {
				current = previous;
			}
		}
	}

	/// <summary>The widget on the bar's object, else a "Background" child sprite made when first asked.</summary>
	public UIWidget backgroundWidget {
		get {
			if (mBG == null) {
				mBG = GetComponent<UIWidget>();
				if (mBG == null) mBG = ChildSprite("Background");
			}
			return mBG;
		}
		set { mBG = value; }
	}

	/// <summary>A "Foreground" child sprite made when first asked, unless one was set.</summary>
	public UIWidget foregroundWidget {
		get {
			if (mFG == null) mFG = ChildSprite("Foreground");
			return mFG;
		}
		set { mFG = value; }
	}

	UIWidget ChildSprite(string childName) {
		Transform existing = transform.Find(childName);
		if (existing != null) {
			UIWidget w = existing.GetComponent<UIWidget>();
			if (w != null) return w;
			return existing.gameObject.AddComponent<UISprite>();
		}
		GameObject go = new GameObject(childName);
		go.transform.SetParent(transform, false);
		return go.AddComponent<UISprite>();
	}
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UIProgressBar
{
	float mBarSize = 1f;

}

public class UIScrollView : MonoBehaviour
{
	public enum DragEffect
	{
		None,
		Momentum,
		MomentumAndSpring
	}

	public enum Movement
	{
		Horizontal,
		Vertical,
		Unrestricted
	}

	public Movement movement = Movement.Vertical;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public float scrollWheelFactor = 0.25f;

	/// <summary>The bar that shows where the view is (0 top, 1 bottom).</summary>
	public UIProgressBar verticalScrollBar;

	UIPanel mPanel;

	public UIPanel panel {
		get {
			if (mPanel == null) mPanel = GetComponent<UIPanel>();
			return mPanel;
		}
	}

	/// <summary>There are no content bounds to measure here: the bars keep their values.</summary>
	public void UpdateScrollbars() { }

	/// <summary>As the mouse wheel does: moves the content by delta (times scrollWheelFactor, in units of 100).</summary>
	public void Scroll(float delta) {
		float amount = delta * scrollWheelFactor * 100f;
		if (movement == Movement.Horizontal) MoveRelative(new Vector3(amount, 0f, 0f));
		else MoveRelative(new Vector3(0f, amount, 0f));
	}

	/// <summary>
	/// Moves the content (this object) by the local offset; the panel's clip region moves back by
	/// the same amount so it stays where it is on screen, and the panel reports the move.
	/// </summary>
	public void MoveRelative(Vector3 relative) {
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null) p.MoveClip(new Vector2(-relative.x, -relative.y));
	}
}

public class UIDragScrollView : MonoBehaviour
{
	/// <summary>The scroll view that drags here move; the nearest one above when not set.</summary>
	public UIScrollView scrollView;

	void OnEnable() {
		if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
	}
}

public class UICenterOnChild : MonoBehaviour
{
	public delegate void OnCenterCallback(GameObject centeredObject);

	/// <summary>Called with the object centred on.</summary>
	public OnCenterCallback onCenter;

	GameObject mCenteredObject;

	/// <summary>Centres on target (a child of the scroll view's content) and calls onCenter with it.</summary>
	public void CenterOn(Transform target) {
		if (target == null) return;
		mCenteredObject = target.gameObject;
		if (onCenter != null) onCenter(mCenteredObject);
	}
}

/// <summary>On a tap, the UICenterOnChild above centres on this object.</summary>
public class UICenterOnClick : MonoBehaviour
{
	void OnClick() {
		UICenterOnChild center = NGUITools.FindInParents<UICenterOnChild>(gameObject);
		if (center != null && center.enabled) center.CenterOn(transform);
	}
}

public class UITextList : MonoBehaviour
{
	/// <summary>The bar that shows how far the text is scrolled.</summary>
	public UIProgressBar scrollBar;

	/// <summary>Most lines kept; older ones are dropped.</summary>
	public int paragraphHistory = 100;

	readonly List<string> mParagraphs = new List<string>();
	float mScroll;

	/// <summary>0 (top) to 1 (bottom); the scroll bar follows.</summary>
	public float scrollValue {
		get { return mScroll; }
		set {
			mScroll = Mathf.Clamp01(value);
			if (scrollBar != null) scrollBar.value = mScroll;
		}
	}

	public void Add(string text) {
		mParagraphs.Add(text ?? "");
		while (paragraphHistory > 0 && mParagraphs.Count > paragraphHistory) mParagraphs.RemoveAt(0);
		UpdateLabel();
	}

	public void Clear() {
		mParagraphs.Clear();
		UpdateLabel();
	}

	// The label on the same object shows the lines.
	void UpdateLabel() {
		UILabel label = GetComponent<UILabel>();
		if (label != null) label.text = string.Join("\n", mParagraphs);
	}
}
