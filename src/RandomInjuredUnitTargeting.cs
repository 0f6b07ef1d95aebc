/*
 * Chooses a random unit whose hp is below its maxHp and returns its point, optionally limited to
 * the camp named in the "camp" parameter. Units come from the unit controller at the
 * ImmuneLeaderSkill filter level, full-health units are dropped, and one of the rest is picked.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomInjuredUnitTargeting : DCScriptBase, ITargeting {
    /// <summary>
    /// Kept between calls, so a call without a "camp" key reuses the camp set by an earlier call.
    /// </summary>
    private string targetCamp;

    public bool getTargetPoint(
            GamePlayManager gm,
            IChessmanAction action,
            List<Vector3> validPoints,
            Dictionary<string, string> param,
            out Vector3 targetPoint) {

        targetPoint = Vector3.zero;

        if (param != null && param.ContainsKey("camp")) {
            targetCamp = param["camp"];
        }

        List<Chessman> injuredUnits = null;
        if (string.IsNullOrEmpty(targetCamp)) {
            injuredUnits = gm.bf.unitController.getChessmanList(
                UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        } else {
            // Enum.Parse throws if the string names no Camp value, and the match is
            // case-sensitive.
            var camp = (DCPlayer.Camp)System.Enum.Parse(typeof(DCPlayer.Camp), targetCamp);
            injuredUnits = gm.bf.unitController.getChessmanList(camp,
                UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        }

        // Walks backwards so that RemoveAt does not shift entries that are still unchecked.
        for (int i = injuredUnits.Count - 1; i >= 0; i--) {
            if (injuredUnits[i].hp >= injuredUnits[i].maxHp) {
                injuredUnits.RemoveAt(i);
            }
        }

        if (injuredUnits.Count > 0) {
            targetPoint = injuredUnits[Random.Range(0, injuredUnits.Count)].point;
            return true;
        } else {
            return false;
        }
    }
}
