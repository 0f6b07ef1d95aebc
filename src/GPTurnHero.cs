/*
 * An FSM state that runs at the start of the hero's turn. On enter it keeps the owner, pulses a
 * glow over the player name and tells the castle controller the turn has started. On exit it swaps
 * the name sprite back and fades the glow out. Both effects reuse one glow widget, and each tween
 * set deactivates that widget when it finishes.
 */
using UnityEngine;

using Nomads;

public class GPTurnHero : FSMState<GamePlayManager>
{
	private GamePlayManager gm;
	
	public GPTurnHero() {
	}
	
	public void enter(GamePlayManager owner) {
		gm = owner;
		showGlowName();
		gm.bf.castleController.turnStart();
	}
	
	public void update(GamePlayManager owner) {
	}
	
	public void exit(GamePlayManager owner) {
		hideGlowName();
	}
	
	/// <summary>
	/// The glow is reset to full size and opacity first. Over 0.5 s it then grows to twice its size
	/// while fading to zero alpha, so it only shows during the pulse.
	/// </summary>
	private void showGlowName() {
		float duration = 0.5f;
		Vector3 scale = Vector3.one * 2;
		gm.playerName.spriteName = "player glow";
		NGUITools.SetActiveSelf(gm.playerNameGlow.gameObject, true);
		gm.playerNameGlow.transform.localScale = Vector3.one;
		gm.playerNameGlow.alpha = 1.0f;
		var tSet = TweenSet.create();
		tSet.addTween(TweenScale.Begin(gm.playerNameGlow.gameObject, duration, scale));
		tSet.addTween(TweenAlpha.Begin(gm.playerNameGlow.gameObject, duration, 0.0f));
		tSet.onFinished += () => {
			NGUITools.SetActiveSelf(gm.playerNameGlow.gameObject, false);
		};
	}
	
	private void hideGlowName() {
		float duration = 0.5f;
		NGUITools.SetActiveSelf(gm.playerNameGlow.gameObject, true);
		gm.playerNameGlow.transform.localScale = Vector3.one;
		gm.playerNameGlow.alpha = 1.0f;
		gm.playerName.spriteName = "player";
		var tSet = TweenSet.create();
		tSet.addTween(TweenAlpha.Begin(gm.playerNameGlow.gameObject, duration, 0.0f));
		tSet.onFinished += () => {
			NGUITools.SetActiveSelf(gm.playerNameGlow.gameObject, false);
		};
	}
}
