/*
 * Picks a target point for an action from the valid points, returning it through an out parameter
 * along with a bool result.
 */
using UnityEngine;
using System.Collections.Generic;

public interface ITargeting {
	bool getTargetPoint(GamePlayManager gm, IChessmanAction action, List<Vector3> validPoints, Dictionary<string, string> param, out Vector3 targetPoint);
}
