// Part of the NGUI stand-in: UIPanel (a group of widgets with alpha, depth, sorting order and a
// clip region), UIRoot (the top of a UI tree; Broadcast sends a message through every active
// one) and UIAnchor (keeps an object at a side of a container widget, plus a pixel offset).
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public delegate void OnClippingMoved(UIPanel panel);

	/// <summary>Called when the clip region moves (UIScrollView moving its content).</summary>
	public OnClippingMoved onClipMove;

	public bool widgetsAreStatic;

	float mAlpha = 1f;
	int mDepth;
	int mSortingOrder;
	Vector2 mClipOffset = Vector2.zero;
	Vector4 mClipRegion = new Vector4(0f, 0f, Screen.width, Screen.height);

	public float alpha {
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth {
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int sortingOrder {
		get { return mSortingOrder; }
		set { mSortingOrder = value; }
	}

	/// <summary>The clip region as the inspector sets it: centre x, y, width, height.</summary>
	public Vector4 baseClipRegion {
		get { return mClipRegion; }
		set { mClipRegion = value; }
	}

	/// <summary>How far the clip region has moved from where it was set.</summary>
	public Vector2 clipOffset {
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	/// <summary>The clip region's corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
	public Vector3[] worldCorners {
		get {
			float cx = mClipRegion.x + mClipOffset.x;
			float cy = mClipRegion.y + mClipOffset.y;
			float hw = mClipRegion.z * 0.5f;
			float hh = mClipRegion.w * 0.5f;
			Transform t = transform;
			return new Vector3[] {
				t.TransformPoint(new Vector3(cx - hw, cy - hh)),
				t.TransformPoint(new Vector3(cx - hw, cy + hh)),
				t.TransformPoint(new Vector3(cx + hw, cy + hh)),
				t.TransformPoint(new Vector3(cx + hw, cy - hh))
			};
		}
	}

	/// <summary>Moves the clip region by the offset (in local space) and reports the move.</summary>
	internal void MoveClip(Vector2 offset) {
		mClipOffset += offset;
		if (onClipMove != null) onClipMove(this);
	}
}

public class UIRoot : MonoBehaviour
{
	static readonly List<UIRoot> s_Roots = new List<UIRoot>();

	void OnEnable() {
		if (!s_Roots.Contains(this)) s_Roots.Add(this);
	}

	void OnDisable() {
		s_Roots.Remove(this);
	}

	/// <summary>BroadcastMessage(funcName, param) through the tree of every active UIRoot.</summary>
	public static void Broadcast(string funcName, object param) {
		foreach (UIRoot root in s_Roots.ToArray()) {
			if (root == null || !root.isActiveAndEnabled) continue;
			root.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center
	}

	public Side side = Side.Center;
	public Vector2 pixelOffset = Vector2.zero;
	public Vector2 relativeOffset = Vector2.zero;
	/// <summary>Place the object once, then disable the anchor.</summary>
	public bool runOnlyOnce = true;

	GameObject mContainer;

	/// <summary>The object whose widget the anchor sides refer to.</summary>
	public GameObject container {
		get { return mContainer; }
		set { mContainer = value; }
	}

	void Update() {
		Place();
		if (runOnlyOnce) enabled = false;
	}

	/// <summary>
	/// Puts the object at the chosen side of the container's widget rectangle (or at the
	/// container's position when it has no widget), moved by the offsets.
	/// </summary>
	void Place() {
		if (mContainer == null) return;
		Transform parent = transform.parent;
		Vector3 point = Vector3.zero;
		UIWidget w = mContainer.GetComponent<UIWidget>();
		if (w != null) {
			Rect r = w.localRect;
			Vector2 s = SideFactor(side);
			point = new Vector3(r.x + r.width * s.x + relativeOffset.x * r.width, r.y + r.height * s.y + relativeOffset.y * r.height);
		}
		Vector3 world = mContainer.transform.TransformPoint(point);
		Vector3 local = parent == null ? world : parent.InverseTransformPoint(world);
		local.x += pixelOffset.x;
		local.y += pixelOffset.y;
		local.z = transform.localPosition.z;
		transform.localPosition = local;
	}

	static Vector2 SideFactor(Side s) {
		switch (s) {
		case Side.BottomLeft: return new Vector2(0f, 0f);
		case Side.Left: return new Vector2(0f, 0.5f);
		case Side.TopLeft: return new Vector2(0f, 1f);
		case Side.Top: return new Vector2(0.5f, 1f);
		case Side.TopRight: return new Vector2(1f, 1f);
		case Side.Right: return new Vector2(1f, 0.5f);
		case Side.BottomRight: return new Vector2(1f, 0f);
		case Side.Bottom: return new Vector2(0.5f, 0f);
		default: return new Vector2(0.5f, 0.5f);
		}
	}
}
