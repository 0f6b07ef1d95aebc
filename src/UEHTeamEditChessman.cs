/*
 * An input handler for chessmen on the team edit page. A click toggles the chessman on the current
 * page. A long press posts a "show detail info" notification carrying its data. Every other event
 * does nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using Nomads;

public class UEHTeamEditChessman : IUIEventHandler
{
	public void onClick(GameObject o)
	{
		DisplayChessman display = o.GetComponent<DisplayChessman>();
		// The as cast yields null if a page other than PageTeamEdit is current.
		PageTeamEdit page = LobbyManager.instance.getCurrentPage() as PageTeamEdit;
		page.toggleChessman(display.getChessData(), display.getChessmanData());
	}

	public void onPress(GameObject o, bool isDown)
	{
	}

	public void onLongPress(GameObject o)
	{
		DisplayChessman display = o.GetComponent<DisplayChessman>();

		Dictionary<string, object> userInfo = new Dictionary<string, object>();
		userInfo.Add("chessmanData", display.getChessmanData());
		NotificationCenter nc = NotificationCenter.DefaultCenter();
		nc.postNotification("show detail info", null, userInfo);
	}

	public void onSelect(GameObject o, bool selected)
	{
	}

	public void onDrag(GameObject o, Vector2 delta)
	{
	}

	public void onDrop(GameObject o, GameObject drop)
	{
	}

	public void willRemove(GameObject o)
	{
	}
}
