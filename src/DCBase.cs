/*
 * Base MonoBehaviour with shared coroutine and tween helpers: waiting while the game is paused,
 * disabling NGUI tweeners, waiting for legacy Animation clips to stop, and a button press scale
 * animation.
 */
using UnityEngine;
using System.Collections;

public class DCBase : MonoBehaviour
{
	//animation curve (0.00f,0.00f) (0.50f,1.00f) (1.00f,0.00f)
	public AnimationCurve buttonScaleCurve {
		get {
			return new AnimationCurve(
				new Keyframe(0.00f, 0.00f, 0.00f, 1.00f),
				new Keyframe(0.50f, 1.00f, 0.00f, 0.00f),
				new Keyframe(1.00f, 0.00f, 0.00f, 0.00f));
		}
	}

	public Coroutine _sync()
	{
		return StartCoroutine(PauseRoutine());
	}
	public IEnumerator PauseRoutine()
	{
		// Waits in fixed-update steps as long as time is stopped, then waits for the end of the
		// frame.
		while(Time.timeScale == 0)
			yield return new WaitForFixedUpdate();
		yield return new WaitForEndOfFrame();
	}
	public void removeTweener()
	{
		removeTweener(gameObject, false);
	}
	public void removeTweener(GameObject o, bool recursively)
	{
		UITweener[] tweeners;
		if (recursively)
		{
			// Passing true also collects tweeners on inactive children; the tweeners are disabled,
			// not removed.
			tweeners = o.GetComponentsInChildren<UITweener>(true);
		}
		else
		{
			tweeners = o.GetComponents<UITweener>();
		}
		if (tweeners != null)
		{
			for (int i = tweeners.Length - 1 ; i >= 0; --i)
			{
				tweeners[i].enabled = false;
			}
		}
	}
	public IEnumerator waitForAnimation(Animation anim){
		// Yields at least one frame before checking, so a clip started in the same frame is seen
		// as playing, and one more frame after it stops.
		do {
			yield return null;
		} while (anim.isPlaying);
		yield return null;
	}
	public IEnumerator waitForAnimation(Animation anim, string animationName){
		do {
			yield return null;
		} while (anim.IsPlaying(animationName));
		yield return null;
	}

	/*
	 * call DCBase.buttonAnimation to perform button scale animation
	 */ 
	public void buttonAnimation(GameObject o) {
		buttonAnimation(o, null, true);
	}
	public void buttonAnimation(GameObject o, System.Action done) {
		buttonAnimation(o, done, true);
	}
	public void buttonAnimation(GameObject o, System.Action done, bool disableCollider) {
		float duration = 0.2f;
		float scale = 1.2f;

		TweenScale tweenSca = TweenScale.Begin(o, duration, Vector3.one * scale);
		tweenSca.from = Vector3.one;
		tweenSca.animationCurve = buttonScaleCurve;

		// The collider's earlier state is restored when the tween set finishes, so a button can't
		// be pressed again mid-animation, while a collider that was already off stays off.
		bool colliderStatus = o.GetComponent<Collider>().enabled;
		if (disableCollider) {
			o.GetComponent<Collider>().enabled = false;
		}

		TweenSet set = TweenSet.create();
		set.addTween(tweenSca);
		set.onFinished += delegate() {
			if (disableCollider) {
				o.GetComponent<Collider>().enabled = colliderStatus;
			}

			if (done != null)
				done();
		};
	}
}
