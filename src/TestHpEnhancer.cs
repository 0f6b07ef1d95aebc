/*
 * Exercises the HpEnhancer battle-start component through four coroutine cases that startTest runs
 * in order. The cases are a same-camp neighbour, an enemy-camp neighbour, a same-camp unit four
 * cells away, and a same-camp neighbour whose enhancer is dispelled first. Each case rebuilds the
 * board with resetBattlefield, records the hp and maxHp of the unit at (0,0), and advances through
 * the endOfBattleStart state. It then compares both values against that record. The builder
 * methods produce the serialized ChessmanData stored in each start record's customize field, and
 * dispelLeaderData supplies the leader skill used by the last case.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TestHpEnhancer : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        // The cases assume the game is in heroIdle before they reset the board, and each one ends
        // by waiting for heroIdle again so the next case starts from the same state.
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test with friends around");
        yield return StartCoroutine(testWithFriendsAround());
        endTestCaseGroup();

        startTestCaseGroup("Test with enemies around");
        yield return StartCoroutine(testWithEnemiesAround());
        endTestCaseGroup();

        startTestCaseGroup("Test with remote friends");
        yield return StartCoroutine(testWithRemoteFriends());
        endTestCaseGroup();

        startTestCaseGroup("Test when dispelled");
        yield return StartCoroutine(testWhenDispelled());
        endTestCaseGroup();
    }

    /// <summary>
    /// Two Hero-camp units sit side by side at (0,0) and (1,0), and only the second carries
    /// HpEnhancer. Both start at 4/4 with additionMaxHp 1, so the unit at (0,0) is expected at 5/5
    /// once endOfBattleStart has passed. It is expected back at 4/4 by the next heroIdle, so the
    /// bonus is checked as temporary.
    /// </summary>
    IEnumerator testWithFriendsAround()
    {
        Vector3[] points = new Vector3[]{new Vector3(0, 0), new Vector3(1, 0)};
        float additionMaxHp = 1;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = (defaultData(2, 4, 4)).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = (hpEnhancerChessmanData(2, 4, 4, additionMaxHp)).toJson();
        resetBattlefield(startData);

        Chessman chessman = gm.bf.unitController.getChessman(points[0]);
        // The baseline is read before battle start is passed, so the later comparisons measure
        // only what the enhancer adds.
        float oldHp = chessman.hp, oldMaxHp = chessman.maxHp;
        yield return pass("endOfBattleStart");
        test(chessman.hp, oldHp + additionMaxHp, "Chessman's HP should be increased");
        test(chessman.maxHp, oldMaxHp + additionMaxHp, "Chessman's max HP should be increased");
        yield return waitForState("heroIdle");
        test(chessman.hp, oldHp, "Chessman's hp should be reverted");
        test(chessman.maxHp, oldMaxHp, "Chessman's max hp should be reverted");
    }

    /// <summary>
    /// Same layout as the friends case, but the plain unit is in the Dungeon camp, so the
    /// expectation is no change. No revert check follows because nothing should have been added.
    /// </summary>
    IEnumerator testWithEnemiesAround()
    {
        Vector3[] points = new Vector3[]{new Vector3(0, 0), new Vector3(1, 0)};
        float additionMaxHp = 1;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = (defaultData(2, 4, 4)).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = (hpEnhancerChessmanData(2, 4, 4, additionMaxHp)).toJson();
        resetBattlefield(startData);

        Chessman chessman = gm.bf.unitController.getChessman(points[0]);
        float oldHp = chessman.hp, oldMaxHp = chessman.maxHp;
        yield return pass("endOfBattleStart");
        test(chessman.hp, oldHp, "Chessman's HP shouldn't be increased");
        test(chessman.maxHp, oldMaxHp, "Chessman's max HP shouldn't be increased");
        yield return waitForState("heroIdle");
    }

    /// <summary>
    /// The enhancer sits at (4,0), four cells along x from the plain unit at (0,0). The unit is
    /// expected unchanged, so this case checks that the bonus does not reach a same-camp unit that
    /// far away.
    /// </summary>
    IEnumerator testWithRemoteFriends()
    {
        Vector3[] points = new Vector3[]{new Vector3(0, 0), new Vector3(4, 0)};
        float additionMaxHp = 1;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = (defaultData(2, 4, 4)).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = (hpEnhancerChessmanData(2, 4, 4, additionMaxHp)).toJson();
        resetBattlefield(startData);

        Chessman chessman = gm.bf.unitController.getChessman(points[0]);
        float oldHp = chessman.hp, oldMaxHp = chessman.maxHp;
        yield return pass("endOfBattleStart");
        test(chessman.hp, oldHp, "Chessman's HP shouldn't be increased");
        test(chessman.maxHp, oldMaxHp, "Chessman's max HP shouldn't be increased");
        yield return waitForState("heroIdle");
    }

    IEnumerator testWhenDispelled()
    {
        Vector3[] points = new Vector3[]{new Vector3(0, 0), new Vector3(1, 0)};
        float additionMaxHp = 1;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = (defaultData(2, 4, 4)).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = (hpEnhancerChessmanData(2, 4, 4, additionMaxHp)).toJson();
        resetBattlefield(startData);
        // The hero hand is reset to a single leader carrying the dispel skill, which becomes
        // leader index 0 for useLeaderSkillOn below.
        List<ChessmanData> leaders = new List<ChessmanData>();
        leaders.Add(dispelLeaderData());
        resetHeroHand(null, leaders);

        Chessman chessman = gm.bf.unitController.getChessman(points[0]);
        float oldHp = chessman.hp, oldMaxHp = chessman.maxHp;
        // The dispel is cast on the enhancer at points[1] before endOfBattleStart is passed. The
        // case relies on that order, because the expected outcome is an unchanged 4/4 unit.
        yield return useLeaderSkillOn(0, points[1]);
        yield return pass("endOfBattleStart");
        test(chessman.hp, oldHp, "Chessman's HP shouldn't be increased");
        test(chessman.maxHp, oldMaxHp, "Chessman's max HP shouldn't be increased");
        yield return waitForState("heroIdle");
    }

    /// <summary>
    /// Builds a plain Unit with no components. Power is copied into originalPower as well, and hp
    /// and maxHp are set separately so a caller could start a unit below its maximum.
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
    /// Same base fields as defaultData plus one BattleStart component named HpEnhancer. Its
    /// parameter dictionary carries additionMaxHp as a string, so 1f is stored as "1".
    /// </summary>
    ChessmanData hpEnhancerChessmanData(float power, float hp, float maxHp, float additionMaxHp)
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
                type = ChessmanComponent.Type.BattleStart,
                name = "HpEnhancer",
                param = new Dictionary<string, string>(){
                    {"additionMaxHp", additionMaxHp.ToString()}
                }
            },
        };
        return cd;
    }

    /// <summary>
    /// Builds a Leader with sp and maxSp of 99 whose only component is an ActionOnPoint action
    /// naming ImpDispel. The nested param is a JSON string that sets actionSP to "1".
    /// </summary>
    ChessmanData dispelLeaderData()
    {
        ChessmanData cd = new ChessmanData();
        cd.type = Chessman.ChessmanType.Leader;
        cd.atlas = "chessman atlas 0";
        cd.sprite = "head hero mage";
        cd.type = Chessman.ChessmanType.Leader;
        cd.sp = cd.maxSp = 99;
        cd.components = new ChessmanComponentData[]{
            new ChessmanComponentData(){
                type = ChessmanComponent.Type.ChessmanAction,
                name = "ActionOnPoint",
                param = new Dictionary<string, string>(){
                    {"name", "ImpDispel"},
                    {"param", "{\"actionSP\": \"1\"}"},
                },
            },
        };
        return cd;
    }
}
