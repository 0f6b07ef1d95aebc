/*
 * Contract for a chessman's action, covering its icon, SP cost, skill type, step callbacks and the
 * handling of a confirmed point.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public interface IChessmanAction {
	string iconSpriteName();
	int actionSP();
	SkillIcon.SkillType skillType();
	bool canPlay();
	void onEnterStep(Step sender);
	void onLeaveStep(Step nextStep);
	void onQuitStep();
	/// <summary>
	/// Returns an IEnumerator, so handling the confirmed point can yield over several steps.
	/// </summary>
	IEnumerator onConfirmPoint(Vector3 placeOn);
	List<Vector3> getValidPoints();
	bool isUltimate();
	string getDungeonSkillTitle();
}
