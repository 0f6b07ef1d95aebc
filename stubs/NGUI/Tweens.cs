// Part of the NGUI stand-in: the concrete tweens TweenAlpha (widget or panel alpha),
// TweenColor (widget colour), TweenPosition (local position), TweenScale (local scale),
// TweenRotation (local rotation), TweenTransform (position, rotation and scale between two
// transforms) and TweenVolume (AudioSource volume). Each static Begin(go, duration, to) reuses
// the tween on go or adds one (UITweener.Begin), takes the current value as `from`, and with
// duration <= 0 applies `to` at once and leaves the tween disabled without running onFinished.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	float mOwnAlpha = 1f;

	// What the alpha belongs to: the widget on the object, else its panel, else the tween itself.
	public float value {
		get {
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) return w.alpha;
			UIPanel p = GetComponent<UIPanel>();
			if (p != null) return p.alpha;
			return mOwnAlpha;
		}
		set {
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) { w.alpha = value; return; }
			UIPanel p = GetComponent<UIPanel>();
			if (p != null) { p.alpha = value; return; }
			mOwnAlpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) {
		value = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha) {
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		FinishAtOnce(comp);
		return comp;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	Color mOwnColor = Color.white;

	public Color value {
		get {
			UIWidget w = GetComponent<UIWidget>();
			return w != null ? w.color : mOwnColor;
		}
		set {
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) w.color = value;
			else mOwnColor = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) {
		value = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color) {
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		FinishAtOnce(comp);
		return comp;
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value {
		get { return transform.localPosition; }
		set { transform.localPosition = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) {
		value = from * (1f - factor) + to * factor;
	}

	/// <summary>Tweens the local position to pos.</summary>
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos) {
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;
		FinishAtOnce(comp);
		return comp;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value {
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) {
		value = from * (1f - factor) + to * factor;
	}

	/// <summary>Tweens the local scale to scale.</summary>
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale) {
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		FinishAtOnce(comp);
		return comp;
	}
}

public class TweenRotation : UITweener
{
	/// <summary>Euler angles at the start and at the end.</summary>
	public Vector3 from;
	public Vector3 to;

	public Quaternion value {
		get { return transform.localRotation; }
		set { transform.localRotation = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished) {
		value = Quaternion.Slerp(Quaternion.Euler(from), Quaternion.Euler(to), factor);
	}

	/// <summary>Tweens the local rotation to rot.</summary>
	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot) {
		TweenRotation comp = Begin<TweenRotation>(go, duration);
		comp.from = comp.value.eulerAngles;
		comp.to = rot.eulerAngles;
		FinishAtOnce(comp);
		return comp;
	}
}

public class TweenTransform : UITweener
{
	Transform mFrom;
	Transform mTo;

	// Where `from` was when the tween began (it may be the moving transform itself).
	Vector3 mStartPosition;
	Quaternion mStartRotation = Quaternion.identity;
	Vector3 mStartScale = Vector3.one;

	void TakeStart() {
		Transform f = mFrom != null ? mFrom : transform;
		mStartPosition = f.position;
		mStartRotation = f.rotation;
		mStartScale = f.localScale;
	}

	/// <summary>From where `from` was at Begin to where `to` is now: world position and rotation, local scale.</summary>
	protected override void OnUpdate(float factor, bool isFinished) {
		if (mTo == null) return;
		Transform t = transform;
		t.position = mStartPosition * (1f - factor) + mTo.position * factor;
		t.rotation = Quaternion.Slerp(mStartRotation, mTo.rotation, factor);
		t.localScale = mStartScale * (1f - factor) + mTo.localScale * factor;
	}

	public static TweenTransform Begin(GameObject go, float duration, Transform from, Transform to) {
		TweenTransform comp = Begin<TweenTransform>(go, duration);
		comp.mFrom = from;
		comp.mTo = to;
		comp.TakeStart();
		FinishAtOnce(comp);
		return comp;
	}
}

public class TweenVolume : UITweener
{
	public float from = 1f;
	public float to = 1f;

	float mOwnVolume = 1f;

	public float value {
		get {
			AudioSource source = GetComponent<AudioSource>();
			return source != null ? source.volume : mOwnVolume;
		}
		set {
			AudioSource source = GetComponent<AudioSource>();
			if (source != null) source.volume = value;
			else mOwnVolume = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished) {
		value = Mathf.Lerp(from, to, factor);
	}

	/// <summary>Tweens the volume of the AudioSource on go to targetVolume.</summary>
	public static TweenVolume Begin(GameObject go, float duration, float targetVolume) {
		TweenVolume comp = Begin<TweenVolume>(go, duration);
		comp.from = comp.value;
		comp.to = targetVolume;
		FinishAtOnce(comp);
		return comp;
	}
}
