/*
 * Passes when the number of times the controller has performed one leader skill satisfies the
 * configured comparison.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillUsedCountCondition : BehaviorCondition
{
    public override bool verify( GamePlayManager gm, DungeonHeroBehaviorController behaviorController, Dictionary<string, string> param )
    {
        string operatorString = "==";
        string valueString = "-1";
        // skillIndex defaults to 0, the first leader action. Example: operator "<", value "2" and
        // skillIndex "1" pass while the second skill has been performed at most once.
        int skillIndex = 0;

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
            if (param.ContainsKey("skillIndex"))
            {
                skillIndex = int.Parse(param["skillIndex"]);
            }
        }

        int skillUsedCount = behaviorController.getSkillCount( skillIndex );
        return OperatorNumber.operate( skillUsedCount, operatorString, valueString );
    }
}
