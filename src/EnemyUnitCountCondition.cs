/*
 * Passes when the number of Hero-camp units on the board satisfies the configured comparison. For
 * example, operator ">=" with value "3" passes once three or more are present.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyUnitCountCondition : BehaviorCondition
{
    public override bool verify( GamePlayManager gm, DungeonHeroBehaviorController behaviorController, Dictionary<string, string> param )
    {
        // The defaults compare against -1 with ==, which a list count can never equal, so a
        // condition without parameters fails.
        string operatorString = "==";
        string valueString = "-1";

        if(param != null)
        {
            if (param.ContainsKey("operator"))
            {
                operatorString = param["operator"];
            }
            if (param.ContainsKey("value"))
            {
                valueString = param["value"];
            }
        }

        int enemyCount = gm.bf.unitController.getChessmanList( DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill ).Count;
        return OperatorNumber.operate( enemyCount, operatorString, valueString );
    }
}
