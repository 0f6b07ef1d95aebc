/*
 * Exercises RandomStrategy with three cases that start with one or two units on the board and two
 * hand cards, plus a full-board case. Each placement case snapshots the empty cells right after
 * resetBattlefield. It then plays two rounds of battleStart and heroIdle. In each round, the
 * newest unit, read as the last entry of sortByOrder, must stand on one of the snapshotted cells.
 * The full-board case fills all 25 cells with Hero units and requires the last unit to still be a
 * Hero. The three random cases share one test case group.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TestRandomStrategy : GamePlayTestScript {

    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");
        startTestCaseGroup("Test random strategy");
        yield return StartCoroutine(testRandomStrategy1());
        yield return StartCoroutine(testRandomStrategy2());
        yield return StartCoroutine(testRandomStrategy3());
        endTestCaseGroup();
        startTestCaseGroup("Test with full board");
        yield return StartCoroutine(testWithFullBoard());
        endTestCaseGroup();
    }

    private IEnumerator testRandomStrategy1() {
        Vector3[] points = new Vector3[]{ new Vector3(2, 2) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        // A single hero in the centre leaves the other 24 cells of the 5 by 5 grid free.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData("1").toJson();
        resetBattlefield(startData);
        var hand = new List<ChessmanData>();
        hand.Add(defaultData("0"));
        // Two hand cards, ids "0" and "1", while the strategy lists only "0".
        hand.Add(defaultData("1"));
        resetDungeonHand(hand);
        DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
        strategyData[0] = new DungeonData.StrategyData();
        strategyData[0].name = "RandomStrategy";
        strategyData[0].chesspieces = new string[]{ "0" };
        resetDungeonStrategy(strategyData);
        // emptyPoints stays null when getEmptyPoints returns null or an empty list; otherwise it
        // holds that list copied into an array, taken before any round is played.
        Vector3[] emptyPoints = null;
        var emptyPointList = gm.bf.unitController.getEmptyPoints();
        if(emptyPointList != null && emptyPointList.Count > 0) {
            emptyPoints = emptyPointList.ToArray();
        }
        // First round: the unit put must be on a cell that was empty at the snapshot.
        yield return pass("battleStart");
        List<Chessman> chessmanList = gm.bf.unitController.sortByOrder();
        test(isPointValid(chessmanList[chessmanList.Count - 1].point, emptyPoints), true, "Should put on one of emtpy points");
        yield return waitForState("heroIdle");
        // The second round reuses the snapshot taken before round one instead of reading the empty
        // cells again.
        yield return pass("battleStart");
        chessmanList = gm.bf.unitController.sortByOrder();
        test(isPointValid(chessmanList[chessmanList.Count - 1].point, emptyPoints), true, "Should put on one of emtpy points");
        yield return waitForState("heroIdle");
    }

    private IEnumerator testRandomStrategy2() {
        Vector3[] points = new Vector3[]{ new Vector3(2, 2) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        // Same as the first case, but the centre unit is a dungeon ally instead of a hero.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData("1").toJson();
        resetBattlefield(startData);
        var hand = new List<ChessmanData>();
        hand.Add(defaultData("0"));
        hand.Add(defaultData("1"));
        resetDungeonHand(hand);
        DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
        strategyData[0] = new DungeonData.StrategyData();
        strategyData[0].name = "RandomStrategy";
        strategyData[0].chesspieces = new string[]{ "0" };
        resetDungeonStrategy(strategyData);
        Vector3[] emptyPoints = null;
        var emptyPointList = gm.bf.unitController.getEmptyPoints();
        if(emptyPointList != null && emptyPointList.Count > 0) {
            emptyPoints = emptyPointList.ToArray();
        }

        yield return pass("battleStart");
        List<Chessman> chessmanList = gm.bf.unitController.sortByOrder();
        test(isPointValid(chessmanList[chessmanList.Count - 1].point, emptyPoints), true, "Should put on one of emtpy points");
        yield return waitForState("heroIdle");
        yield return pass("battleStart");
        chessmanList = gm.bf.unitController.sortByOrder();
        test(isPointValid(chessmanList[chessmanList.Count - 1].point, emptyPoints), true, "Should put on one of emtpy points");
        yield return waitForState("heroIdle");
    }

    private IEnumerator testRandomStrategy3() {
        // Two dungeon units at (1,1) and (3,3) carry the Mascot unit from mascotChessmanData as
        // their customize JSON instead of defaultData.
        Vector3[] points = new Vector3[]{ new Vector3(1, 1), new Vector3(3, 3) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = mascotChessmanData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = mascotChessmanData().toJson();
        resetBattlefield(startData);
        var hand = new List<ChessmanData>();
        hand.Add(defaultData("0"));
        hand.Add(defaultData("1"));
        resetDungeonHand(hand);
        DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
        strategyData[0] = new DungeonData.StrategyData();
        strategyData[0].name = "RandomStrategy";
        strategyData[0].chesspieces = new string[]{ "0" };
        resetDungeonStrategy(strategyData);
        Vector3[] emptyPoints = null;
        // The snapshot is taken after both mascots are placed, so their cells are not among the
        // accepted points.
        var emptyPointList = gm.bf.unitController.getEmptyPoints();
        if(emptyPointList != null && emptyPointList.Count > 0) {
            emptyPoints = emptyPointList.ToArray();
        }

        yield return pass("battleStart");
        List<Chessman> chessmanList = gm.bf.unitController.sortByOrder();
        test(isPointValid(chessmanList[chessmanList.Count - 1].point, emptyPoints), true, "Should put on one of emtpy points");
        yield return waitForState("heroIdle");
        yield return pass("battleStart");
        chessmanList = gm.bf.unitController.sortByOrder();
        // As in the other cases, round two is checked against the cells that were empty before
        // round one.
        test(isPointValid(chessmanList[chessmanList.Count - 1].point, emptyPoints), true, "Should put on one of emtpy points");
        yield return waitForState("heroIdle");
    }

    private IEnumerator testWithFullBoard() {
        // Fills the 5 by 5 grid with Hero units; index x * 5 + y puts (4,4) at 24, the last slot.
        Vector3[] points = new Vector3[25];
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[25];
        for(int x = 0; x < 5; ++x) {
            for(int y = 0; y < 5; ++y) {
                int index = x * 5 + y;
                points[index] = new Vector3(x, y);
                startData[index] = new DungeonChessmanStartData("0", points[index], DCPlayer.Camp.Hero);
                startData[index].customize = defaultData("0").toJson();
            }
        }
        resetBattlefield(startData);
        var hand = new List<ChessmanData>();
        hand.Add(defaultData("0"));
        resetDungeonHand(hand);
        DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
        strategyData[0] = new DungeonData.StrategyData();
        strategyData[0].name = "RandomStrategy";
        strategyData[0].chesspieces = new string[]{ "0" };
        resetDungeonStrategy(strategyData);

        yield return pass("battleStart");
        List<Chessman> chessmanList = gm.bf.unitController.sortByOrder();
        // Every filler is a Hero, so the case passes only while the last unit in sort order is a
        // Hero, meaning the dungeon card was not put.
        test(chessmanList[chessmanList.Count - 1].camp, DCPlayer.Camp.Hero, "Should not put if the board is full");
        yield return waitForState("heroIdle");
    }

    private ChessmanData defaultData(string id, float power = 2, float hp = 4, float maxHp = 4) {
        var a = new ChessmanData();
        a.id = id;
        a.type = Chessman.ChessmanType.Unit;
        a.atlas = "chessman atlas 0";
        a.sprite = "chessman 0";
        a.power = a.originalPower = power;
        a.hp = hp;
        a.maxHp = maxHp;
        a.components = new ChessmanComponentData[1];
        a.components[0] = new ChessmanComponentData();
        a.components[0].type = ChessmanComponent.Type.ChessmanAction;
        a.components[0].name = "MoveToBattlefield";
        return a;
    }

    /// <summary>
    /// Builds a unit with power 5, hp and maxHp 99 and one condition named Mascot; unlike
    /// defaultData, it sets no components.
    /// </summary>
    private ChessmanData mascotChessmanData() {
        var a = new ChessmanData();
        a.id = "0";
        a.type = Chessman.ChessmanType.Unit;
        a.atlas = "chessman atlas 0";
        a.sprite = "chessman 0";
        a.power = a.originalPower = 5;
        a.hp = a.maxHp = 99;
        a.conditions = new ConditionData[1];
        a.conditions[0] = new ConditionData();
        a.conditions[0].name = "Mascot";
        return a;
    }
}
