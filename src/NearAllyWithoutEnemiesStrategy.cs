/*
 * Narrows the base placement to empty points that have a nearby Dungeon-camp ally and no unit
 * returned by getNearEnemies for the Dungeon camp.
 */
using System.Collections.Generic;
using UnityEngine;

public class NearAllyWithoutEnemiesStrategy : NearAllyStrategy
{
    protected override bool getNearAllyPosition(GamePlayManager gm, DCPlayer player, Chessman targetChessman, out Vector3 targetPoint)
    {
        targetPoint = Vector3.zero;

        List<Vector3> emptyPoints = gm.bf.unitController.getEmptyPoints();
        if (emptyPoints != null && emptyPoints.Count > 0)
        {
            for (int i = emptyPoints.Count - 1; i >= 0; i--)
            {
                List<Chessman> allies = gm.bf.unitController.getNearAllies(DCPlayer.Camp.Dungeon, emptyPoints[i], UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
                List<Chessman> enemies = gm.bf.unitController.getNearEnemies(DCPlayer.Camp.Dungeon, emptyPoints[i], UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
                // A null enemy list counts as none. A null or empty ally list, or any nearby
                // enemy, removes the point.
                if (allies == null || allies.Count <= 0 || (enemies != null && enemies.Count > 0))
                {
                    emptyPoints.RemoveAt(i);
                    continue;
                }
            }
        }

        if (emptyPoints.Count > 0)
        {
            targetPoint = emptyPoints[Random.Range(0, emptyPoints.Count)];
            return true;
        }

        return false;
    }


}
