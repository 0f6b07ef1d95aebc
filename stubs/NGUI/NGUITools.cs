// Part of the NGUI stand-in: NGUITools, NGUI's helpers for activating objects, playing UI sounds
// (there is no sound device: a source only records the clip), the UI sound volume (PlayerPrefs
// float "Sound", default 1), sizing a widget's BoxCollider and finding components above an object.
using UnityEngine;

public static class NGUITools
{
	const string SoundKey = "Sound";

	static AudioSource s_Source;

	/// <summary>The UI sound volume, 0 to 1, kept in PlayerPrefs ("Sound", default 1).</summary>
	public static float soundVolume {
		get { return PlayerPrefs.GetFloat(SoundKey, 1f); }
		set {
			if (PlayerPrefs.GetFloat(SoundKey, 1f) != value) PlayerPrefs.SetFloat(SoundKey, value);
		}
	}

	public static AudioSource PlaySound(AudioClip clip) {
		return PlaySound(clip, 1f, 1f);
	}

	public static AudioSource PlaySound(AudioClip clip, float volume) {
		return PlaySound(clip, volume, 1f);
	}

	/// <summary>
	/// Plays the clip at volume times soundVolume on a shared source (on the UI camera's object, or
	/// on a kept "NGUI Sound" object) and returns it; null, with nothing played, when there is no
	/// clip or the volume comes to 0.
	/// </summary>
	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch) {
		volume *= soundVolume;
		if (clip == null || volume <= 0.01f) return null;
		if (s_Source == null) {
			GameObject host;
			if (UICamera.currentCamera != null) {
				host = UICamera.currentCamera.gameObject;
			} else {
				host = new GameObject("NGUI Sound");
				Object.DontDestroyOnLoad(host);
			}
			s_Source = host.GetComponent<AudioSource>();
			if (s_Source == null) s_Source = host.AddComponent<AudioSource>();
		}
		s_Source.PlayOneShot(clip, volume);
		return s_Source;
	}

	/// <summary>go.SetActive(state).</summary>
	public static void SetActiveSelf(GameObject go, bool state) {
		go.SetActive(state);
	}

	/// <summary>go exists and is active in the hierarchy.</summary>
	public static bool GetActive(GameObject go) {
		return go != null && go.activeInHierarchy;
	}

	/// <summary>The behaviour exists, is enabled and its object is active in the hierarchy.</summary>
	public static bool GetActive(Behaviour mb) {
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	/// <summary>
	/// Activates go and, when every child of it is inactive, its children too (the same rule going
	/// down); deactivating only deactivates go.
	/// </summary>
	public static void SetActive(GameObject go, bool state) {
		if (go == null) return;
		if (!state) {
			go.SetActive(false);
			return;
		}
		ActivateTree(go);
	}

	static void ActivateTree(GameObject go) {
		Transform t = go.transform;
		bool allInactive = true;
		for (int i = 0; i < t.childCount; i++) {
			if (t.GetChild(i).gameObject.activeSelf) {
				allInactive = false;
				break;
			}
		}
		if (allInactive)
			for (int i = 0; i < t.childCount; i++) ActivateTree(t.GetChild(i).gameObject);
		go.SetActive(true);
	}

	/// <summary>SetActive on each direct child of go.</summary>
	public static void SetActiveChildren(GameObject go, bool state) {
		if (go == null) return;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++) SetActive(t.GetChild(i).gameObject, state);
	}

	/// <summary>The component on go or on the nearest of its ancestors; null when none has it.</summary>
	public static T FindInParents<T>(GameObject go) where T : Component {
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent) {
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}

	public static T FindInParents<T>(Transform trans) where T : Component {
		return trans == null ? null : FindInParents<T>(trans.gameObject);
	}

	/// <summary>The BoxCollider of go, added if it has none, sized to its widget.</summary>
	public static BoxCollider AddWidgetCollider(GameObject go) {
		if (go == null) return null;
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null) {
			if (go.GetComponent<Collider>() != null) return null;
			box = go.AddComponent<BoxCollider>();
		}
		UpdateWidgetCollider(go);
		return box;
	}

	/// <summary>
	/// Sizes the BoxCollider of go to its widget's rectangle (or, without a widget on go, to the
	/// rectangle around the widgets below it).
	/// </summary>
	public static void UpdateWidgetCollider(GameObject go) {
		if (go == null) return;
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null) return;
		UIWidget w = go.GetComponent<UIWidget>();
		Rect r;
		if (w != null) {
			r = w.localRect;
		} else if (!ChildrenRect(go.transform, out r)) {
			return;
		}
		box.center = new Vector3(r.x + r.width * 0.5f, r.y + r.height * 0.5f, box.center.z);
		box.size = new Vector3(r.width, r.height, 0f);
	}

	public static void UpdateWidgetCollider(GameObject go, bool considerInactive) {
		UpdateWidgetCollider(go);
	}

	// The rectangle, in root's local space, around the widgets below root.
	static bool ChildrenRect(Transform root, out Rect rect) {
		bool any = false;
		float xMin = 0f, yMin = 0f, xMax = 0f, yMax = 0f;
		foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>()) {
			Rect lr = w.localRect;
			foreach (Vector3 corner in new[] { new Vector3(lr.xMin, lr.yMin), new Vector3(lr.xMax, lr.yMax) }) {
				Vector3 p = root.InverseTransformPoint(w.transform.TransformPoint(corner));
				if (!any) {
					xMin = xMax = p.x;
					yMin = yMax = p.y;
					any = true;
				} else {
					xMin = Mathf.Min(xMin, p.x);
					xMax = Mathf.Max(xMax, p.x);
					yMin = Mathf.Min(yMin, p.y);
					yMax = Mathf.Max(yMax, p.y);
				}
			}
		}
		rect = new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
		return any;
	}
}
