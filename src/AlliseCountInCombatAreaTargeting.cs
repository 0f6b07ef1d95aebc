/*
 * Targets the Dungeon-camp unit, among those standing on the skill's valid points, whose own
 * attack area covers the most other Dungeon units. Each valid point gets a score: the ally count
 * inside that unit's combined combat area. The score is -1 when no Dungeon unit stands there or
 * the unit has no combat components. The highest score must reach the atLeast parameter. Units
 * tied at that score are thinned by an optional condition name, and one is then chosen at random.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class AlliseCountInCombatAreaTargeting : DCScriptBase, ITargeting
{
    public bool getTargetPoint( GamePlayManager gm, IChessmanAction action, List<Vector3> validPoints, Dictionary<string, string> param, out Vector3 targetPoint )
    {
        int atLeast = 0;
        string filterCondition = null;
        if (param != null)
        {
            if (param.ContainsKey("atLeast"))
            {
                atLeast = int.Parse(param["atLeast"]);
            }

            if (param.ContainsKey("filterCondition"))
            {
                filterCondition = param["filterCondition"];
            }
        }

        Chessman targetChessman = null;
        List<Vector3> combatArea = null;
        // countList stays parallel to validPoints: index i holds the score for validPoints[i],
        // which getMostPriorityChessmanList relies on when it looks the units up again.
        List<int> countList = new List<int>(validPoints.Count);
        List<Chessman> allChessman = gm.bf.unitController.getChessmanList( DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill );
        for (int i = 0; i < validPoints.Count; i++)
        {
            if (gm.bf.unitController.tryGetChessman( validPoints[i], out targetChessman, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill ) && targetChessman.camp == DCPlayer.Camp.Dungeon)
            {
                combatArea = getCombatArea( targetChessman );
                if (combatArea != null)
                {
                    countList.Add( getAlliesCountInArea( combatArea, allChessman, targetChessman ) );
                }
                else
                {
                    countList.Add(-1);
                }
            }
            else
            {
                countList.Add(-1);
            }
        }

        List<Chessman> rightChessmanList = getMostPriorityChessmanList( countList, validPoints, atLeast );
        if(rightChessmanList == null)
        {
            targetPoint = Vector3.zero;
            return false;
        }

        if (!string.IsNullOrEmpty( filterCondition ))
        {
            ConditionData condition = new ConditionData();
            condition.name = filterCondition;
            // Removes any candidate for which findCondition finds a condition of that name. Only
            // the name is set on the probe object.
            for (int i = rightChessmanList.Count - 1; i >= 0; i--)
            {
                if (rightChessmanList[i].cm.findCondition( condition ) != null)
                {
                    rightChessmanList.RemoveAt( i );
                }
            }
        }

        if (rightChessmanList.Count > 0)
        {
            int targetIndex = UnityEngine.Random.Range( 0, rightChessmanList.Count );
            targetPoint = rightChessmanList[targetIndex].point;
            return true;
        }
        else
        {
            targetPoint = Vector3.zero;
            return false;
        }
    }

    /// <summary>
    /// Merges the action areas of all IUnitCombat components, measured from the unit's current
    /// point. The result can hold the same point more than once.
    /// </summary>
    List<Vector3> getCombatArea(Chessman chessman)
    {
        List<IUnitCombat> combatList = chessman.getComponents<IUnitCombat>();
        if (combatList == null)
        {
            return null;
        }
        List<Vector3> combatArea = new List<Vector3>();
        IUnitCombat combat;
        for (int i = 0; i < combatList.Count; i++)
        {
            combat = combatList[i];
            combatArea.AddRange( combat.getActionArea( chessman.point ) );
        }

        return combatArea;
    }
    int getAlliesCountInArea(List<Vector3> area, List<Chessman> units, Chessman chessman)
    {
        int count = 0;
        for (int i = 0; i < units.Count; i++)
        {
            // The unit itself is excluded. Each other unit is counted once even if its point
            // appears twice in the area.
            if (units[i] != chessman && area.Contains( units[i].point ))
            {
                count++;
            }
        }

        return count;
    }
    List<Chessman> getMostPriorityChessmanList(List<int> countList, List<Vector3> validPoints, int atLeast)
    {
        // Sorts a copy in descending order so countList keeps its alignment with validPoints.
        // Needs at least one score; the shown controller returns early on an empty point list
        // before any targeting runs.
        List<int> tempCountList = new List<int>(countList);
        tempCountList.Sort( (x, y) => x.CompareTo( y ) * -1 );
        int maxCount = tempCountList[0];
        // Example: scores [2, -1, 2, 0] with atLeast 1 give max 2 and candidates at indices 0 and
        // 2. With the default atLeast 0, a max of -1 (no scored unit) returns null.
        if (maxCount < atLeast)
        {
            return null;
        }

        List<Chessman> rightPoints = new List<Chessman>();
        Chessman chessman = null;
        for (int i = 0; i < countList.Count; i++)
        {
            // The unit lookup is repeated because only scores were stored. A -1 entry can only
            // match here when atLeast is negative.
            if (countList[i] == maxCount && GamePlayManager.instance.bf.unitController.tryGetChessman( validPoints[i], out chessman, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill ) && chessman.camp == DCPlayer.Camp.Dungeon)
            {
                rightPoints.Add( chessman );
            }
        }

        return rightPoints;
    }
}
