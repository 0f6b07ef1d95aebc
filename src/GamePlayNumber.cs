/*
 * Animates a floating number label. changeStyle sets the label's scale and colour for each kind of
 * value. jump moves the label upward while enlarging it, then hands it to the prefab center's
 * hideObject when the move ends. jumpWithDelay hides the label, waits, then jumps toward a
 * randomly chosen left or right diagonal.
 */
using UnityEngine;
using System.Collections;

public class GamePlayNumber : DCBase
{
	public UILabel label;

	public enum Style {
		Normal,
		Damage,
		Heal,
		SP,
		Critical,
	}

	/// <summary>
	/// Two diagonal targets, 40 units left or right and 50 units up from the start position.
	/// </summary>
	Vector3[] randomOffset = new Vector3[] { new Vector3(40, 50), new Vector3(-40, 50) };

	public void changeStyle(Style style){
		switch (style) {
		case Style.Normal:
			normalStyle ();
			break;
		case Style.Damage:
			damageStyle ();
			break;
		case Style.Heal:
			healStyle ();
			break;
		case Style.SP:
			spStyle ();
			break;
		case Style.Critical:
			criticalStyle ();
			break;
		// Reached only by values outside the defined styles, which get the damage look.
		default:
			damageStyle ();
			break;
		}
	}

	public void jump() {
		jump (transform.localPosition, new Vector3 (0, 64));
	}

	/// <summary>
	/// The tween starts 16 units below fromPosition and eases out over one second; the default jump
	/// from (0,0) runs from (0,-16) to (0,64). The scale tween ends at 0.8 seconds, before the move
	/// does.
	/// </summary>
	public void jump(Vector3 fromPosition, Vector3 destinationOffset) {
		float duration = 1;
		GamePlayManager gm = GamePlayManager.instance;

		Vector3 destination = fromPosition + destinationOffset;
		TweenPosition tweenPos = DCTweenPosition.Begin (gameObject, duration, destination);
		tweenPos.from = fromPosition + new Vector3(0, -16);
		tweenPos.method = UITweener.Method.EaseOut;
		EventDelegate.Add (tweenPos.onFinished, delegate {
			// Clears the tween's finish callbacks before hiding, so a reused object does not run
			// this handler again.
			tweenPos.onFinished.Clear();
			gm.prefabCenter.hideObject(this);
		}, true);

		TweenScale ts = DCTweenScale.Begin (gameObject, duration * 0.8f, Vector3.one * 2.5f);
		ts.animationCurve = gm.uiController.buttonScaleCurve;
	}

	public void jumpWithDelay(float delay) {
		StartCoroutine (_jumpWithDelay (delay));
	}

	IEnumerator _jumpWithDelay(float delay) {
		// Keeps the label invisible while waiting so it does not show at its start position.
		label.alpha = 0;
		yield return new WaitForSeconds (delay);
		label.alpha = 1;
		this.jump (transform.localPosition, getRandomJumpOffset());
	}

	Vector3 getRandomJumpOffset() {
		// Random.Range with integers excludes the upper bound, so this picks index 0 or 1.
		return randomOffset [Random.Range (0, randomOffset.Length)];
	}

	void normalStyle() {
		label.transform.localScale = Vector3.one * 0.75f;
		label.color = Constants.NormalColor;
		label.depth = 55;
	}

	void damageStyle(){
		label.transform.localScale = Vector3.one * 0.75f;
		label.color = Constants.DamageColor;
		label.depth = 55;
	}

	void healStyle() {
		label.transform.localScale = Vector3.one * 0.75f;
		label.color = Constants.PositiveColor;
		label.depth = 55;
	}

	void spStyle() {
		label.transform.localScale = Vector3.one * 0.75f;
		label.color = Constants.FullSPColor;
		label.depth = 55;
	}

	void criticalStyle() {
		// Critical numbers are drawn at full scale, larger than the 0.75 used by the other styles.
		label.transform.localScale = Vector3.one * 1f;
		label.color = Constants.CriticalColor;
		label.depth = 55;
	}
}
