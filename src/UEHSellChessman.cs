/*
 * Event handler shared by every cell on the sell page. A tap passes the cell's piece to the
 * current page's toggleChessman, and a long press posts "show detail info" with the piece's master
 * data. Every other event does nothing.
 */
using Nomads;
using System.Collections.Generic;
using UnityEngine;

public class UEHSellChessman : IUIEventHandler
{
	public void onClick(GameObject o)
	{
		DisplayChessman component = o.GetComponent<DisplayChessman>();
		(LobbyManager.instance.getCurrentPage() as PageSell).toggleChessman(component.getChessData(), component.getChessmanData());
	}

	public void onPress(GameObject o, bool isDown)
	{
	}

	public void onLongPress(GameObject o)
	{
		DisplayChessman component = o.GetComponent<DisplayChessman>();
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("chessmanData", component.getChessmanData());
		// Listeners find the data under the key "chessmanData", and the sender is null.
		NotificationCenter.DefaultCenter().postNotification("show detail info", null, dictionary);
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
