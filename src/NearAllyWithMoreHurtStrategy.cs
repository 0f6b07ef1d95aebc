/*
 * Narrows the base placement to empty points beside at least one Dungeon-camp ally that is below
 * its maxHp.
 */
using System.Collections.Generic;
using UnityEngine;

public class NearAllyWithMoreHurtStrategy : NearAllyStrategy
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
                if (allies == null || allies.Count <= 0)
                {
                    emptyPoints.RemoveAt(i);
                    continue;
                }

                // Example: nearby allies at 10/10 and 6/10 give fullHpCount 1 of 2, so the point
                // stays. Two full-hp allies would remove it.
                int fullHpCount = 0;
                for (int j = 0; j < allies.Count; j++)
                {
                    if (allies[j].hp == allies[j].maxHp)
                    {
                        fullHpCount++;
                    }
                }

                // A point whose allies are all at full health is dropped; any one hurt ally keeps
                // it.
                if (fullHpCount == allies.Count)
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
