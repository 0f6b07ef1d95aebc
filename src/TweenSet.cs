/*
 * Groups UI tweens and raises onFinished once the number of finish callbacks equals the number of
 * tweens added, for example on the third of three. stop then removes every finish handler,
 * disables the tweens and drops all onFinished subscribers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TweenSet : DCScriptBase {
	public delegate void Callback();
	public event Callback onFinished;
	private int finishedCount;
	private List<UITweener> _list = new List<UITweener>(4);

	public static TweenSet create(){
		return ScriptableObject.CreateInstance<TweenSet>();
	}

	public void stop(){
		for (int i=0; i<_list.Count; i++) {
			if (_list[i] != null) {
				UITweener tween = _list[i] as UITweener;
				if (tween.onFinished != null) {
					// Walks backwards so that removing entries doesn't shift the ones still to
					// visit.
					for (int j=tween.onFinished.Count-1; j>=0; j--) tween.RemoveOnFinished(tween.onFinished[j]);
				}
				tween.enabled = false;
			}
		}
		onFinished = null;
	}

	public void addTween(UITweener tween){
		tween.ignoreTimeScale = false;
		tween.SetOnFinished(checkAllFinish);
		_list.Add(tween);
	}

	private void checkAllFinish(){
		finishedCount++;
		if (finishedCount == _list.Count) {
			if (onFinished != null) onFinished();
			stop();
		}
	}

	void OnDestroy(){
		stop();
		_list.Clear();
		_list = null;
		onFinished = null;
	}
}
