/*
 * A step on a flag that marks a valid target point. It plays a confirm sound on enter and forwards
 * enter, leave and quit to the action given to init. getPoint reads the board point from the
 * GamePlayFlag on the same object.
 */
using UnityEngine;

using Nomads;

public class StepValidPoint : Step
{
	
	private IChessmanAction _action;

	public StepValidPoint() {
	}

	public override bool isStart() {
		return false;
	}

	public override string stepName() {
		var flag = GetComponent<GamePlayFlag>();
		return "StepValidPoint : " + flag.point;
	}
	
	public override void enter() {
		GamePlayManager.instance.playConfirmSound();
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
