/*
 * Lobby page that lists chesspiece menu rows in a wrap list. On enter it takes the nearest poke
 * event and the nearest indie poke event from the news data, sizes the list to five or six rows,
 * and slides the page in. The wrap list calls onUpdateWrapItem for each row, which maps the row
 * index to one of the set…Button methods. Those methods set an icon, a label, a comment and a
 * click handler that switches to a lobby page by name. The two cached events are shared by
 * initWrapContent and the button setters, and they are cleared on leave.
 */
using System.Collections.Generic;
using UnityEngine;

public class PageMidChesspiece : LobbyPage
{
	public DCWrapContent wrapContent;
	/// <summary>
	/// Nearest event from the news poke list, read by setPokeButton to show an event name and end
	/// date; null means the button shows no comment.
	/// </summary>
	private NewsData.PokeInfoData pokeInfo;
	/// <summary>
	/// Nearest event from the indie poke list; when it is set, a leading row is added and every
	/// other row moves down by one index.
	/// </summary>
	private NewsData.PokeInfoData indiePokeInfo;

	public override string getPageName()
	{
		return "mid chesspiece";
	}

	public override bool canChangeToNews()
	{
		return true;
	}

	public override LobbyBottomFrame.TabNames tabName()
	{
		return LobbyBottomFrame.TabNames.Chesspieces;
	}

	public override bool isTabEnabled()
	{
		return true;
	}

	public override bool isTabHidden()
	{
		return false;
	}

	public override System.Collections.IEnumerator enter(LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		// The list is rebuilt on every enter, so both cached events are fetched again from the
		// current news data before the page slides to the origin.
		this.initWrapContent();
		lm.showTitleBar(DCLocalization.instance.Get("lobby_ttl_media_chesspiece"), LobbyTitleBar.Size.Normal, null);
		yield return lm.StartCoroutine(lm.tweenObjectPosition(this.gameObject, Vector3.zero).waitTweener());
		yield break;
	}

	public override System.Collections.IEnumerator leave(LobbyManager lm, LobbyManager.ChangePageParam param)
	{
		// Clearing the cached events here leaves nothing behind between visits, and
		// initWrapContent fetches them again on the next enter.
		this.pokeInfo = null;
		this.indiePokeInfo = null;
		lm.hideTitleBar();
		yield return lm.StartCoroutine(lm.tweenObjectPosition(this.gameObject, new Vector3(640f, 0f)).waitTweener());
		yield break;
	}

	private void initWrapContent()
	{
		NewsData newsData = NewsPostman.instance.newsData;
		this.pokeInfo = newsData.getClosestPokeEventFromList(newsData.poke);
		this.indiePokeInfo = newsData.getClosestPokeEventFromList(newsData.indiePoke);
		// The row count must match the switch in onUpdateWrapItem: five rows without an indie
		// event, six with the indie row placed first.
		if (this.indiePokeInfo == null)
		{
			this.wrapContent.rowCount = 5;
		}
		else
		{
			this.wrapContent.rowCount = 6;
		}
		// Start is called only after rowCount and onUpdateItem are both assigned, so it sees the
		// new layout and the callback.
		this.wrapContent.onUpdateItem = new DCWrapContent.OnUpdateItem(this.onUpdateWrapItem);
		this.wrapContent.Start();
	}

	/// <summary>
	/// With an indie event, row 0 is the indie poke button and rows 1–5 repeat rows 0–4 of the
	/// plain layout. For example, the sell button is row 1 without an indie event and row 2 with
	/// one.
	/// </summary>
	private void onUpdateWrapItem(GameObject o, int index, int rowIndex)
	{
		LobbyMenuButton component = o.GetComponent<LobbyMenuButton>();
		if (this.indiePokeInfo == null)
		{
			switch (rowIndex)
			{
			case 0:
				this.setBoxButton(component);
				break;
			case 1:
				this.setSellButton(component);
				break;
			case 2:
				this.setSmeltButton(component);
				break;
			case 3:
				this.setSpecialSmeltButton(component);
				break;
			case 4:
				this.setPokeButton(component);
				break;
			}
		}
		else
		{
			switch (rowIndex)
			{
			case 0:
				this.setIndiePokeButton(component);
				break;
			case 1:
				this.setBoxButton(component);
				break;
			case 2:
				this.setSellButton(component);
				break;
			case 3:
				this.setSmeltButton(component);
				break;
			case 4:
				this.setSpecialSmeltButton(component);
				break;
			case 5:
				this.setPokeButton(component);
				break;
			}
		}
	}

