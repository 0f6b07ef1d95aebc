/*
 * Returns a random entry of the valid points and always reports success.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomTargeting : DCScriptBase, ITargeting {

    public bool getTargetPoint(
            GamePlayManager gm,
            IChessmanAction action,
            List<Vector3> validPoints,
            Dictionary<string, string> param,
            out Vector3 targetPoint) {

            // Needs at least one point, because an empty list makes index 0 out of range.
            targetPoint = validPoints[Random.Range(0, validPoints.Count)];
            return true;
    }
}
