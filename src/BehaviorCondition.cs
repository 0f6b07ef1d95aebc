/*
 * Base for behavior conditions. create builds a subclass by appending "Condition" to the name
 * (TurnNumber gives TurnNumberCondition); it logs and returns null if no such class exists. The
 * base verify always fails.
 */
using System.Collections.Generic;
using UnityEngine;
public class BehaviorCondition : DCScriptBase
{
    public static BehaviorCondition create(ConditionData conditionData)
    {
        BehaviorCondition condition = ScriptableObject.CreateInstance( conditionData.name + "Condition" ) as BehaviorCondition;
        if(condition == null)
        {
            Debug.LogError( "[BehaviorCondition][create] Create behavior condition failed: " + conditionData.name );
            return null;
        }

        return condition;
    }

    public virtual bool verify(GamePlayManager gm, DungeonHeroBehaviorController behaviorController, Dictionary<string, string> param)
    {
        return false;
    }
}
