// Part of the NGUI stand-in: UITweener, the base of NGUI's tweens. A tween moves a factor from 0
// to 1 over `duration` seconds in its Update (game time, or real time when ignoreTimeScale, the
// default), after `delay`; each frame it applies method and animationCurve to the factor and
// hands the result to the concrete tween. A Once tween that reaches the end applies the end value,
// disables itself, then runs onFinished (one-shot entries are removed). Loop and PingPong never
// finish. A disabled tween is frozen.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong
	}

	/// <summary>The tween whose onFinished is running.</summary>
	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve = DefaultCurve();
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	float mFactor;
	float mDirection = 1f;
	bool mStarted;
	float mStartTime;

	static AnimationCurve DefaultCurve() {
		return new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	}

	/// <summary>How far along the tween is, 0 to 1.</summary>
	public float tweenFactor {
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	/// <summary>The factor's change per second (negative when playing backwards).</summary>
	public float amountPerDelta {
		get { return duration > 0f ? mDirection / duration : 1000f * mDirection; }
	}

	float Now {
		get { return ignoreTimeScale ? Time.unscaledTime : Time.time; }
	}

	void Update() {
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted) {
			mStarted = true;
			mStartTime = Now + delay;
		}
		if (Now < mStartTime) return;

		mFactor += amountPerDelta * delta;

		if (style == Style.Loop) {
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
			else if (mFactor < 0f) mFactor += Mathf.Ceil(-mFactor);
		} else if (style == Style.PingPong) {
			if (mFactor > 1f) {
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mDirection = -mDirection;
			} else if (mFactor < 0f) {
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mDirection = -mDirection;
			}
		}

		bool finished = style == Style.Once && (duration <= 0f || mFactor >= 1f || mFactor <= 0f && mDirection < 0f);
		if (!finished) {
			Sample(mFactor, false);
			return;
		}

		mFactor = Mathf.Clamp01(mFactor);
		Sample(mFactor, true);
		enabled = false;
		UITweener previous = current;
		current = this;
		try {
			EventDelegate.Execute(onFinished);
		} finally {
			current = previous;
		}
	}

	/// <summary>Applies the tween at that factor (after method and curve).</summary>
	public void Sample(float factor, bool isFinished) {
		float val = Mathf.Clamp01(factor);
		switch (method) {
		case Method.EaseIn: val = 1f - Mathf.Cos(val * Mathf.PI * 0.5f); break;
		case Method.EaseOut: val = Mathf.Sin(val * Mathf.PI * 0.5f); break;
		case Method.EaseInOut: val = 0.5f - 0.5f * Mathf.Cos(val * Mathf.PI); break;
		case Method.BounceIn: val = 1f - Bounce(1f - val); break;
		case Method.BounceOut: val = Bounce(val); break;
		}
		if (animationCurve != null) val = animationCurve.Evaluate(val);
		OnUpdate(val, isFinished);
	}

	// A ball dropped from 1 bouncing three times, landing at 1 when t is 1.
	static float Bounce(float t) {
		const float n = 7.5625f, d = 2.75f;
		if (t < 1f / d) return n * t * t;
		if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
		if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
		t -= 2.625f / d;
		return n * t * t + 0.984375f;
	}

	/// <summary>Applies the tweened value; factor is 0 at the start and 1 at the end.</summary>
	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Makes onFinished hold only this callback.</summary>
	public void SetOnFinished(EventDelegate.Callback del) {
		EventDelegate.Set(onFinished, del);
	}

	public void RemoveOnFinished(EventDelegate del) {
		if (onFinished != null) onFinished.Remove(del);
	}

	/// <summary>
	/// The tween of type T on go (reused, or added): duration set, factor 0, style Once, the
	/// default curve, forward, delay counted again, enabled. onFinished, method, delay and
	/// ignoreTimeScale keep their values.
	/// </summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener {
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.style = Style.Once;
		comp.animationCurve = DefaultCurve();
		comp.enabled = true;
		return comp;
	}

	/// <summary>
	/// For the static Begin of each tween: a tween with duration &lt;= 0 takes its end value at once
	/// and is disabled; onFinished does not run.
	/// </summary>
	protected static void FinishAtOnce(UITweener tween) {
		if (tween.duration > 0f) return;
		tween.mFactor = 1f;
		tween.Sample(1f, true);
		tween.enabled = false;
	}
}
