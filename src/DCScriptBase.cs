/*
 * ScriptableObject base that destroys itself when disabled and offers the same button scale
 * animation as DCBase.
 */
using UnityEngine;

public class DCScriptBase : ScriptableObject
{
	void OnDisable(){
		Destroy (this);
	}
	//animation curve (0.00f,0.00f) (0.50f,1.00f) (1.00f,0.00f)
	public AnimationCurve buttonScaleCurve {
		get {
			return new AnimationCurve(
				new Keyframe(0.00f, 0.00f, 0.00f, 1.00f),
				new Keyframe(0.50f, 1.00f, 0.00f, 0.00f),
				new Keyframe(1.00f, 0.00f, 0.00f, 0.00f));
		}
	}

	/*
	 * call DCScriptBase.buttonAnimation to perform button scale animation
	 */ 
	public void buttonAnimation(GameObject o) {
		buttonAnimation(o, null);
	}
	public void buttonAnimation(GameObject o, System.Action done) {
		float duration = 0.2f;
		float scale = 1.2f;

		TweenScale tweenSca = TweenScale.Begin(o, duration, Vector3.one * scale);
		tweenSca.from = Vector3.one;
		tweenSca.animationCurve = buttonScaleCurve;
		bool colliderStatus = o.GetComponent<Collider>().enabled;
		// Unlike DCBase, the collider is always disabled; when the tween ends, every onFinished
		// handler is cleared before the collider state is restored and done is called.
		o.GetComponent<Collider>().enabled = false;
		EventDelegate.Add(tweenSca.onFinished, delegate() {
			tweenSca.onFinished.Clear();
			o.GetComponent<Collider>().enabled = colliderStatus;

			if (done != null) {
				done();
			}
		});
	}

}
