/*
 * Chooses and runs the dungeon leader's skill from a list of configured behaviors. getDecision
 * tries behaviors in list order and returns the first one that passes its chance roll, its
 * conditions, the skill's playability and its targeting strategy. performDecision then plays that
 * decision as a coroutine, and validateDecision can re-target a stored decision against the
 * current board. init must be called first. Skills are those of gm.dungeon.leader[0], addressed by
 * index, and the controller counts how often each index was performed so conditions can read it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DungeonHeroBehaviorController : DCBase
{
    public enum SkillOrder
    {
        BeforeChessman,
        AfterChessman,
    }

    /// <summary>
    /// Result of getDecision: which leader skill to use, where to aim it, whether it goes before or
    /// after the chessman play, and which behavior entry produced it.
    /// </summary>
    public class Decision
    {
        public SkillOrder skillOrder;
        public int skillIndex;
        public Vector3 targetPoint;
        /// <summary>
        /// Index into the array passed to init; validateDecision uses it to look the behavior up
        /// again.
        /// </summary>
        public int behaviorIndex;
    }

    public void init(DungeonBehaviorData[] behaviorData)
    {
        _behaviorData = behaviorData;
    }

    public Decision getDecision(GamePlayManager gm)
    {
        Decision decision = null;
        // Earlier behaviors have priority: each later one is only rolled when all earlier ones
        // produced nothing.
        for (int i = 0; i < _behaviorData.Length; i++)
        {
            DungeonBehaviorData behavior = _behaviorData[i];
            decision = checkBehavior(gm, behavior);
            if(decision != null)
            {
                decision.behaviorIndex = i;
                return decision;
            }
        }

        return null;
    }

    public Coroutine performDecision(Decision decision)
    {
        return StartCoroutine( _performDecision( decision ) );
    }

    IEnumerator _performDecision(Decision decision)
    {
        GamePlayManager gm = GamePlayManager.instance;
        // The use count rises when the decision is performed, not when it is chosen, so
        // SkillUsedCount conditions see only skills already played.
        updateSkillCount( decision.skillIndex );

        IChessmanAction action = gm.dungeon.leader[0].getComponents<IChessmanAction>()[decision.skillIndex];
        // Non-ultimate skills first show their title in a small dialog for 2 seconds, then wait
        // another 0.5 seconds after the dialog closes.
        if (!action.isUltimate())
        {
            DCLocalization l10n = DCLocalization.instance;
            string message = l10n.Get("dungeon_skill_format");
            message = message.Replace("{skill_name}", action.getDungeonSkillTitle());
            gm.uiController.dialogController.showSmallDialog(message, null, true);
            yield return new WaitForSeconds(2.0f);
            gm.uiController.dialogController.hideTopDialog();
            yield return new WaitForSeconds(0.5f);
        }

        yield return new WaitForSeconds(0.4f);
        // Waits for the skill's own coroutine to finish on the stored target, with 0.4-second
        // pauses on either side.
        yield return StartCoroutine( action.onConfirmPoint(decision.targetPoint) );
        yield return new WaitForSeconds(0.4f);
    }

    Decision checkBehavior(GamePlayManager gm, DungeonBehaviorData behavior)
    {
        // Range with ints excludes the upper bound, so the roll is 1 to 100. Example: rate 0.3
        // rounds to 30 and passes on rolls 1–30, a 30% chance; rate 1 always passes and rate 0
        // never does.
        int randomValue = UnityEngine.Random.Range(1, 101);
        if (UnityEngine.Mathf.RoundToInt(behavior.rate * 100) >= randomValue)
        {
            if (!checkConditions(behavior.conditionMethod, behavior.conditions))
            {
                return null;
            }

            List<IChessmanAction> actions = gm.dungeon.leader[0].getComponents<IChessmanAction>();
            if(!actions[behavior.skillIndex].canPlay())
            {
                return null;
            }

            List<Vector3> validPoints = actions[behavior.skillIndex].getValidPoints();
            if(validPoints == null || validPoints.Count == 0)
            {
                return null;
            }

            ITargeting targeting = null;
            ConditionData tempTargeting = behavior.targetingStrategy;
            // With no targeting strategy configured, the name "Random" is used. The class is
            // looked up by adding "Targeting" to the name.
            if(behavior.targetingStrategy == null)
            {
                tempTargeting = new ConditionData();
                tempTargeting.name = "Random";
                tempTargeting.param = null;
            }
            targeting = ScriptableObject.CreateInstance( tempTargeting.name + "Targeting" ) as ITargeting;

            Vector3 targetPoint;
            if(!targeting.getTargetPoint( gm, actions[behavior.skillIndex], validPoints, tempTargeting.param, out targetPoint ))
            {
                return null;
            }

            Decision decision = new Decision();
            decision.skillIndex = behavior.skillIndex;
            decision.targetPoint = targetPoint;

            ConditionData tempStrategy = null;
            if (behavior.orderStrategy != null)
            {
                tempStrategy = behavior.orderStrategy;
            }
            else
            {
                tempStrategy = new ConditionData();
                tempStrategy.name = "SkillOrderRandom";
                tempStrategy.param = null;
            }

            // Unlike targeting, the order strategy name is used as the full class name, e.g.
            // SkillOrderBefore, with SkillOrderRandom as the default.
            ISkillOrder skillOrder = ScriptableObject.CreateInstance( tempStrategy.name ) as ISkillOrder;
            decision.skillOrder = skillOrder.getSkillOrder( gm, tempStrategy.param );

            return decision;
        }

        return null;
    }

    /// <summary>
    /// Re-runs the targeting of the behavior that produced the decision against the current board
    /// and overwrites targetPoint on success. The point may differ from the first pick, since
    /// several targeting strategies choose at random. Returns false if the skill became unplayable
    /// or lost all targets.
    /// </summary>
    public bool validateDecision(Decision decision)
    {
        GamePlayManager gm = GamePlayManager.instance;
        DungeonBehaviorData behavior = _behaviorData[decision.behaviorIndex];

        List<IChessmanAction> actions = gm.dungeon.leader[0].getComponents<IChessmanAction>();
        if (!actions[behavior.skillIndex].canPlay())
        {
            return false;
        }

        List<Vector3> validPoints = actions[behavior.skillIndex].getValidPoints();
        if (validPoints == null || validPoints.Count == 0)
        {
            return false;
        }

        ITargeting targeting = null;
        ConditionData tempTargeting = behavior.targetingStrategy;
        if (behavior.targetingStrategy == null)
        {
            tempTargeting = new ConditionData();
            tempTargeting.name = "Random";
            tempTargeting.param = null;
        }
        targeting = ScriptableObject.CreateInstance( tempTargeting.name + "Targeting" ) as ITargeting;

        Vector3 targetPoint;
        if (!targeting.getTargetPoint( gm, actions[behavior.skillIndex], validPoints, tempTargeting.param, out targetPoint ))
        {
            return false;
        }

        decision.targetPoint = targetPoint;
        return true;
    }

    bool checkConditions(DungeonBehaviorData.ConditionMethod method, ConditionData[] conditions)
    {
        // No conditions means the behavior is allowed. An empty array passes under AND and fails
        // under OR, and any other method value fails.
        if(conditions == null)
        {
            return true;
        }

        if(method == DungeonBehaviorData.ConditionMethod.AND)
        {
            return andOperator(conditions);
        }
        else if(method == DungeonBehaviorData.ConditionMethod.OR)
        {
            return orOperator(conditions);
        }

        return false;
    }

    /// <summary>
    /// Stops at the first failing condition. A fresh condition object is created for each check.
    /// </summary>
    bool andOperator(ConditionData[] conditions)
    {
        GamePlayManager gm = GamePlayManager.instance;
        for(int i = 0; i < conditions.Length; i++)
        {
            BehaviorCondition condition = BehaviorCondition.create( conditions[i] );
            if(!condition.verify( gm, this, conditions[i].param ))
            {
                return false;
            }
        }

        return true;
    }

    bool orOperator(ConditionData[] conditions)
    {
        GamePlayManager gm = GamePlayManager.instance;
        for (int i = 0; i < conditions.Length; i++)
        {
            BehaviorCondition condition = BehaviorCondition.create( conditions[i] );
            if (condition.verify( gm, this, conditions[i].param ))
            {
                return true;
            }
        }

        return false;
    }

    void updateSkillCount(int skillIndex)
    {
        // The counter array is sized lazily on first use, from the number of leader actions at
        // that moment.
        if (skillUsedCount == null)
        {
            int leaderSkillCount = GamePlayManager.instance.dungeon.leader[0].getComponents<IChessmanAction>().Count;
            skillUsedCount = new int[leaderSkillCount];
        }

        skillUsedCount[skillIndex]++;
    }

    public int getSkillCount(int skillIndex)
    {
        // Before any decision has been performed, every skill reports zero uses.
        if(skillUsedCount == null)
        {
            return 0;
        }
        else
        {
            return skillUsedCount[skillIndex];
        }
    }

    private void OnDestroy()
    {
        _behaviorData = null;
    }

    DungeonBehaviorData[] _behaviorData;

    int[] skillUsedCount;
}
