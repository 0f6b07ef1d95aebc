/*
 * Places reward chests on the battlefield and hands each to whichever camp steps on it. chestMap
 * links a battlefield point to the chest's index in the dungeon's dropChest array, and
 * chestSprites links the same point to the displayed Chest, so the two must change together. init
 * must run first: it creates both maps, subscribes to unit position changes and resets every drop
 * and special chest to not shown. dropChest places chests whose turn has come. A chessman reaching
 * a mapped point then runs heroGetFlow for the Hero camp or dungeonGetFlow otherwise, and each
 * flow removes the chest from both maps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class ChestController : DCBase {
	/// <summary>
	/// Keys are battlefield points and values index into dropChest, so an entry is only meaningful
	/// while that array is unchanged. Special chests never enter this map.
	/// </summary>
	private Dictionary<Vector3, int>   chestMap;
	private Dictionary<Vector3, Chest> chestSprites;

	public void init(DungeonData dungeonData) {
		chestMap = new Dictionary<Vector3, int>();
		chestSprites = new Dictionary<Vector3, Chest>();

		Nomads.NotificationCenter.DefaultCenter().onNotification("on unit position change", null, onUnitPositionChange);

		DungeonData.ChestData[] dungeonChest = getDropChestData();
		Vector3 invalidPoint = new Vector3(-1, -1);
		if (dungeonChest != null) {
			for (int i = 0; i < dungeonChest.Length; i++) {
				dungeonChest[i].got = false;
				dungeonChest[i].state = "not_showed";
				dungeonChest[i].point = invalidPoint;
			}	
		}

		GamePlayManager gm = GamePlayManager.instance;
		if (gm.dungeonData.specialChest != null) {
			for (int i = 0; i < gm.dungeonData.specialChest.Length; i++) {
				gm.dungeonData.specialChest[i].got = false;
				gm.dungeonData.specialChest[i].state = "not_showed";
				gm.dungeonData.specialChest[i].point = invalidPoint;
			}	
		}
	}

	public IEnumerator dropChest(GamePlayManager gm) {
		DungeonData.ChestData[] chestDataList = getDropChestData();
		if (chestDataList == null) {
			yield break;
		}

		yield return new WaitForSeconds(0.75f);

		int currentTurn = gm.currentTurnNumber;
		for (int i = 0; i < chestDataList.Length; i++) {
			Vector3 p;
			// A chest is placed only when its drop turn has been reached, it is still not_showed
			// and not got, and tryGetValidPoint supplies a point. For example, a chest with
			// turnOfDrop 3 waits on turn 2 and drops on turn 3 or later. Chests are shown one
			// after another, with each showChest awaited before the next.
			if (chestDataList[i].turnOfDrop() <= currentTurn && 
			    chestDataList[i].state == "not_showed" && 
			    (chestDataList[i].got == false) && 
			    tryGetValidPoint(gm, out p)) {
				chestDataList[i].state = "battlefield";
				chestDataList[i].point = p;
				// Dictionary.Add throws if p is already a key, so the point must not already hold
				// another chest.
				chestMap.Add(p, i);

				yield return StartCoroutine(showChest(gm, chestDataList[i]));
			}
		}

		yield return null;
	}

	public IEnumerator moveChestToChessman(Chessman chessman, DungeonData.ChestData chestData, float playingAnimSecond) {
		GamePlayManager gm = GamePlayManager.instance;
		Vector3 targetPosition = gm.bf.pointToLocalPosition(chessman.point, 0f);
		// Needs a sprite stored for chestData.point, so showChest must already have run for this
		// chest. The tween and the wait share the same duration.
		DCTweenPosition.Begin(chestSprites[chestData.point].gameObject, playingAnimSecond, targetPosition);
		yield return new WaitForSeconds(playingAnimSecond);
	}

	public Coroutine onChessmanEnterBattlefield(Chessman chessman) {
		return StartCoroutine(_onChessmanEnterBattlefield(chessman));
	}

	public IEnumerator getSpecialChest(DungeonData.ChestData chestData, Vector3 fromPoint){
		GamePlayManager gm = GamePlayManager.instance;
		// The special chest is shown at fromPoint and collected at once through heroGetFlow. It is
		// never added to chestMap, so the chestMap.Remove in heroGetFlow does nothing for it.
		chestData.point = fromPoint;
		yield return new WaitForSeconds(0.75f);

		yield return StartCoroutine(showChest(gm, chestData));
		yield return StartCoroutine(heroGetFlow(chestData, 0.7f));
	}

	public IEnumerator heroGetFlow(DungeonData.ChestData chestData, float playingAnimSecond) {
		GamePlayManager gm = GamePlayManager.instance;

		// Both map entries are removed before the first yield, so a second trigger on the same
		// point during the animation finds no chest.
		chestData.got = true;
		chestData.state = "removed";
		Chest chestSprite = chestSprites[chestData.point];
		
		chestSprites.Remove(chestData.point);
		chestMap.Remove(chestData.point);
		
		//Chest light effect
		ChestLight lightEffect = gm.prefabCenter.getNextChestLight();
		lightEffect.transform.localPosition = chestSprite.transform.localPosition;
		lightEffect.animateGet(gm);
		//chest disappears from battlefield and reapears in the left bottom corner
		yield return StartCoroutine(chestSprite.animateGet());
		// After the get animation, the sprite offset is reset and the chest is lifted 64 units. It
		// is then reparented under the chest button and tweened to the button's origin with
		// EaseInOut over playingAnimSecond.
		chestSprite.sprite.transform.localPosition = Vector3.zero;
		chestSprite.transform.localPosition += new Vector3(0, 64);
		chestSprite.transform.parent = gm.uiController.chestButton.transform;
		TweenPosition tweenPos = DCTweenPosition.Begin(chestSprite.gameObject, playingAnimSecond, Vector3.zero);
		tweenPos.method = UITweener.Method.EaseInOut;
		yield return StartCoroutine(chestSprite.animateMove());
		NGUITools.SetActiveSelf(chestSprite.gameObject, false);
		
		yield return null;
	}

	public IEnumerator dungeonGetFlow(DungeonData.ChestData chestData) {
		GamePlayManager gm = GamePlayManager.instance;

		// got stays false here while state becomes removed, so this flow leaves the chest marked
		// as not collected.
		chestData.got = false;
		chestData.state = "removed";
		Chest chestSprite = chestSprites[chestData.point];
		chestSprites.Remove(chestData.point);
		chestMap.Remove(chestData.point);
		
		ChestExplosion explosion = gm.prefabCenter.getNextChestExplosion();
		explosion.animateExplosion ();
		explosion.transform.localPosition = chestSprite.transform.localPosition;
		yield return StartCoroutine(chestSprite.animateDestroy());
			
		NGUITools.SetActiveSelf(chestSprite.gameObject, false);
		
		yield return null;
	}

	public List<DungeonData.ChestData> getChestDataOnField() {
		List<DungeonData.ChestData> chestDataList = new List<DungeonData.ChestData>();

		DungeonData.ChestData[] allChestDataList = getDropChestData();
		if (allChestDataList != null) {
			// The order follows chestMap's key enumeration, not dropChest order, and the list is
			// empty when there is no dropChest array.
			foreach (var point in chestMap.Keys) {
				chestDataList.Add(allChestDataList[chestMap[point]]);
			}
		}

		return chestDataList;
	}
	
	private IEnumerator _onChessmanEnterBattlefield(Chessman chessman) {
		if (chestMap.ContainsKey(chessman.point)) {
			int index = chestMap[chessman.point];
			
			DungeonData.ChestData chestData = getDropChestData()[index];
			if (chessman.camp == DCPlayer.Camp.Hero) {
				yield return StartCoroutine(heroGetFlow(chestData, 0.7f));
			} else {
				yield return StartCoroutine(dungeonGetFlow(chestData));
			}
		}
		
		yield return null;
	}

	private IEnumerator showChest(GamePlayManager gm, DungeonData.ChestData chestData) {
		// Points outside the battlefield get no light and no sprite, so nothing is added to
		// chestSprites for them.
		if (!gm.bf.isOutside(chestData.point)) {
			Vector3 targetPosition = gm.bf.pointToLocalPosition(chestData.point, 0f);
			//show chest light on target point
			ChestLight effect = gm.prefabCenter.getNextChestLight();
			effect.transform.localPosition = targetPosition;
			effect.animateShow(gm);

			//show chest on field
			Chest chest = gm.prefabCenter.getNextChest();
			chest.changeStyle(ResourceLoader.instance.getChessmanData(chestData.chessId).rarity);
			chest.transform.localPosition = targetPosition;
			chestSprites.Add(chestData.point, chest);
			yield return StartCoroutine(chest.animateShow());
		}

		yield return null;
	}
	
	private bool onUnitPositionChange(string notification, object sender, Dictionary<string, object> moreInfo) {
		GamePlayManager gm = GamePlayManager.instance;
		List<Chessman> chessmanList = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All);

		// Every chessman is checked after each position change, and flows are started without
		// waiting for them. StartCoroutine runs each flow up to its first yield, and by then the
		// entry is already gone from chestMap, so a chest is claimed once even as the loop
		// continues.
		for (int i = 0; i < chessmanList.Count; i++) {
			Chessman chessman = chessmanList[i];
			if (chestMap.ContainsKey(chessman.point)) {
				int index = chestMap[chessman.point];
				DungeonData.ChestData chestData = getDropChestData()[index];
				if (chessman.camp == DCPlayer.Camp.Hero) {
					StartCoroutine(heroGetFlow(chestData, 0.7f));
				} else {
					StartCoroutine(dungeonGetFlow(chestData));
				}
			}
		}
		
		return true;
	}

	private void OnDestroy() {
		Nomads.NotificationCenter.DefaultCenter().offNotification("on unit position change", onUnitPositionChange);
	}

	private DungeonData.ChestData[] getDropChestData() {
		GamePlayManager gm = GamePlayManager.instance;
		if (gm.dungeonData.dropChest != null) {
			return gm.dungeonData.dropChest;
		}
		return null;
	}
}
