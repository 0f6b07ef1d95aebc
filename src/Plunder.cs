/*
 * On entering the battlefield, a living piece collects the chests the chest controller reports on
 * the field. A hero-side piece first flies all of them to itself and then runs the hero collection
 * for each, while any other side flies and collects each chest in turn. Every step is awaited, so
 * each finishes before the next starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// On entering, takes every chest on the field; hero and dungeon sides use different collection
/// flows.
/// </summary>
public class Plunder : ChessmanComponent, IDidEnterBattlefield {
	
	public override void onAdd (Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd (chessman, data, sender);
	}

	public override string getBattleTitle ()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_plunder_title");
	}

	public override string getBattleDescription ()
	{
		DCLocalization loc = DCLocalization.instance;
		return loc.Get("battleinfo_plunder_desc");
	}

	public override IEnumerator onReceiveEvent(GPEvent e)
	{
		Chessman c = e.sender as Chessman;
		// Only this piece's own entry triggers the plunder, and only while its hp is above 0.
		if (e.type==Type.DidEnterBattlefield && c==_chessman && _chessman.hp>0){
			yield return StartCoroutine(plunderAllChests(_chessman));
		}
		yield return null;
	}
	
	protected override void _activate ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.register(Type.DidEnterBattlefield, this);
	}
	
	protected override void _deactivate ()
	{
		GamePlayManager gm = GamePlayManager.instance;
		gm.eventCenter.unregister(Type.DidEnterBattlefield, this);
	}
	
	private IEnumerator plunderAllChests(Chessman robber){
		GamePlayManager gm = GamePlayManager.instance;
		List<DungeonData.ChestData> chestDataList = gm.bf.chestController.getChestDataOnField();
		
		// A null list skips all steps, and an empty list runs both loops zero times.
		if (chestDataList!=null){
			// 如果是勇者寶箱，先集體移動到小偷位置
			if (robber.camp==DCPlayer.Camp.Hero){
				for (int i=0; i<chestDataList.Count; ++i){
					// Each move is awaited, so with three chests the third starts flying only
					// after the first two arrive.
					yield return gm.StartCoroutine(gm.bf.chestController.moveChestToChessman(robber, chestDataList[i], 0.25f));
				}
			}
			// 主要步驟
			for (int i=0; i<chestDataList.Count; ++i){
				if (robber.camp==DCPlayer.Camp.Hero){
					yield return gm.StartCoroutine(gm.bf.chestController.heroGetFlow(chestDataList[i], 0.25f));
				}else{
					// Other camps move and collect each chest in turn, so each chest flies only
					// right before it is taken.
					yield return gm.StartCoroutine(gm.bf.chestController.moveChestToChessman(robber, chestDataList[i], 0.25f));
					yield return gm.StartCoroutine(gm.bf.chestController.dungeonGetFlow(chestDataList[i]));
				}
			}
		}
		yield return null;
	}
}
