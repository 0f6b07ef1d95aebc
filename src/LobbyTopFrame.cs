/*
 * The top lobby frame, showing player name, coin, gem, rank, experience and stamina. Single values
 * are updated with a scale bounce, and updatePlayerInfo fills every label at once. The stamina and
 * experience bars can either be set directly or animated over 60 frames. While animateStaminaBar
 * runs, updateStamina only refreshes the recovery clock, so the animation is not overwritten. show
 * and hide slide the frame and return the tween length.
 */
using UnityEngine;
using System;
using System.Collections;

public class LobbyTopFrame : DCBase
{
	public Vector3 inactivePosition;
	public Vector3 activePosition;

	public UILabel playerNameLabel;
	public UILabel coinLabel;
	public UILabel gemLabel;
	public UILabel rankLabel;
	public UILabel expLabel;
	public UILabel staminaLabel;
	public UILabel staminaClockLabel;
	public UISlider expBar;
	public UISlider staminaBar;
	public LobbyTitleBar titleBar;

	/// <summary>
	/// True while animateStaminaBar runs. updateStamina reads it to leave the bar and label alone.
	/// </summary>
	private bool isAnimatingStaminaBar;

	private float animateDuration = 0.4f;

	public void updateCoin(int coinNumber)
	{
		// N0 formats with digit grouping and no decimals, for example 12345 becomes 12,345 in an
		// English culture.
		coinLabel.text = coinNumber.ToString("N0");
		StartCoroutine(jumpObject(coinLabel.gameObject));
	}

	public void updateGem(int gemNumber)
	{
		gemLabel.text = gemNumber.ToString("N0");
		StartCoroutine(jumpObject(gemLabel.gameObject));
	}

	public void updateRank(int rank)
	{
		rankLabel.text = rank.ToString();
		StartCoroutine(jumpObject(rankLabel.gameObject));
	}

	public void updatePlayerInfo(PlayerData playerData)
	{
		if (playerData == null)
		{
			return;
		}

		playerNameLabel.text = playerData.playerName;
		coinLabel.text = playerData.coin.ToString("N0");
		gemLabel.text = playerData.gem.ToString("N0");
		rankLabel.text = playerData.rank.ToString();
		
		ExpManager expManager = new ExpManager();
		float expPercent = expManager.getExpPercent(playerData.exp);
		
		expBar.value = expPercent;
		expManager = null;
		
		// The label shows a floored whole percent, for example 0.456 shows as 45.
		expLabel.text = DCLocalization.instance.Get("lobby_exp_label").Replace("{num}", Mathf.FloorToInt(expPercent * 100).ToString());
	}

	public float show()
	{
		TweenPosition tweenPos = DCTweenPosition.Begin(gameObject, animateDuration, activePosition);
		tweenPos.method = UITweener.Method.EaseOut;
		return animateDuration;
	}
	
	public float hide()
	{
		TweenPosition tweenPos = DCTweenPosition.Begin(gameObject, animateDuration, inactivePosition);
		tweenPos.method = UITweener.Method.EaseOut;
		return animateDuration;
	}

	public void updateStamina(float current, float max, float recoverSeconds)
	{
		setStaminaClock(recoverSeconds);
		if (isAnimatingStaminaBar)
		{
			return;
		}

		setBarAndText(staminaBar, staminaLabel, "{0}/{1}", current, max);
	}

	public IEnumerator animateStaminaBar(float from, float to, float max)
	{
		isAnimatingStaminaBar = true;
		yield return StartCoroutine(animateBarAndText(staminaBar, staminaLabel, "{0}/{1}", from, to, max));
		isAnimatingStaminaBar = false;
	}

	public IEnumerator animateExpBar(float from, float to)
	{
		string format = DCLocalization.instance.Get("lobby_exp_label");
		format = format.Replace("{num}", "{0}");
		// Both ends become whole percents over a max of 100. For example, 0.456 becomes 45, which
		// drives the slider to 0.45.
		from = Mathf.FloorToInt(from * 100);
		to = Mathf.FloorToInt(to * 100);
		yield return StartCoroutine(animateBarAndText(expBar, expLabel, format, from, to, 100));
	}

	private void setStaminaClock(float recoverSeconds)
	{
		if (recoverSeconds <= 0)
		{
			staminaClockLabel.text = null;
		}
		else
		{
			// Shows minutes and seconds, for example 125 s shows 02:05. Minutes are not capped at
			// 59, so 3700 s shows 61:40.
			staminaClockLabel.text = string.Format("{0:D2}:{1:D2}", Mathf.FloorToInt(recoverSeconds/60), (int)recoverSeconds%60);
		}
	}

	private void setBarAndText(UISlider bar, UILabel label, string format, float current, float max)
	{
		// A negative max passes only current to the format, which suits formats with a single
		// placeholder.
		if (max >= 0)
		{
			label.text = string.Format(format, current, max);
		}
		else
		{
			label.text = string.Format(format, current);
		}

		// A max of zero gives an empty bar instead of dividing by zero.
		if (max == 0)
		{
			bar.value = 0;
		}
		else
		{
			bar.value = current/max;
		}
	}

	private IEnumerator animateBarAndText(UISlider bar, UILabel label, string format, float from, float to, float max)
	{
		WaitForEndOfFrame waitFrame = new WaitForEndOfFrame();

		// Always takes 60 steps with one end-of-frame wait each, so the duration depends on frame
		// rate. Each step adds an equal slice, for example going from 30 to 60 out of 100 adds
		// 0.005 per frame.
		int frames = 60;
		float oldSliderValue = from/max;
		float newSliderValue = to/max;
		float deltaV = (newSliderValue - oldSliderValue) / frames;
		float currentV = oldSliderValue;

		for (int i = 0; i < frames; ++i)
		{
			currentV += deltaV;
			bar.value = currentV;
			label.text = string.Format(format, Mathf.FloorToInt(currentV * max), max);

			yield return waitFrame;
		}

		// Sets the exact end values after the loop, so accumulated float steps do not decide the
		// final bar or label.
		bar.value = newSliderValue;
		label.text = string.Format(format, to, max);
	}

	private IEnumerator jumpObject(GameObject o)
	{
		float duration = 0.5f;
		float scaleFactor = 1.5f;
		// Scales from 1 up to 1.5 over 0.5 s, shaped by buttonScaleCurve. The coroutine only waits
		// out that duration.
		TweenScale tweenSca = DCTweenScale.Begin(o, duration, Vector3.one * scaleFactor);
		tweenSca.from = Vector3.one;
		tweenSca.animationCurve = buttonScaleCurve;
		yield return new WaitForSeconds(duration);
	}
}