	private void setBoxButton(LobbyMenuButton button)
	{
		PlayerData playerData = PlayerPostman.instance.playerData;
		button.setButtonIcon(LobbyMenuButton.IconStyle.Chesspiece);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_chesspiece");
		// The comment shows box occupancy as count/capacity; for example, 12 pieces in a 50-slot
		// box gives "12/50".
		button.setComment(string.Format("{0}/{1}", playerData._box.chesspieces.Length, playerData._box.space));
		// Click handlers go through changePage, which looks up the target page by its name string.
		button.onClickButton = delegate(LobbyMidButton o)
		{
			this.changePage("box");
		};
	}

	private void setSellButton(LobbyMenuButton button)
	{
		button.setButtonIcon(LobbyMenuButton.IconStyle.Chesspiece);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_sell");
		button.noComment();
		button.onClickButton = delegate(LobbyMidButton o)
		{
			this.changePage("sell");
		};
	}

	private void setSmeltButton(LobbyMenuButton button)
	{
		button.setButtonIcon(LobbyMenuButton.IconStyle.Chesspiece);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_smelt");
		button.noComment();
		button.onClickButton = delegate(LobbyMidButton o)
		{
			this.changePage("smelt");
		};
	}

	private void setSpecialSmeltButton(LobbyMenuButton button)
	{
		button.setButtonIcon(LobbyMenuButton.IconStyle.Chesspiece);
		button.mainLabel.text = DCLocalization.instance.Get("lobby_ttl_special_smelt");
		button.noComment();
		button.onClickButton = delegate(LobbyMidButton o)
		{
			this.changePage("special smelt");
		};
	}

	private void changePage(string pageName)
	{
		// Switches on the lobby singleton, not a passed-in manager, and passes no page parameters.
		LobbyManager.instance.changePage(LobbyManager.instance.getPage(pageName), null);
	}

	private void setPokeButton(LobbyMenuButton button)
	{
		DCLocalization instance = DCLocalization.instance;
		button.setButtonIcon(LobbyMenuButton.IconStyle.Poke);
		button.mainLabel.text = instance.Get("lobby_ttl_poke");
		// Without a nearest poke event the button shows no comment instead of an event name and
		// end date.
		if (this.pokeInfo != null)
		{
			button.setEvent(instance.Get(this.pokeInfo.eventName), this.pokeInfo.endDate, false);
		}
		else
		{
			button.noComment();
		}
		button.onClickButton = delegate(LobbyMidButton o)
		{
			this.changePage("poke");
		};
	}

	private void setIndiePokeButton(LobbyMenuButton button)
	{
		// onUpdateWrapItem calls this only in the six-row layout, where the event is set; the
		// guard leaves the button untouched otherwise.
		if (this.indiePokeInfo == null)
		{
			return;
		}
		string text = this.indiePokeInfo.buttonSprite;
		// Falls back to the default poke icon sprite when the event names none.
		if (string.IsNullOrEmpty(text))
		{
			text = "mid poke icon";
		}
		button.setButtonIcon(text);
		DCLocalization instance = DCLocalization.instance;
		button.mainLabel.text = instance.Get(this.indiePokeInfo.eventName);
		// The label already holds the event name, so the event call passes null text along with
		// the end date and a true flag, where the regular poke button passes false.
		button.setEvent(null, this.indiePokeInfo.endDate, true);
		button.onClickButton = delegate(LobbyMidButton o)
		{
			LobbyManager instance2 = LobbyManager.instance;
			Dictionary<string, object> parameters = new Dictionary<string, object>();
			// The indie event is handed to the poke page under the key "indie"; the regular poke
			// button opens the same page with no parameters.
			parameters["indie"] = this.indiePokeInfo;
			instance2.changePage(instance2.getPage("poke"), parameters);
		};
	}
}
