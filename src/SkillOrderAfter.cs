/*
 * Order strategy that always schedules the leader skill after the chessman play, ignoring its
 * parameters.
 */
using System.Collections.Generic;
using UnityEngine;

public class SkillOrderAfter : DCScriptBase, ISkillOrder
{
    public DungeonHeroBehaviorController.SkillOrder getSkillOrder( GamePlayManager gm, Dictionary<string, string> param )
    {
        return DungeonHeroBehaviorController.SkillOrder.AfterChessman;
    }
}
