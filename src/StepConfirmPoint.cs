/*
 * A step on a confirmation flag. It plays a reconfirm sound on enter and forwards enter, leave and
 * quit to the chessman action given to init. getPoint reads the board point from the GamePlayFlag
 * on the same object.
 */
using UnityEngine;

using Nomads;

public class StepConfirmPoint : Step
{
	
	private IChessmanAction _action;

	public StepConfirmPoint() {
	}

	public override bool isStart() {
		return false;
	}

	public override string stepName() {
		var flag = GetComponent<GamePlayFlag>();
		return "StepConfirmPoint : " + flag.point;
	}
	
	public override void enter() {
		GamePlayManager.instance.playReConfirmSound();
		_action.onEnterStep(this);
	}

	public override void leave(Step nextStep) {
		_action.onLeaveStep(nextStep);
	}
	
	public override void quit() {
		_action.onQuitStep();
	}
	
	public Vector3 getPoint() {
		return GetComponent<GamePlayFlag>().point;
	}
	
	public void init(IChessmanAction action) {
		_action = action;
	}
	
	private void OnDestroy () {
		_action = null;
	}
}
