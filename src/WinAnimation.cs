/*
 * Runs the win banner: the lights, mask and caption appear at once, the backing at 0.3 seconds,
 * and the line and first star set at 0.5. At 2.8 seconds the backing and first stars are
 * destroyed, the second star set is shown and toShowDialog, if given, is invoked.
 */
using UnityEngine;
using System;
using System.Collections;

public class WinAnimation : DCBase {

	public LightAnimation lightGroup;
	public UISprite mask;
	public UISprite caption;
	public UISprite line;
	public UISprite backing;
	public UISprite[] stars;
	public UISprite[] stars2;

	public Coroutine startAnimation(Action toShowDialog){
		setupDepth();
		return StartCoroutine(_startAnimation(toShowDialog));
	}

	IEnumerator _startAnimation(Action toShowDialog){
		lightGroup.startAnimation();
		NGUITools.SetActiveSelf(mask.gameObject, true);
		NGUITools.SetActiveSelf(caption.gameObject, true);
		yield return new WaitForSeconds(0.3f);
		NGUITools.SetActiveSelf(backing.gameObject, true);
		yield return new WaitForSeconds(0.2f);
		NGUITools.SetActiveSelf(line.gameObject, true);
		foreach (UISprite star in stars) NGUITools.SetActiveSelf(star.gameObject, true);
		yield return new WaitForSeconds(2.3f);
		Destroy(backing.gameObject);
		foreach (UISprite star in stars) Destroy(star.gameObject);
		foreach (UISprite star in stars2) NGUITools.SetActiveSelf(star.gameObject, true);
		if (toShowDialog != null) toShowDialog();
	}

	private void setupDepth(){
		mask.depth = 91;
		backing.depth = 92;
		line.depth = 93;
		caption.depth = 96;
		// Both star sets sit at depth 94, between the line at 93 and the lights at 95.
		for (int i=0; i<stars.Length; i++) stars[i].depth = 94;
		for (int i=0; i<stars2.Length; i++) stars2[i].depth = 94;
	}
}
