/*
 * A step begun when a chessman is selected; OnEnable reads the chessman from the step's own
 * GameObject. enter highlights the chessman. It then either opens a skill dialog of its actions
 * or, for a non-leader with exactly one action, passes the step straight to that action. leave and
 * quit close the dialog and notify that single action. quit also returns the chessman to its
 * battlefield or hand layout.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Nomads;

public class StepHandChessman : Step
{
	
	private Chessman _chessman;

	public StepHandChessman() {
	}

	public override string stepName() {
		return "StepHandChessman : " + _chessman.id;
	}

	public override bool isStart() {
		return true;
	}

	public override void enter() {
		var gm = GamePlayManager.instance;
		gm.playConfirmSound();
		_chessman.selectedLayout();
		var actions = _chessman.getComponents<IChessmanAction>();
		// A chessman without any action cannot continue, so the step chain is broken off.
		if (actions == null || actions.Count == 0) {
			Debug.LogError("[StepHandChessman][enter] Chessman doesn't have any ChessmanAction component");
			gm.stepController.breakSteps();
			return;
		}
		int handIndex;
		if (_chessman.type == Chessman.ChessmanType.Leader) {
			// Leaders always get the dialog, placed at their leader index plus 2; for example, the
			// first leader uses slot 2.
			handIndex = gm.hero.leader.IndexOf(_chessman) + 2;
			openDialog(gm, actions, handIndex);
		} else {
			if (actions.Count >= 2) {
				handIndex = gm.hero.hand.IndexOf(_chessman);
				openDialog(gm, actions, handIndex);
			} else {
				actions[0].onEnterStep(this);
			}
		}
	}

	public override void leave(Step nextStep) {
		closeDialog();
		if (_chessman.type != Chessman.ChessmanType.Leader) {
			var actions = _chessman.getComponents<IChessmanAction>();
			// Only the single-action case entered the action directly, so only that case forwards
			// leave.
			if (actions.Count == 1) actions[0].onLeaveStep(nextStep);
		}
	}
	
	public override void quit() {
		closeDialog();
		if (_chessman.type != Chessman.ChessmanType.Leader) {
			var actions = _chessman.getComponents<IChessmanAction>();
			if (actions.Count == 1) actions[0].onQuitStep();
		}
		if (_chessman.inBattle) _chessman.battlefieldLayout(false);
		else _chessman.handLayout();
	}
	
	private void openDialog(GamePlayManager gm, List<IChessmanAction> actions, int handIndex) {
		int cnt = actions.Count;
		SkillIcon.SkillType[] types = new SkillIcon.SkillType[cnt];
		string[] imageNames = new string[cnt];
		int[] sps = new int[cnt];
		UEHSkillDialogIcon[] handers = new UEHSkillDialogIcon[cnt];
		for (int i = 0; i < cnt; ++i) {
			sps[i] = actions[i].actionSP();
			// A non-negative cost above the chessman's current sp disables the icon; for example,
			// a cost of 3 with sp 2 is disabled. A negative cost never disables it.
			if (sps[i] >= 0 && _chessman.sp < sps[i]) {
				types[i] = SkillIcon.SkillType.Disabled;
			} else {
				types[i] = actions[i].skillType();
			}
			imageNames[i] = actions[i].iconSpriteName();
			handers[i] = ScriptableObject.CreateInstance<UEHSkillDialogIcon>();
			handers[i].init(_chessman, actions[i], types[i]);
		}
		gm.uiController.showSkillDialog(handIndex, types, imageNames, sps, handers);
	}
	
	private void closeDialog() {
		GamePlayManager.instance.uiController.hideSkillDialog();
	}
	
	private void OnEnable () {
		_chessman = GetComponent<Chessman>();
	}

	private void OnDestroy () {
		_chessman = null;
	}
}
