/*
 * Plays the chest explosion clip on this object's Animation, waits for it to finish and then
 * deactivates the object; the outer coroutine runs on the GamePlayManager instance.
 */
using UnityEngine;
using System.Collections;

public class ChestExplosion : DCBase {
	public void animateExplosion() {
		GamePlayManager.instance.StartCoroutine(showAndInactivate("chest explosion"));
	}
	
	IEnumerator showAndInactivate(string animationName) {
		this.GetComponent<Animation>().Play(animationName);
		yield return StartCoroutine(waitForAnimation(this.GetComponent<Animation>()));
		
		NGUITools.SetActiveSelf(gameObject, false);
	}
}
