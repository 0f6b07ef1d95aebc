/*
 * Coroutines that bring chessmen onto the battlefield. Most flows pick the chessman to move (the
 * summoner itself, or a new one built from chessmanData) and animate it to the point. Partway
 * through they raise WillEnterBattlefield, whose data must come back with canSummonUnit. If it is
 * true, the flow waits out the animation, adds the unit, lets the chest controller react and
 * raises DidEnterBattlefield. The variants differ in animation, event timing and how a refusal is
 * handled. startItemFlow instead sends a played item to the graveyard. gm must be set before any
 * flow runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SummonFlow : DCBase
{
	[HideInInspector] public GamePlayManager gm;
	
	public IEnumerator startSummonFlow(DCPlayer player, Chessman summoner, ChessmanData chessmanData, Vector3 point) {
		// The summoner is moved to the graveyard only when a new chessman replaces it.
		var targetChessman = getTargetChessman(summoner, chessmanData, true);
		yield return new WaitForSeconds(0.3f);
		
		targetChessman.transform.parent = gm.bf.unitFolder;
		targetChessman.handLayout();
		targetChessman.movingDepth();
		var targetPosition = gm.bf.pointToLocalPosition(point, 0.0f);
		// The UI controller derives the move time from the distance between the chessman's current
		// spot and the target, together with the player's camp.
		var duration = gm.uiController.handChessmanPlayDuration(Vector3.Distance(targetChessman.gameObject.transform.localPosition, targetPosition), player.camp);
		var tweenPos = TweenPosition.Begin(targetChessman.gameObject, duration, targetPosition);
		tweenPos.animationCurve = gm.uiController.playChessmanPositionCurve;
		var tweenSca = TweenScale.Begin(targetChessman.gameObject, duration, Vector3.one * 1.50f);
		tweenSca.animationCurve = gm.uiController.playChessmanScaleCurve;
		
		TweenSet tSet = ScriptableObject.CreateInstance<TweenSet>();
		tSet.addTween(tweenPos);
		tSet.addTween(tweenSca);
		// When both the position and scale tweens finish, a summon effect is placed at the target
		// point.
		tSet.onFinished += () => {
			var effect = gm.resourcePool.getNextObject(targetChessman.summonEffect);
			effect.placeIn(gm.bf.effectFolder, targetPosition);
		};
		
		// The will-enter event fires 30% into the move; for example, a 1 s move fires it at 0.3 s.
		// The remaining 0.7 s is waited only if the summon goes ahead.
		float waitTime = duration * 0.3f;
		yield return new WaitForSeconds(waitTime);
		
		Hashtable willEnterData = gm.eventCenter.defaultData(ChessmanComponent.Type.WillEnterBattlefield);
		// The tween set goes into the event data, so handlers can reach the running animation.
		willEnterData["tweenSet"] = tSet;
		yield return StartCoroutine(gm.eventCenter.startEvent(ChessmanComponent.Type.WillEnterBattlefield, targetChessman, willEnterData));
		// The unboxing cast fails if canSummonUnit is missing, so defaultData or the handlers must
		// supply it.
		if ((bool)willEnterData["canSummonUnit"]) {
			yield return new WaitForSeconds(duration - waitTime);
			// The unit is registered at the point only after the animation has run its full
			// length. Then it is told it entered, and the chest controller's result is yielded.
			gm.bf.unitController.tryAddUnit(targetChessman, point);
			targetChessman.didEnterBattlefield();
			yield return gm.bf.chestController.onChessmanEnterBattlefield(targetChessman);
			
			Hashtable didEnterData = gm.eventCenter.defaultData(ChessmanComponent.Type.DidEnterBattlefield);
			didEnterData["chessman"] = targetChessman;
			yield return StartCoroutine(gm.eventCenter.startEvent(ChessmanComponent.Type.DidEnterBattlefield, targetChessman, didEnterData));
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Drops the chessman onto the point with the UI controller's falling animation instead of a
	/// slide, and never moves the summoner to the graveyard. The chessman's point is set before the
	/// animation. The fixed 0.6 s is used as the animation length for timing: the event fires at
	/// 0.18 s and entry follows 0.42 s later.
	/// </summary>
	public IEnumerator startFallingFlow(DCPlayer player, Chessman summoner, ChessmanData chessmanData, Vector3 point) {
		yield return new WaitForSeconds(0.3f);
		
		var targetChessman = getTargetChessman(summoner, chessmanData, false);
		targetChessman.transform.parent = gm.bf.unitFolder;
		float duration = 0.6f;
		targetChessman.point = point;
		var tSet = gm.uiController.fallingChessman(targetChessman, point);
		tSet.onFinished += () => {
			var effect = gm.resourcePool.getNextObject(targetChessman.summonEffect);
			effect.placeIn(gm.bf.effectFolder, gm.bf.pointToLocalPosition(point, 0.0f));
		};
		
		float waitTime = duration * 0.3f;
		yield return new WaitForSeconds(waitTime);
		
		Hashtable willEnterData = gm.eventCenter.defaultData(ChessmanComponent.Type.WillEnterBattlefield);
		willEnterData["tweenSet"] = tSet;
		yield return StartCoroutine(gm.eventCenter.startEvent(ChessmanComponent.Type.WillEnterBattlefield, targetChessman, willEnterData));
		if ((bool)willEnterData["canSummonUnit"]) {
			yield return new WaitForSeconds(duration - waitTime);
			gm.bf.unitController.tryAddUnit(targetChessman, point);
			targetChessman.didEnterBattlefield();
			yield return gm.bf.chestController.onChessmanEnterBattlefield(targetChessman);
			
			Hashtable didEnterData = gm.eventCenter.defaultData(ChessmanComponent.Type.DidEnterBattlefield);
			didEnterData["chessman"] = targetChessman;
			yield return StartCoroutine(gm.eventCenter.startEvent(ChessmanComponent.Type.DidEnterBattlefield, targetChessman, didEnterData));
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Moves a chessman out from the summoner's spot while hiding the summoner and marking it out
	/// of battle. If the will-enter handlers refuse, the move is played back in reverse.
	/// </summary>
	public IEnumerator startRushFlow(Chessman summoner, ChessmanData chessmanData, Vector3 point) {
		yield return new WaitForSeconds(0.5f);
		
		var targetChessman = getTargetChessman(summoner, chessmanData, false);
		summoner.hiddenLayout();
		summoner.inBattle = false;
		targetChessman.transform.parent = gm.bf.unitFolder;
		targetChessman.handLayout();
		targetChessman.movingDepth();
		// Kept so that a refused rush can tween back to where it started.
		var oldPosition = targetChessman.transform.localPosition;
		var targetPosition = gm.bf.pointToLocalPosition(point, 0.0f);
		// The camp passed for the duration is always Hero here, not a player's camp.
		var duration = gm.uiController.handChessmanPlayDuration(Vector3.Distance(targetChessman.gameObject.transform.localPosition, targetPosition), DCPlayer.Camp.Hero);
		var tweenPos = TweenPosition.Begin(targetChessman.gameObject, duration, targetPosition);
		tweenPos.animationCurve = gm.uiController.playChessmanPositionCurve;
		var tweenSca = TweenScale.Begin(targetChessman.gameObject, duration, Vector3.one * 1.50f);
		tweenSca.animationCurve = gm.uiController.playChessmanScaleCurve;
		
		TweenSet tSet = ScriptableObject.CreateInstance<TweenSet>();
		tSet.addTween(tweenPos);
		tSet.addTween(tweenSca);
		tSet.onFinished += () => {
			var effect = gm.resourcePool.getNextObject(targetChessman.summonEffect);
			effect.placeIn(gm.bf.effectFolder, targetPosition);
		};
		
		float waitTime = duration * 0.3f;
		yield return new WaitForSeconds(waitTime);
		
		Hashtable willEnterData = gm.eventCenter.defaultData(ChessmanComponent.Type.WillEnterBattlefield);
		willEnterData["tweenSet"] = tSet;
		yield return StartCoroutine(gm.eventCenter.startEvent(ChessmanComponent.Type.WillEnterBattlefield, targetChessman, willEnterData));
		if ((bool)willEnterData["canSummonUnit"]) {
			yield return new WaitForSeconds(duration - waitTime);
			gm.bf.unitController.tryAddUnit(targetChessman, point);
			targetChessman.didEnterBattlefield();
			yield return gm.bf.chestController.onChessmanEnterBattlefield(targetChessman);
			Hashtable didEnterData = gm.eventCenter.defaultData(ChessmanComponent.Type.DidEnterBattlefield);
			didEnterData["chessman"] = targetChessman;
			yield return StartCoroutine(gm.eventCenter.startEvent(ChessmanComponent.Type.DidEnterBattlefield, targetChessman, didEnterData));
			
		} else {
			// The forward tweens are stopped and replaced by a return to the old position and
			// normal scale, lasting waitTime; for example, 0.3 s for a 1 s move.
			tSet.stop();
			var tp = TweenPosition.Begin(targetChessman.gameObject, waitTime, oldPosition);
			var ts = TweenScale.Begin(targetChessman.gameObject, waitTime, Vector3.one);
			tSet.addTween(tp);
			tSet.addTween(ts);
			
			bool done = false;
			// When the return ends, the summoner goes back into battle with its disabled layout
			// and the moved chessman's GameObject is destroyed. The loop below polls each frame so
			// the flow ends only after that.
			tSet.onFinished += () => {
				summoner.inBattle = true;
				summoner.disabledLayout();
				Destroy(targetChessman.gameObject);
				done = true;
			};
	
			do {
				yield return null;
			} while (!done);
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Sends a chessman from the summoner's board position to the point at a fixed speed, drawing
	/// the summoner at attacking depth during the move. The will-enter event runs through
	/// startImmediateEvent, and the did-enter event is queued with pushEvent instead of awaited.
	/// </summary>
	public IEnumerator startSummonRetinueFlow(DCPlayer player, Chessman summoner, ChessmanData chessmanData, Vector3 point) {
		yield return new WaitForSeconds(0.3f);
		
		var targetChessman = getTargetChessman(summoner, chessmanData, false);
		
		summoner.attackingDepth();
		targetChessman.movingDepth();
		targetChessman.transform.parent = gm.bf.unitFolder;
		yield return new WaitForSeconds(0.3f);
		
		var fromPosition = gm.bf.pointToLocalPosition(summoner.point, 0.0f);
		var toPosition = gm.bf.pointToLocalPosition(point, 0.0f);
		float speed = 720;
		// At 720 units per second, points 360 units apart take 0.5 s, so the will-enter event
		// fires at 0.15 s.
		float duration = Vector3.Distance(fromPosition, toPosition) / speed;
		targetChessman.transform.localPosition = fromPosition;
		
		var tweenPos = TweenPosition.Begin(targetChessman.gameObject, duration, toPosition);
		TweenSet tSet = ScriptableObject.CreateInstance<TweenSet>();
		tSet.addTween(tweenPos);
		// On finish, the position tween's own finish callbacks are cleared and the summoner's
		// depth is restored.
		tSet.onFinished += () => {
			tweenPos.onFinished.Clear();
			summoner.resetDepth();
		};
		
		float waitTime = duration * 0.3f;
		yield return new WaitForSeconds(waitTime);
		
		Hashtable willEnterData = gm.eventCenter.defaultData(ChessmanComponent.Type.WillEnterBattlefield);
		willEnterData["tweenSet"] = tSet;
		yield return StartCoroutine(gm.eventCenter.startImmediateEvent(ChessmanComponent.Type.WillEnterBattlefield, targetChessman, willEnterData));
		if ((bool)willEnterData["canSummonUnit"]) {
			yield return new WaitForSeconds(duration - waitTime);
			gm.bf.unitController.tryAddUnit(targetChessman, point);
			targetChessman.didEnterBattlefield();
			yield return gm.bf.chestController.onChessmanEnterBattlefield(targetChessman);
			
			Hashtable didEnterData = gm.eventCenter.defaultData(ChessmanComponent.Type.DidEnterBattlefield);
			didEnterData["chessman"] = targetChessman;
			gm.eventCenter.pushEvent(ChessmanComponent.Type.DidEnterBattlefield, targetChessman, didEnterData);
		} else {
			summoner.resetDepth();
		}
		
		yield return null;
	}
	
	/// <summary>
	/// Creates a new chessman with no sender at (10000, 10000), registers it at the point and
	/// queues DidEnterBattlefield. Only then does it place the chessman at the target, with a drop
	/// effect and the appear animation. No will-enter event is raised, so nothing can refuse this
	/// summon.
	/// </summary>
	public IEnumerator startSummonDescendantFlow(DCPlayer player, ChessmanData chessmanData, Vector3 point) {
		yield return new WaitForSeconds(0.5f);
		var targetPosition = gm.bf.pointToLocalPosition(point, 0.0f);
		var targetChessman = ChessmanFactory.instance.createChessman(chessmanData, gm.bf.unitFolder, new Vector3(10000, 10000), player.camp, (IAddonSender)null);
		NGUITools.SetActiveSelf(targetChessman.gameObject, true);
		targetChessman.handLayout();
		targetChessman.attackingDepth();
		gm.bf.unitController.tryAddUnit(targetChessman, point);
		targetChessman.didEnterBattlefield();
		yield return gm.bf.chestController.onChessmanEnterBattlefield(targetChessman);
		Hashtable didEnterData = gm.eventCenter.defaultData(ChessmanComponent.Type.DidEnterBattlefield);
		didEnterData["chessman"] = targetChessman;
		gm.eventCenter.pushEvent(ChessmanComponent.Type.DidEnterBattlefield, targetChessman, didEnterData);
		// Placement comes after registration and the chest controller step, so the chessman stays
		// at (10000, 10000) until then.
		targetChessman.gameObject.placeIn(gm.bf.unitFolder, targetPosition);
		var fx = gm.resourcePool.getNextObject("drop");
		fx.placeIn(gm.bf.effectFolder, targetPosition);
		yield return StartCoroutine(targetChessman.playSpriteFolderAnimation("chessman appear", true));
	}
	
	/// <summary>
	/// Returns the summoner itself when chessmanData is null. Otherwise it builds a new chessman of
	/// the summoner's camp at the summoner's parent and local position, with the summoner as
	/// sender. If removeSummonerIfNew is set, the summoner is hidden at the origin of its camp's
	/// graveyard stack.
	/// </summary>
	private Chessman getTargetChessman(Chessman summoner, ChessmanData chessmanData, bool removeSummonerIfNew) {
		if (chessmanData == null) return summoner;

		var result = ChessmanFactory.instance.createChessman(chessmanData, summoner.gameObject.transform.parent, summoner.gameObject.transform.localPosition, summoner.camp, summoner);
		NGUITools.SetActiveSelf(result.gameObject, true);
		result.handLayout();
		
		if (removeSummonerIfNew) {
			Transform graveyard;
			if (summoner.camp == DCPlayer.Camp.Hero) {
				graveyard = gm.heroGraveyardStack.transform;
			} else {
				graveyard = gm.dungeonGraveyardStack.transform;
			}
			summoner.transform.parent = graveyard;
			summoner.transform.localScale = Vector3.one;
			summoner.transform.localPosition = Vector3.zero;
			summoner.hiddenLayout();
		}
		return result;
	}
	
	/// <summary>
	/// Records the item as played and moves it under its player's graveyard stack: a Dungeon player
	/// uses the dungeon stack, any other camp the hero's. It then awaits DidActivateItem before
	/// releasing the UI and deactivating the item.
	/// </summary>
	public IEnumerator startItemFlow(DCPlayer player, Chessman item) {
		player.didPlayChessman(item);
		Transform targetTransform;
		if (player.camp == DCPlayer.Camp.Dungeon) {
			targetTransform = gm.dungeonGraveyardStack.transform;
		} else {
			targetTransform = gm.heroGraveyardStack.transform;
		}
		item.transform.parent = targetTransform;
		item.transform.localPosition = Vector3.one;
		
		Hashtable eventData = gm.eventCenter.defaultData(ChessmanComponent.Type.DidActivateItem);
		eventData["item"] = item;
		yield return StartCoroutine(gm.eventCenter.startEvent(ChessmanComponent.Type.DidActivateItem, item, eventData));
		
		gm.releaseUI();
		
		NGUITools.SetActiveSelf(item.gameObject, false);
	}
}
