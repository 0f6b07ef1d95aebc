/*
 * Order strategy that chooses before or after the chessman play with equal chance. Parameters are
 * ignored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SkillOrderRandom : DCScriptBase, ISkillOrder
{
    public DungeonHeroBehaviorController.SkillOrder getSkillOrder( GamePlayManager gm, Dictionary<string, string> param )
    {
        // The int Range excludes 2, so it returns 0 or 1, and 1 means before.
        if (UnityEngine.Random.Range(0, 2) > 0)
        {
            return DungeonHeroBehaviorController.SkillOrder.BeforeChessman;
        }
        else
        {
            return DungeonHeroBehaviorController.SkillOrder.AfterChessman;
        }
    }
}
