/*
 * A lobby menu button that sets its icon sprite and switches its lower text between an event
 * countdown, a comment, or nothing. setEvent shows the event labels and starts checkEventDate
 * repeating every second. setComment, noComment and OnDisable cancel that repeat. When the
 * countdown reaches zero the labels are hidden and, if requested, the button is moved far off to
 * the right.
 */
using UnityEngine;
using System;

public class LobbyMenuButton : LobbyMidButton
{
	public enum IconStyle
	{
		Chesspiece,
		Poke,
		Friend,
		Gem,
		BuyGem,
		Gamer,
		Setting,
	}

	public UISprite buttonIcon;
	public UILabel mainLabel;
	public UISprite stateIcon;
	public UILabel eventNameLabel;
	public UILabel remainTimeLabel;
	public UILabel commentLabel;

	private DateTime eventEndDate;
	private bool _hideOnExpired;

	/// <summary>
	/// A value that matches no branch leaves the current sprite unchanged.
	/// </summary>
	public void setButtonIcon(IconStyle style)
	{
		if (style == IconStyle.Chesspiece)
		{
			buttonIcon.spriteName = "mid chess icon";
		}
		else if (style == IconStyle.Poke)
		{
			buttonIcon.spriteName = "mid poke icon";
		}
		else if (style == IconStyle.Friend)
		{
			buttonIcon.spriteName =  "mid social icon";
		}
		else if (style == IconStyle.Gem)
		{
			buttonIcon.spriteName =  "mid gem icon";
		}
		else if (style == IconStyle.BuyGem)
		{
			buttonIcon.spriteName =  "mid buy gem icon";
		}
		else if (style == IconStyle.Gamer)
		{
			buttonIcon.spriteName =  "mid gamer icon";
		}
		else if (style == IconStyle.Setting)
		{
			buttonIcon.spriteName =  "mid setting icon";
		}
	}

	public void setButtonIcon(string spriteName)
	{
		buttonIcon.spriteName =  spriteName;
	}

	public void setEvent(string eventNameText, DateTime expiredDate, bool hideOnExpired)
	{
		NGUITools.SetActiveSelf(eventNameLabel.gameObject, true);
		NGUITools.SetActiveSelf(remainTimeLabel.gameObject, true);
		NGUITools.SetActiveSelf(commentLabel.gameObject, false);

		eventNameLabel.text = eventNameText;
		eventEndDate = expiredDate;
		_hideOnExpired = hideOnExpired;
		// The first check runs immediately, so the remaining-time label is filled before the first
		// second passes.
		InvokeRepeating("checkEventDate", 0f, 1f);
	}

	public void setComment(string commentText)
	{
		// CancelInvoke with no argument stops every pending Invoke on this component, which here
		// is the event countdown.
		CancelInvoke();
		NGUITools.SetActiveSelf(eventNameLabel.gameObject, false);
		NGUITools.SetActiveSelf(remainTimeLabel.gameObject, false);
		NGUITools.SetActiveSelf(commentLabel.gameObject, true);
		commentLabel.text = commentText;
	}

	public void noComment()
	{
		CancelInvoke();
		NGUITools.SetActiveSelf(eventNameLabel.gameObject, false);
		NGUITools.SetActiveSelf(remainTimeLabel.gameObject, false);
		NGUITools.SetActiveSelf(commentLabel.gameObject, false);
	}
	
	private void checkEventDate()
	{
		DCLocalization localization = DCLocalization.instance;
		
		TimeSpan timeSpan = eventEndDate - Authentication.instance.getNow();
		// Convert.ToInt32 rounds to the nearest whole second, so 0.4 seconds left becomes 0 and
		// counts as expired.
		int totalSeconds = Convert.ToInt32(timeSpan.TotalSeconds);
		if (totalSeconds <= 0)
		{
			noComment();
			if (_hideOnExpired)
			{
				// Moves the button 10000 units to the right. z becomes 0 because the vector is
				// built from two values.
				transform.localPosition = new Vector3(10000, transform.localPosition.y);
			}
			return;
		}
		
		string format;
		// Picks the largest whole unit using integer division. For example, 90000 s shows 1 day,
		// 7200 s shows 2 hours, and 59 s shows 0 minutes.
		if (totalSeconds >= 86400)
		{
			format = localization.Get("event_remain_days").Replace("{num}", (totalSeconds/86400).ToString());
		}
		else if (totalSeconds >= 3600)
		{
			format = localization.Get("event_remain_hours").Replace("{num}", (totalSeconds/3600).ToString());
		}
		else if (totalSeconds >= 60)
		{
			format = localization.Get("event_remain_minutes").Replace("{num}", (totalSeconds/60).ToString());
		}
		else
		{
			format = localization.Get("event_remain_minutes").Replace("{num}", "0");
		}
		
		remainTimeLabel.text = format;
	}

	/// <summary>
	/// Stops the countdown when the component is disabled. Nothing restarts it on re-enable, so
	/// setEvent has to be called again.
	/// </summary>
	void OnDisable()
	{
		CancelInvoke();
	}
}
