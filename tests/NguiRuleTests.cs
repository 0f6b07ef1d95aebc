using UnityEngine;
using Xunit;

/// <summary>The press animation every button plays (DCBase.buttonAnimation), run by NGUI's tweens in game time.</summary>
public class NguiRuleTests : EngineTest
{
	static GameObject button(bool colliderEnabled) {
		GameObject go = new GameObject("button");
		go.AddComponent<BoxCollider>().enabled = colliderEnabled;
		go.AddComponent<DCBase>();
		return go;
	}

	[Fact]
	public void pressAnimationScalesBackAndGivesTheColliderItsStateBack() {
		GameObject go = button(true);
		int done = 0;
		go.GetComponent<DCBase>().buttonAnimation(go, () => done++);
		// The collider stays off while the animation plays.
		Assert.False(go.GetComponent<Collider>().enabled);

		EngineLoop.Run(0.1f);
		// At 0.1 s the button is scaled up past 1 and the callback has not run yet.
		Assert.True(go.transform.localScale.x > 1f);
		Assert.Equal(0, done);

		// At 0.6 s in total the animation is over: the callback has run once, the scale is back to
		// 1 and the collider is on again.
		EngineLoop.Run(0.5f);
		Assert.Equal(1, done);
		Assert.True(go.GetComponent<Collider>().enabled);
		Assert.Equal(Vector3.one, go.transform.localScale);

		// A button that was already switched off stays off after its animation.
		GameObject off = button(false);
		off.GetComponent<DCBase>().buttonAnimation(off, null);
		EngineLoop.Run(0.5f);
		Assert.False(off.GetComponent<Collider>().enabled);
	}

	[Fact]
	public void tweenSetFinishesOnceAfterItsSlowestTween() {
		GameObject go = new GameObject("piece");
		TweenScale scale = TweenScale.Begin(go, 0.2f, Vector3.one * 2f);
		TweenPosition move = TweenPosition.Begin(go, 0.6f, new Vector3(10f, 0f));
		TweenSet set = TweenSet.create();
		set.addTween(scale);
		set.addTween(move);
		int finished = 0;
		set.onFinished += () => finished++;

		// At 0.3 s the 0.2 s scale tween is done but the 0.6 s move is not, so the set has not
		// reported yet.
		EngineLoop.Run(0.3f);
		Assert.Equal(0, finished);
		// At 0.8 s both tweens are done, and onFinished has fired exactly once.
		EngineLoop.Run(0.5f);
		Assert.Equal(1, finished);
		Assert.Equal(new Vector3(10f, 0f), go.transform.localPosition);

		// Stopped sets never report: the tween is frozen where it was.
		TweenPosition back = TweenPosition.Begin(go, 0.6f, Vector3.zero);
		TweenSet stopped = TweenSet.create();
		stopped.addTween(back);
		stopped.onFinished += () => finished++;
		EngineLoop.Run(0.2f);
		// Stopped 0.2 s into the 0.6 s tween, so the piece is left partway between (10, 0) and
		// zero.
		stopped.stop();
		EngineLoop.Run(1f);
		Assert.Equal(1, finished);
		Assert.NotEqual(Vector3.zero, go.transform.localPosition);
	}
}
