/*
 * Thin wrappers around NGUI's TweenAlpha, TweenPosition and TweenScale Begin calls that set
 * ignoreTimeScale to false. The tweens they start therefore run on scaled game time, so they slow
 * or pause with Time.timeScale.
 */
using UnityEngine;

public class DCTweenAlpha {
	public static TweenAlpha Begin(GameObject go, float duration, float alpha){
		TweenAlpha tw = TweenAlpha.Begin(go, duration, alpha);
		tw.ignoreTimeScale = false;
		return tw;
	}
}

public class DCTweenPosition {
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos){
		TweenPosition tw = TweenPosition.Begin(go, duration, pos);
		tw.ignoreTimeScale = false;
		return tw;
	}

	/// <summary>
	/// Eases in and out and leaves the object active when the tween ends.
	/// </summary>
	public static TweenPosition BeginWithEase(GameObject go, float duration, Vector3 pos){
		return BeginWithEase(go, duration, pos, false);
	}

	public static TweenPosition BeginWithEase(GameObject go, float duration, Vector3 pos, bool inactiveOnEnd){
		TweenPosition tw = TweenPosition.Begin(go, duration, pos);
		tw.ignoreTimeScale = false;
		tw.method = UITweener.Method.EaseInOut;
		// The handler is added as one-shot, so it runs on the next finish only and hides go once
		// it has reached pos.
		if (inactiveOnEnd == true){
			EventDelegate.Add(tw.onFinished, ()=>{
				NGUITools.SetActiveSelf(go, false);
			}, true);
		}
		return tw;
	}
}

public class DCTweenScale {
	public static TweenScale Begin(GameObject go, float duration, Vector3 scale){
		TweenScale tw = TweenScale.Begin(go, duration, scale);
		tw.ignoreTimeScale = false;
		return tw;
	}
}
