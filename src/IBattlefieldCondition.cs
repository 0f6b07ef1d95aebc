/*
 * Reports the points that match a condition from a given point, either as one flat list or grouped
 * by match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public interface IBattlefieldCondition {
	List<Vector3> getAllMatchPoints(GamePlayManager gm, Vector3 point, Hashtable param);
	List<List<Vector3>> getMatches(GamePlayManager gm, Vector3 point, Hashtable param);
}
