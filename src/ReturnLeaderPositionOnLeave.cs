/*
 * When its chessman leaves the battlefield, this component animates it from the point where it
 * left back to the leader that added it. It then returns that leader to battle and destroys the
 * chessman. onAdd keeps the sender as the leader, and onReceiveEvent reads the leave point from
 * e.data. moveToLeaderPosition tweens position and scale together and waits each frame until the
 * tween set finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ReturnLeaderPositionOnLeave : ChessmanComponent, ILeaveBattlefield
{
	/// <summary>
	/// Set from the sender passed to onAdd. Both the tween target and recoverLeader use it.
	/// </summary>
	private Chessman _leader;
	
	public ReturnLeaderPositionOnLeave()
	{
	}
	
	public override bool canBeDispelled()
	{
		return false;
	}
	
	public override void onAdd(Chessman chessman, object data, IAddonSender sender)
	{
		base.onAdd(chessman, data, sender);
		_leader = sender as Chessman;
	}
	
	override public IEnumerator onReceiveEvent(GPEvent e)
	{
		if ((e.sender as Chessman) != _chessman)
		{
			yield break;
		}
		
		// The cast expects e.data to hold a boxed Vector3 under "point". If the key is missing or
		// holds another type, the cast throws.
		Vector3 point = (Vector3) e.data["point"];
		
		GamePlayManager gm = GamePlayManager.instance;
		yield return gm.StartCoroutine(moveToLeaderPosition(gm, point));
	}
	
	override protected void _activate()
	{
		GamePlayManager.instance.eventCenter.register(Type.LeaveBattlefield, this);
	}
	
	override protected void _deactivate()
	{
		GamePlayManager.instance.eventCenter.unregister(Type.LeaveBattlefield, this);
	}
	
	private IEnumerator moveToLeaderPosition(GamePlayManager gm, Vector3 point)
	{
		// back to leader position
		NGUITools.SetActiveSelf(_chessman.gameObject, true);
		_chessman.battlefieldLayout(false);
		_chessman.movingDepth();
		_chessman.transform.parent = gm.bf.unitFolder;
		_chessman.transform.localPosition = gm.bf.pointToLocalPosition(point);
		
		// The leader's position comes back as a Vector4. Passing it to Vector3.Distance and
		// TweenPosition drops its w component.
		Vector4 targetPosition = gm.bf.getLocalPositionByChessman(_leader);
		float duration = gm.uiController.handChessmanPlayDuration(Vector3.Distance(_chessman.transform.localPosition, targetPosition), DCPlayer.Camp.Hero);
		TweenPosition tweenPos = TweenPosition.Begin(_chessman.gameObject, duration, targetPosition);
		tweenPos.animationCurve = gm.uiController.playChessmanPositionCurve;
		TweenScale tweenSca = TweenScale.Begin(_chessman.gameObject, duration, Vector3.one * 1.5f);
		tweenSca.animationCurve = gm.uiController.playChessmanScaleCurve;
	
		TweenSet tSet = TweenSet.create();
		tSet.addTween(tweenPos);
		tSet.addTween(tweenSca);
		bool isDone = false;
		// When the tweens finish, the leader is re-enabled first. The chessman is then hidden,
		// marked out of battle and destroyed after one second. isDone ends the wait loop below.
		tSet.onFinished += () => {
			recoverLeader();
			_chessman.hiddenLayout();
			_chessman.inBattle = false;
			
			GameObject.Destroy(_chessman.gameObject, 1f);
			isDone = true;
		};
				
		do
		{
			yield return null;
		} while (!isDone);
	}

	private void recoverLeader()
	{
		_leader.disabledLayout();
		_leader.inBattle = true;
	}
	
	void OnDestroy()
	{
		_leader = null;
	}
}
