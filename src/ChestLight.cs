/*
 * Two light sprites drawn at depth 50 play a show or get clip, and the object then deactivates
 * itself. The caller passed in runs the outer coroutine, as ChestController does with
 * GamePlayManager.
 */
using UnityEngine;
using System.Collections;

public class ChestLight : DCBase {
	public UISprite lightEffect;
	public UISprite shine;
	
	void Start() {
		lightEffect.depth = 50;
		shine.depth = 50;
	}

	public void animateShow(DCBase executer) {
		executer.StartCoroutine(showAndInactivate("chest light show"));
	}

	public void animateGet(DCBase executer) {
		executer.StartCoroutine(showAndInactivate("chest light get")); 
	}
	
	IEnumerator showAndInactivate(string animationName) {
		this.GetComponent<Animation>().Play(animationName);
		yield return StartCoroutine(waitForAnimation(this.GetComponent<Animation>()));
		
		NGUITools.SetActiveSelf(gameObject, false);
	}
}
