/*
 * Gem store tab page that hands its enter and leave coroutines to an IGemStore implementation. The
 * implementation is created once in Awake and initialized with this page.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class PageGemStore : LobbyPage {
	public DCWrapContent wrapContent;

	private IGemStore _implement = null;

	public PageGemStore ()
	{
	}

	public override string getPageName()
	{
		return "gem store";
	}

	public override bool canChangeToNews ()
	{
		return true;
	}

	public override LobbyBottomFrame.TabNames tabName()
	{
		return LobbyBottomFrame.TabNames.Gem;
	}

	public override bool isTabEnabled()
	{
		return true;
	}

	public override bool isTabHidden()
	{
		return false;
	}

	public override IEnumerator enter (LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		// Without an implementation, the error is logged and the transition just waits one frame.
		if (_implement != null)
		{
			yield return StartCoroutine (_implement.enter (lm, param));
		}
		else
		{
			Debug.LogError ("Missing implement in gem store page");
			yield return null;
		}
	}

	public override IEnumerator leave (LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		if (_implement != null)
		{
			yield return StartCoroutine (_implement.leave (lm, param));
		}
		else
		{
			Debug.LogError ("Missing implement in gem store page");
			yield return null;
		}
	}

	/// <summary>
	/// Awake runs when the component loads, before any page change calls enter. The null check
	/// keeps the implementation from being created twice.
	/// </summary>
	void Awake ()
	{
		if (_implement == null)
		{
			_implement = ScriptableObject.CreateInstance <ImpAndroidGemStore> ();
			_implement.init (this);
		}
	}
}
