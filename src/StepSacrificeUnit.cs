/*
 * A step on a flag that marks a unit which can be sacrificed. It forwards enter, leave and quit to
 * the action given to init. toggleOblation adds the unit at the flag's point to the action's
 * offerings, or removes it.
 */
using UnityEngine;

using Nomads;

public class StepSacrificeUnit : Step
{

	private IChessmanAction _action;

	public StepSacrificeUnit() {
	}

	public override bool isStart() {
		return false;
	}

	public override string stepName() {
		var flag = GetComponent<GamePlayFlag>();
		return "StepSacrificeUnit : " + flag.point;
	}
	
	public override void enter() {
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
	
	/// <summary>
	/// The action is cast to ISacrificeAction. Selecting plays the confirm sound and returns the
	/// add result; deselecting plays the cancel sound and always returns false.
	/// </summary>
	public bool toggleOblation(bool isSelected) {
		var gm = GamePlayManager.instance;
		var chessman = gm.bf.unitController.getChessman(getPoint());
		if (isSelected) {
			gm.playConfirmSound();
			return (_action as ISacrificeAction).addOblation(chessman);
		} else {
			gm.playCancelSound();
			(_action as ISacrificeAction).removeOblation(chessman);
			return false;
		}
	}
	
	private void OnDestroy () {
		_action = null;
	}
}
