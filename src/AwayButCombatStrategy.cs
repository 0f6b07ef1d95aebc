/*
 * Keeps only those base combat positions around which getNearEnemies, queried for the Dungeon
 * camp, finds no chessman.
 */
using UnityEngine;
using System.Collections.Generic;

public class AwayButCombatStrategy : GoodPositionToCombatStrategy
{
    protected override List<Vector3> getGoodPositions(GamePlayManager gm, DCPlayer player, Chessman targetChessman)
    {
        List<Vector3> points = base.getGoodPositions(gm, player, targetChessman);
        if (points != null)
        {
            List<Chessman> nearEnemies;
            // Iterates backwards so RemoveAt never shifts a point that is still to be checked; a
            // null list from the base is returned as is.
            for (int i = points.Count - 1; i >= 0; i--)
            {
                nearEnemies = gm.bf.unitController.getNearEnemies(DCPlayer.Camp.Dungeon, points[i], UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
                if (nearEnemies != null && nearEnemies.Count > 0)
                {
                    points.RemoveAt(i);
                }
            }
        }

        return points;
    }
}
