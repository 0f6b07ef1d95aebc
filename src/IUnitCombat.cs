/*
 * Combat behaviour of a unit: range and area from a point, targets from combat data, a combat list
 * built from those targets, counter targets for an attacker, damage data, control over the action
 * animation, an enumerator that continues the action with attack data, and flags for counter or
 * attack combat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public interface IUnitCombat {
	int getRange();
	List<Vector3> getActionArea(Vector3 fromPoint);
	List<Chessman> getTargetList(Hashtable combatData);
	List<Chessman> getCombatTargetList(List<Chessman> targetList);
	List<Chessman> getCounterTargetList(Chessman attacker);
	List<Hashtable> getDamageData(List<Chessman> combatTargetList);
	float willActionDelay();
	void startActionAnimation(List<Chessman> combatTargetList);
	void pauseActionAnimation();
	void resumeActionAnimation();
	void stopActionAnimation();
	IEnumerator continueAction(List<Chessman> combatTargetList, List<Hashtable> attackData);
	bool isCounterCombat();
	bool isAttackCombat();
}
