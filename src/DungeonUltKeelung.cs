/*
 * Plays a word-by-word title sequence: each word fades in while shrinking from double size to
 * normal, then the screen shakes briefly. After the last word, all words slide to their exit
 * positions while fading out, and the whole object deactivates. OnEnable resets every word, so the
 * sequence replays each time the object is enabled. words, activePosition and inactivePosition are
 * paired by index, so both position arrays need at least as many entries as words.
 */
using UnityEngine;
using System.Collections;

public class DungeonUltKeelung : DCBase {

	public GameObject[] words;
	public GameObject[] activePosition;
	public GameObject[] inactivePosition;

	void OnEnable(){
		for (int i=0; i<words.Length; i++) {
			UIWidget w = words[i].GetComponent<UIWidget>();
			w.alpha = 0f;
			words[i].transform.localScale = Vector3.one*2f;
			words[i].transform.localPosition = activePosition[i].transform.localPosition;
			NGUITools.SetActiveSelf(words[i], false);
		}
	}

	/// <summary>
	/// Returns the coroutine so a caller can yield on it; with three words it lasts 3 × (0.5 + 0.3)
	/// + 0.7 + 0.5 = 3.6 seconds.
	/// </summary>
	public  Coroutine performAnimation(){
		return StartCoroutine(_perform());
	}

	IEnumerator _perform(){
		float moveDuration = 0.5f;
		var wait = new WaitForSeconds(moveDuration);
		var delay = new WaitForSeconds(0.3f);
		var boundaryAmount = new Vector3(-0.05f, -0.05f);
		for (int i=0; i<words.Length; i++) {
			showWord(words[i], moveDuration);
			yield return wait;
			base.StartCoroutine(GamePlayManager.instance.uiController.shakeScreen(0.4f, boundaryAmount));
			yield return delay;
		}
		yield return new WaitForSeconds(0.7f);

		float leaveDuration = 0.5f;
		for (int i=0; i<words.Length; i++) moveWord(words[i], inactivePosition[i], leaveDuration);
		yield return new WaitForSeconds(leaveDuration);
		NGUITools.SetActiveSelf(gameObject, false);
	}

	void showWord(GameObject o, float duration){
		NGUITools.SetActiveSelf(o, true);
		TweenAlpha ta = TweenAlpha.Begin(o, duration, 1f);
		ta.ignoreTimeScale = false;
		ta.method = UITweener.Method.EaseIn;
		TweenScale ts = TweenScale.Begin(o, duration, Vector3.one);
		ts.ignoreTimeScale = false;
		ts.method = UITweener.Method.EaseIn;
	}

	void moveWord(GameObject o, GameObject to, float duration){
		TweenPosition tp = TweenPosition.Begin(o, duration, to.transform.localPosition);
		tp.ignoreTimeScale = false;
		tp.method = UITweener.Method.EaseOut;
		TweenAlpha ta = TweenAlpha.Begin(o, duration, 0f);
		ta.ignoreTimeScale = false;
		ta.method = UITweener.Method.EaseOut;
	}

}
