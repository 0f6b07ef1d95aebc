/*
 * Base lobby page that supplies defaults: a placeholder name, no bottom tab, an enabled and
 * visible tab, news allowed, and enter and leave coroutines that each just wait one frame. Pages
 * override what they need.
 */
using System.Collections;
using System.Collections.Generic;


public class LobbyPage : DCBase{
	public LobbyPage ()
	{
	}

	public virtual string getPageName()
	{
		return "base page";
	}

	public virtual LobbyBottomFrame.TabNames tabName()
	{
		return LobbyBottomFrame.TabNames.None;
	}

	public virtual bool isTabEnabled()
	{
		return true;
	}

	public virtual bool isTabHidden()
	{
		return false;
	}

	public virtual bool canChangeToNews()
	{
		return true;
	}

	public virtual IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		yield return null;
	}

	public virtual IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		yield return null;
	}
}
