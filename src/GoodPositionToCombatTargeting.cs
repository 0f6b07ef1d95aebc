/*
 * Targets a random valid point from which an attack of the configured shape would reach at least
 * one Hero-camp unit. The combatType parameter selects which attack class computes the area, and
 * combatRange sets its reach. They default to AttackNearOne with range 1. Fails when no Hero units
 * exist or no valid point reaches any.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class GoodPositionToCombatTargeting : DCScriptBase, ITargeting
{
    /// <summary>
    /// Parameter values replace these fields and stay in place for later calls on the same
    /// instance.
    /// </summary>
    private string combatType = "AttackNearOne";
    private int combatRange = 1;

    public bool getTargetPoint( GamePlayManager gm, IChessmanAction action, List<Vector3> validPoints, Dictionary<string, string> param, out Vector3 targetPoint )
    {
        targetPoint = Vector3.zero;

        if(param != null)
        {
            if (param.ContainsKey("combatType"))
            {
                combatType = param["combatType"];
            }

            if(param.ContainsKey("combatRange"))
            {
                combatRange = int.Parse(param["combatRange"]);
            }
        }

        List<Chessman> enemies = gm.bf.unitController.getChessmanList( DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill );
        if(enemies == null || enemies.Count == 0)
        {
            return false;
        }

        List<Vector3> goodPositions = new List<Vector3>();
        for(int i = 0; i < validPoints.Count; i++)
        {
            if(isGoodPositionToCombat(validPoints[i], enemies))
            {
                goodPositions.Add( validPoints[i] );
            }
        }

        if(goodPositions.Count > 0)
        {
            targetPoint = goodPositions[UnityEngine.Random.Range(0, goodPositions.Count)];
            return true;
        }

        return false;
    }

    bool isGoodPositionToCombat(Vector3 fromPoint, List<Chessman> enemies)
    {
        int combatCount = 0;
        List<Vector3> combatArea;
        // Any unrecognized type name falls through to AttackNearOne.
        switch(combatType)
        {
            case "RemoteAttack":
                combatArea = RemoteAttack.getActionArea( fromPoint, combatRange );
                break;
            case "PenetrationAttack":
                combatArea = PenetrationAttack.getActionArea( fromPoint, combatRange );
                break;
            case "CrossOne":
                combatArea = CrossOne.getActionArea( fromPoint, combatRange );
                break;
            case "AttackNearOne":
            default:
                combatArea = AttackNearOne.getActionArea( fromPoint, combatRange );
                break;
        }

        for(int i = 0; i < enemies.Count; i++)
        {
            if(combatArea.Contains(enemies[i].point))
            {
                combatCount++;
            }
        }

        // Only whether at least one enemy is reachable matters; the count is not compared across
        // points.
        return combatCount > 0;
    }
}
