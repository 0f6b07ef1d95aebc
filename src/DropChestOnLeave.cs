/*
 * When its own chessman leaves the battlefield, this component reveals a matching special dungeon
 * chest at that chessman's point. onAdd stores the chest id from the "chestId" param, and
 * _activate subscribes to LeaveBattlefield. onReceiveEvent ignores events from any other sender.
 * It then scans the dungeon's special chests for the first chest with that id that is not yet got
 * and whose state is "not_showed".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DropChestOnLeave : ChessmanComponent, ILeaveBattlefield
{
	/// <summary>
	/// Stays null when no "chestId" param is given.
	/// </summary>
	private string specialId;
	
	public DropChestOnLeave()
	{
	}
	
	override public string getAddonIconName()
	{
		return null;
	}
	
	override public string getBattleTitle()
	{
		return null;
	}
	
	override public string getBattleDescription()
	{
		return null;
	}
	
	override public bool canBeDispelled()
	{
		return false;
	}

	override public void onAdd(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
		
		if (_componentData.param != null && _componentData.param.ContainsKey("chestId"))
		{
			specialId = _componentData.param["chestId"];
		}
	}
	
	override public IEnumerator onReceiveEvent(GPEvent e)
	{
		// LeaveBattlefield may be sent for other chessmen as well, so only this component's own
		// chessman leaving continues past this check.
		if ((e.sender as Chessman) != _chessman)
		{
			yield break;
		}
		
		GamePlayManager gm = GamePlayManager.instance;
		
		if (gm.dungeonData.specialChest != null)
		{
			DungeonData.ChestData chestData = null;
			for (int i = 0; i < gm.dungeonData.specialChest.Length; ++i)
			{
				chestData = gm.dungeonData.specialChest[i];
				if (chestData.chestId == specialId && !chestData.got && chestData.state == "not_showed")
				{
					// Only the first matching chest is shown, because yield break ends the scan
					// once its coroutine has finished.
					yield return gm.StartCoroutine(gm.bf.chestController.getSpecialChest(chestData, _chessman.point));
					yield break;
				}
			}
		}
		
		yield return null;
	}
	
	override protected void _activate()
	{
		GamePlayManager.instance.eventCenter.register(Type.LeaveBattlefield, this);
	}
	
	override protected void _deactivate()
	{
		GamePlayManager.instance.eventCenter.unregister(Type.LeaveBattlefield, this);
	}
}
