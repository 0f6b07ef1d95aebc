/*
 * Checks the ImpTurnedStrike leader skill, whose assertions expect it to deal damage equal to the
 * target's own power. startTest runs nine coroutine cases in five groups. Enemy and friendly
 * targets are each tested with power below their 4 hp, above it and at zero. The remaining cases
 * cover a Mascot that must not be targetable, a target whose power is raised by an ExtraPower
 * condition, and a zero-power target carrying Enrage. Each casting case puts one unit at (2,2),
 * installs the leader from turnedStrikeLeaderData, casts on that point and passes heroIdle before
 * inspecting the unit.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TestTurnedStrike : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test with enemies");
        yield return StartCoroutine(testWithEnemies1());
        yield return StartCoroutine(testWithEnemies2());
        yield return StartCoroutine(testWithEnemies3());
        endTestCaseGroup();

        startTestCaseGroup("Test with friends");
        yield return StartCoroutine(testWithFriends1());
        yield return StartCoroutine(testWithFriends2());
        yield return StartCoroutine(testWithFriends3());
        endTestCaseGroup();

        startTestCaseGroup("Test with mascots");
        yield return StartCoroutine(testWithMascots());
        endTestCaseGroup();

        startTestCaseGroup("Test with extraPower");
        yield return StartCoroutine(testWithExtraPower());
        endTestCaseGroup();

        startTestCaseGroup("Test with enrage");
        yield return StartCoroutine(testWithEnrage());
        endTestCaseGroup();
    }

    /// <summary>
    /// Power 2 against 4/4 hp gives an expected hp of maxHp - power, 4 - 2 = 2. The reference is
    /// held before the cast so it can still be read after the damage.
    /// </summary>
    IEnumerator testWithEnemies1()
    {
        Vector3[] points = new Vector3[] {new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(2, 4, 4).toJson();
        resetBattlefield(startData);
        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(turnedStrikeLeaderData());
        resetHeroHand(null, leaders);

        Chessman chessman = gm.bf.unitController.getChessman(points[0]);
        yield return useLeaderSkillOn(0, points[0]);
        // Passing heroIdle comes after the cast and before the assertion in every casting case
        // here, so hp is read only after the skill's turn has moved on.
        yield return pass("heroIdle");
        test(chessman.hp, chessman.maxHp - chessman.power, "Chessman should take damage");
    }

    /// <summary>
    /// Power 6 exceeds the 4 hp, so the unit is expected to be gone, and getChessman at its point
    /// must return null. No reference is kept because the check looks the point up again.
    /// </summary>
    IEnumerator testWithEnemies2()
    {
        Vector3[] points = new Vector3[] {new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(6, 4, 4).toJson();
        resetBattlefield(startData);
        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(turnedStrikeLeaderData());
        resetHeroHand(null, leaders);

        yield return useLeaderSkillOn(0, points[0]);
        yield return pass("heroIdle");
        test(gm.bf.unitController.getChessman(points[0]), null, "Chessman should be dead");
    }

    /// <summary>
    /// Power 0 gives an expected hp of 4 - 0 = 4, so the same maxHp - power formula doubles as a
    /// no-damage check.
    /// </summary>
    IEnumerator testWithEnemies3()
    {
        Vector3[] points = new Vector3[] {new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(0, 4, 4).toJson();
        resetBattlefield(startData);
        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(turnedStrikeLeaderData());
        resetHeroHand(null, leaders);

        Chessman chessman = gm.bf.unitController.getChessman(points[0]);
        yield return useLeaderSkillOn(0, points[0]);
        yield return pass("heroIdle");
        test(chessman.hp, chessman.maxHp - chessman.power, "Chessman shouldn't take damage");
    }

    /// <summary>
    /// Repeats the enemy cases with the unit in the Hero camp. The expectations are identical, so
    /// the skill is expected to treat both camps alike.
    /// </summary>
    IEnumerator testWithFriends1()
    {
        Vector3[] points = new Vector3[] {new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(2, 4, 4).toJson();
        resetBattlefield(startData);
        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(turnedStrikeLeaderData());
        resetHeroHand(null, leaders);

        Chessman chessman = gm.bf.unitController.getChessman(points[0]);
        yield return useLeaderSkillOn(0, points[0]);
        yield return pass("heroIdle");
        test(chessman.hp, chessman.maxHp - chessman.power, "Chessman should take damage");
    }

    /// <summary>
    /// Friendly counterpart of testWithEnemies2: power 6 against 4 hp must remove the unit from its
    /// point.
    /// </summary>
    IEnumerator testWithFriends2()
    {
        Vector3[] points = new Vector3[] {new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(6, 4, 4).toJson();
        resetBattlefield(startData);
        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(turnedStrikeLeaderData());
        resetHeroHand(null, leaders);

        yield return useLeaderSkillOn(0, points[0]);
        yield return pass("heroIdle");
        test(gm.bf.unitController.getChessman(points[0]), null, "Chessman should be dead");
    }

    /// <summary>
    /// Friendly counterpart of testWithEnemies3: zero power must leave the unit at 4/4.
    /// </summary>
    IEnumerator testWithFriends3()
    {
        Vector3[] points = new Vector3[] {new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(0, 4, 4).toJson();
        resetBattlefield(startData);
        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(turnedStrikeLeaderData());
        resetHeroHand(null, leaders);

        Chessman chessman = gm.bf.unitController.getChessman(points[0]);
        yield return useLeaderSkillOn(0, points[0]);
        yield return pass("heroIdle");
        test(chessman.hp, chessman.maxHp - chessman.power, "Chessman shouldn't take damage");
    }

    /// <summary>
    /// No cast happens in this case. The first IChessmanAction of leader 0 is asked for its valid
    /// points, and the Mascot's cell must not be among them. The trailing yield return null lets
    /// the coroutine end after one frame.
    /// </summary>
    IEnumerator testWithMascots()
    {
        Vector3[] points = new Vector3[]{new Vector3(2, 2)};
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = mascotChessmanData().toJson();
        resetBattlefield(startData);
        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(turnedStrikeLeaderData());
        resetHeroHand(null, leaders);
        IChessmanAction action = gm.hero.leader[0].getComponents<IChessmanAction>()[0];
        test(action.getValidPoints().Contains(points[0]), false, "Mascot cannot be a target of leader skill");

        yield return null;
    }

    /// <summary>
    /// The unit starts with power 1 and 4/4 hp, and an ExtraPower condition with additionPower 1 is
    /// added to it. The expected hp is 4 - 1 - 1 = 2.
    /// </summary>
    IEnumerator testWithExtraPower()
    {
        Vector3[] points = new Vector3[] {new Vector3(2, 2)};

        float amountOfExtraPower = 1;
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(1,4,4).toJson();
        resetBattlefield(startData);
        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(turnedStrikeLeaderData());
        resetHeroHand(null, leaders);
        // The board reaches heroIdle before the condition is attached, so the condition is added
        // to a unit already on the battlefield and not through its start data.
        yield return pass("heroIdle");

        Chessman chessman = gm.bf.unitController.getChessman(points[0]);
        // Power is captured before addCondition, so the expectation is built from the base power
        // plus the explicit extra amount, not from the power field after the condition.
        float oldPower = chessman.power;
        chessman.cm.addCondition(extraPowerData(amountOfExtraPower));
        yield return useLeaderSkillOn(0, points[0]);
        yield return pass("heroIdle");
        test(chessman.hp, chessman.maxHp - oldPower - amountOfExtraPower, 
            "Chessman should take damage");
    }

    /// <summary>
    /// The target has zero power and an Enrage component on DidTakeDamage with amount 1. Zero power
    /// means zero damage, so hp must stay at maxHp. Power must also keep its starting value, which
    /// means the test expects Enrage not to fire on this hit.
    /// </summary>
    IEnumerator testWithEnrage()
    {
        Vector3[] points = new Vector3[] {new Vector3(2, 2)};

        float amountOfEnrage = 1;
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = enrageChessmanData(0, 4, 4, amountOfEnrage).toJson();
        resetBattlefield(startData);
        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(turnedStrikeLeaderData());
        resetHeroHand(null, leaders);

        Chessman chessman = gm.bf.unitController.getChessman(points[0]);
        float oldPower = chessman.power;
        yield return useLeaderSkillOn(0, points[0]);
        yield return pass("heroIdle");
        test(chessman.hp, chessman.maxHp, "Chessman shouldn't take damage");
        test(chessman.power, oldPower, "Chessman shouldn't be enraged");
    }

    /// <summary>
    /// Plain Unit without components. Power is mirrored into originalPower, and hp and maxHp are
    /// passed separately.
    /// </summary>
    ChessmanData defaultData(float power, float hp, float maxHp)
    {
        ChessmanData cd = new ChessmanData();
        cd.id = "0";
        cd.type = Chessman.ChessmanType.Unit;
        cd.atlas = "chessman atlas 0";
        cd.sprite = "chessman 0";
        cd.power = cd.originalPower = power;
        cd.hp = hp;
        cd.maxHp = maxHp;
        return cd;
    }

    /// <summary>
    /// defaultData's fields plus a single DidTakeDamage component named Enrage, whose amount
    /// parameter is the float rendered with ToString.
    /// </summary>
    ChessmanData enrageChessmanData(float power, float hp, float maxHp, float amount)
    {
        ChessmanData cd = new ChessmanData();
        cd.id = "0";
        cd.type = Chessman.ChessmanType.Unit;
        cd.atlas = "chessman atlas 0";
        cd.sprite = "chessman 0";
        cd.power = cd.originalPower = power;
        cd.hp = hp;
        cd.maxHp = maxHp;
        cd.components = new ChessmanComponentData[]{
            new ChessmanComponentData(){
                type = ChessmanComponent.Type.DidTakeDamage,
                name = "Enrage",
                param = new Dictionary<string, string>(){
                    {"amount", amount.ToString()}
                }
            },
        };
        return cd;
    }

    /// <summary>
    /// Zero-power Unit with 99/99 hp and a single parameterless Mascot condition.
    /// </summary>
    ChessmanData mascotChessmanData()
    {
        ChessmanData cd = new ChessmanData();
        cd.id = "0";
        cd.type = Chessman.ChessmanType.Unit;
        cd.atlas = "chessman atlas 0";
        cd.sprite = "chessman 0";
        cd.power = cd.originalPower = 0;
        cd.hp = cd.maxHp = 99;
        cd.conditions = new ConditionData[]{
            new ConditionData(){
                name = "Mascot",
            },
        };
        return cd;
    }

    /// <summary>
    /// Returns a standalone ConditionData, not ChessmanData, so it can be attached to a unit
    /// already on the board. Its additionPower parameter is the float as a string; for example, 1
    /// becomes "1".
    /// </summary>
    ConditionData extraPowerData(float power)
    {
        ConditionData cd = new ConditionData();
        cd.name = "ExtraPower";
        cd.param = new Dictionary<string, string>();
        cd.param.Add("additionPower", power.ToString());
        return cd;
    }

    /// <summary>
    /// Leader with sp and maxSp of 99 whose only component is an ActionOnPoint action naming
    /// ImpTurnedStrike, with a nested JSON param that sets actionSP to "1". The mascot case reads
    /// this component as index 0 of getComponents&lt;IChessmanAction&gt;().
    /// </summary>
    ChessmanData turnedStrikeLeaderData()
    {
        ChessmanData cd = new ChessmanData();
        cd.type = Chessman.ChessmanType.Leader;
        cd.atlas = "chessman atlas 0";
        cd.sprite = "head hero mage";
        cd.sp = cd.maxSp = 99;
        cd.components = new ChessmanComponentData[]{
            new ChessmanComponentData(){
                type = ChessmanComponent.Type.ChessmanAction,
                name = "ActionOnPoint",
                param = new Dictionary<string, string>(){
                    {"name", "ImpTurnedStrike"},
                    {"param", "{\"actionSP\": \"1\"}"},
                },
            },
        };
        return cd;
    }
}
