/*
 * Runs the lose banner: the lights, mask and caption appear at once, the backing at 0.5 seconds
 * and the line at 0.7. At 3.0 seconds the backing is destroyed and toShowDialog, if given, is
 * invoked.
 */
using UnityEngine;
using System;
using System.Collections;

public class LoseAnimation : DCBase {

	public LightAnimation lightGroup;
	public UISprite mask;
	public UISprite caption;
	public UISprite line;
	public UISprite backing;

	public Coroutine startAnimation(Action toShowDialog){
		setupDepth();
		return StartCoroutine(_startAnimation(toShowDialog));
	}

	IEnumerator _startAnimation(Action toShowDialog){
		lightGroup.startAnimation();
		NGUITools.SetActiveSelf(mask.gameObject, true);
		NGUITools.SetActiveSelf(caption.gameObject, true);
		yield return new WaitForSeconds(0.5f);
		NGUITools.SetActiveSelf(backing.gameObject, true);
		yield return new WaitForSeconds(0.2f);
		NGUITools.SetActiveSelf(line.gameObject, true);
		yield return new WaitForSeconds(2.3f);
		Destroy(backing.gameObject);
		if (toShowDialog != null) toShowDialog();
	}

	private void setupDepth(){
		// Depths stack mask, backing and line below the lights at 95, with the caption on top at
		// 96.
		mask.depth = 91;
		backing.depth = 92;
		line.depth = 93;
		caption.depth = 96;
	}
}
