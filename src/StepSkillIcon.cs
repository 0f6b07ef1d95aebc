/*
 * A step on a skill icon in the skill dialog. It plays a confirm sound on enter and forwards
 * enter, leave and quit to the action given to init. Its name is built from the icon's sprite
 * name.
 */
using UnityEngine;

using Nomads;

public class StepSkillIcon : Step
{
	
	private IChessmanAction _action;

	public StepSkillIcon() {
	}

	public override bool isStart() {
		return false;
	}
	
	public override string stepName() {
		var icon = GetComponent<SkillIcon>();
		return "SkillIcon : " + icon.spIcon.spriteName;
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
	
	public void init(IChessmanAction action) {
		_action = action;
	}
}
