/*
 * Keeps a static group of TweenAlpha components, so a newly synced tween copies the progress of
 * the oldest live member and fades in phase with it. Destroyed, inactive and disabled members are
 * pruned on every sync.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TweenAlphaTogether {

	private static List<TweenAlpha> tweenGroup = new List<TweenAlpha>();

	public static void sync(GameObject o){
		TweenAlpha tween = o.GetComponent<TweenAlpha>();
		if (tween == null) return;
		TweenAlpha target = getOnGoingOne();
		if (!tweenGroup.Contains(tween)) tweenGroup.Add(tween);
		// The first tween registered has nothing to follow and keeps its own factor.
		if (target == null) return;
		tween.tweenFactor = target.tweenFactor;
	}

	private static TweenAlpha getOnGoingOne(){
		tweenGroup.RemoveAll(removingPredicate);
		if (tweenGroup.Count > 0) return tweenGroup[0];
		return null;
	}

	private static bool removingPredicate(TweenAlpha tester){
		if (tester == null) return true;
		if (!NGUITools.GetActive(tester.gameObject)) return true;
		if (!tester.enabled) return true;
		return false;
	}

}
