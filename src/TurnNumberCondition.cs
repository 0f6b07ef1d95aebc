/*
 * Passes when the current turn number satisfies the configured comparison. For example, operator
 * "between" with value "3,6" passes on turns 3 through 6. Without parameters it compares == -1.
 */
using System.Collections.Generic;
using UnityEngine;

public class TurnNumberCondition : BehaviorCondition
{
    public override bool verify( GamePlayManager gm, DungeonHeroBehaviorController behaviorController, Dictionary<string, string> param )
    {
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

        return OperatorNumber.operate( gm.currentTurnNumber, operatorString, valueString );
    }
}
