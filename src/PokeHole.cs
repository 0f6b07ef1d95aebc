/*
 * Board cell whose sprite stays hidden while unpoked and shows a random hole style once poked.
 * Clicks reach the assigned onClick only while the sprite is hidden; otherwise an alert sound
 * plays.
 */
using UnityEngine;

public class PokeHole : DCBase {
	public UISprite sprite;
	public Vector2 point;

	public delegate void OnClickHold(PokeHole p);
	public OnClickHold onClick;

	/// <summary>
	/// Random.Range with ints excludes the upper bound, so names run from "poke hole 0" to "poke
	/// hole 7".
	/// </summary>
	static int holdStyleCount = 8;

	public void readyToPoke() {
		NGUITools.SetActiveSelf(sprite.gameObject, false);
	}
	
	public void poked() {
		sprite.spriteName = string.Format("poke hole {0}", Random.Range(0, holdStyleCount));
		NGUITools.SetActiveSelf(sprite.gameObject, true);
	}
	
	void OnClick() {
		LobbyManager lm = LobbyManager.instance;
		
		if (onClick != null && !NGUITools.GetActive(sprite.gameObject)) {
			lm.playConfirmSound();
			onClick(this);
		} else {
			lm.playAlertSound();
		}
	}

	/// <summary>
	/// Picks a random style and grows the sprite from zero to full scale over 0.2 s, waiting the
	/// same time.
	/// </summary>
	public System.Collections.IEnumerator show() {
		float duration = 0.2f;
		sprite.spriteName = string.Format("poke hole {0}", Random.Range(0, holdStyleCount));
		sprite.transform.localScale = Vector3.zero;
		NGUITools.SetActiveSelf(sprite.gameObject, true);
		
		TweenScale.Begin(sprite.gameObject, duration, Vector3.one);
		yield return new WaitForSeconds(duration);
	}
}
