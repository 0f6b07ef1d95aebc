// Part of the NGUI stand-in: UICamera, NGUI's input dispatcher on the UI camera. There is no
// screen to touch: the player (or a test) delivers a tap with UICamera.Tap(go), which does what
// NGUI does for a touch that hits go's collider: the pressed object is go, onPress(go, true),
// OnPress(true), go becomes the selected object (OnSelect(false) to the old one, OnSelect(true) to
// go), onPress(go, false), OnPress(false), then OnClick (UIButton runs its onClick list on it).
// TapNothing() is a touch that hits no collider: it goes to fallThrough the same way. Press(go) and
// Release() split a tap in two, for a touch that is held (a long press).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public delegate void BoolDelegate(GameObject go, bool state);

	/// <summary>One touch (or the mouse); `pressed` is the object it went down on.</summary>
	public class MouseOrTouch
	{
		public GameObject pressed;
	}

	/// <summary>Told of every press and release, before the object itself.</summary>
	public static BoolDelegate onPress;

	/// <summary>The camera of the first UICamera enabled (kept while it lives).</summary>
	public static Camera currentCamera;

	/// <summary>The touch being delivered.</summary>
	public static MouseOrTouch currentTouch = new MouseOrTouch();

	/// <summary>Receives the touches that hit no collider.</summary>
	public static GameObject fallThrough;

	static GameObject s_Selected;

	/// <summary>The selected object; changing it sends OnSelect(false) to the old one and OnSelect(true) to the new one.</summary>
	public static GameObject selectedObject {
		get { return s_Selected; }
		set {
			if (s_Selected == value) return;
			GameObject old = s_Selected;
			s_Selected = value;
			if (old != null) old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			if (s_Selected != null && ReferenceEquals(s_Selected, value))
				s_Selected.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>Whether go is the object the current touch is pressing.</summary>
	public static bool IsPressed(GameObject go) {
		return go != null && currentTouch != null && currentTouch.pressed == go;
	}

	void OnEnable() {
		if (currentCamera == null) currentCamera = GetComponent<Camera>();
	}

	/// <summary>
	/// A tap on go: false, with nothing sent, when go is null, inactive or has no enabled collider;
	/// otherwise the press and the release (with its click) are delivered as NGUI does, and true.
	/// </summary>
	public static bool Tap(GameObject go) {
		if (!Press(go)) return false;
		Release();
		return true;
	}

	/// <summary>
	/// A tap on empty space: delivered to fallThrough (which needs no collider); false when there is
	/// no fallThrough object.
	/// </summary>
	public static bool TapNothing() {
		GameObject go = fallThrough;
		if (go == null) return false;
		PressObject(go);
		Release();
		return true;
	}

	/// <summary>
	/// The first half of a tap: go becomes the pressed object, onPress(go, true), OnPress(true),
	/// and go is selected. A touch still held is released first.
	/// </summary>
	public static bool Press(GameObject go) {
		if (go == null || !go.activeInHierarchy || !HasEnabledCollider(go)) return false;
		PressObject(go);
		return true;
	}

	/// <summary>
	/// The second half: onPress(go, false), OnPress(false), OnClick, and nothing is pressed any
	/// more. False when nothing was pressed.
	/// </summary>
	public static bool Release() {
		if (currentTouch == null) currentTouch = new MouseOrTouch();
		MouseOrTouch touch = currentTouch;
		GameObject go = touch.pressed;
		if (go == null) return false;
		try {
			if (onPress != null) onPress(go, false);
			go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		} catch (System.Exception e) {
			// As in the engine, a script's exception is logged and this step of the touch goes no further.
			Debug.LogException(e);
		} finally {
			touch.pressed = null;
		}
		return true;
	}

	static void PressObject(GameObject go) {
		if (currentTouch == null) currentTouch = new MouseOrTouch();
		if (currentTouch.pressed != null) Release();
		MouseOrTouch touch = currentTouch;
		touch.pressed = go;
		try {
			if (onPress != null) onPress(go, true);
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			selectedObject = go;
		} catch (System.Exception e) {
			Debug.LogException(e);
		}
	}

	static bool HasEnabledCollider(GameObject go) {
		foreach (Collider c in go.GetComponents<Collider>())
			if (c.enabled) return true;
		return false;
	}
}
