/*
 * Runs five board setups through the dungeon's NearAllyWithoutEnemiesStrategy and checks where, or
 * whether, the single hand card ends up. Each case rebuilds the battlefield, the dungeon hand and
 * the strategy list. It then advances to battleStart, asserts, and waits for heroIdle so the next
 * case starts from the same state. The cases run strictly one after another, each in its own test
 * case group. The placement cases treat the last entry of sortByOrder as the newly put unit. The
 * two cases without a dungeon ally instead ask the strategy whether it accepts the hand card.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TestNearAllyWithoutEnemiesStrategy : GamePlayTestScript {

    public override IEnumerator startTest() {
        // Nothing is set up until the game first reaches heroIdle; every case also ends by waiting
        // for heroIdle, the state the next case resets from.
        yield return waitForState("heroIdle");
        startTestCaseGroup("Test with only friends on field");
        yield return StartCoroutine(testWithFriendsOnField());
        endTestCaseGroup();
        startTestCaseGroup("Test with only enemies on field");
        yield return StartCoroutine(testWithEnemiesOnField());
        endTestCaseGroup();
        startTestCaseGroup("Test with friends and enemies on field");
        yield return StartCoroutine(testWithFriendsAndEnemiesOnField());
        endTestCaseGroup();
        startTestCaseGroup("Test with no unit on field");
        yield return StartCoroutine(testWithNoUnitOnField());
        endTestCaseGroup();
        startTestCaseGroup("Test with full board");
        yield return StartCoroutine(testWithFullBoard());
        endTestCaseGroup();
    }

    private IEnumerator testWithFriendsOnField() {
        // Three dungeon allies form an L in the corner of the 5 by 5 grid (coordinates 0 to 4, the
        // range the full-board case fills).
        Vector3[] points = new Vector3[]{ new Vector3(0, 1), new Vector3(1, 0), new Vector3(1, 1) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
        // Board units use id "0" but carry defaultData("1") as their customize JSON; the hand card
        // below is the one with id "0".
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData("1").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData("1").toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData("1").toJson();
        resetBattlefield(startData);
        var hand = new List<ChessmanData>();
        hand.Add(defaultData("0"));
        resetDungeonHand(hand);
        DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
        strategyData[0] = new DungeonData.StrategyData();
        strategyData[0].name = "NearAllyWithoutEnemiesStrategy";
        // The strategy is bound to chess piece id "0", the only hand card, so it has exactly one
        // candidate to place.
        strategyData[0].chesspieces = new string[]{ "0" };
        resetDungeonStrategy(strategyData);
        // These six cells are every empty cell touching an ally, diagonals included: (0,1) gives
        // (0,0), (0,2), (1,2); (1,0) adds (2,0), (2,1); (1,1) adds (2,2), which touches no ally
        // side-on.
        Vector3[] willBePutPoints = new Vector3[]{ new Vector3(0, 0), new Vector3(0, 2), new Vector3(1, 2), new Vector3(2, 0), new Vector3(2, 1), new Vector3(2, 2) };
        yield return pass("battleStart");
        // The newest unit is read as the last entry of sortByOrder, and its point must be one of
        // the six cells.
        List<Chessman> chessmanList = gm.bf.unitController.sortByOrder();
        test(isPointValid(chessmanList[chessmanList.Count - 1].point, willBePutPoints), true, "Should put on near allies");
        yield return waitForState("heroIdle");
    }

    private IEnumerator testWithEnemiesOnField() {
        Vector3[] points = new Vector3[]{ new Vector3(0, 1), new Vector3(1, 0), new Vector3(1, 1) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
        // Same layout as the ally case, but all three units belong to the Hero camp, so the
        // dungeon has no ally to stand next to.
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData("1").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData("1").toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultData("1").toJson();
        resetBattlefield(startData);
        var hand = new List<ChessmanData>();
        hand.Add(defaultData("0"));
        resetDungeonHand(hand);
        DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
        strategyData[0] = new DungeonData.StrategyData();
        strategyData[0].name = "NearAllyWithoutEnemiesStrategy";
        strategyData[0].chesspieces = new string[]{ "0" };
        resetDungeonStrategy(strategyData);
        yield return pass("battleStart");
        // Instead of reading the board, this asks the first strategy whether it accepts hand[0] in
        // the current game and dungeon, expecting false.
        test(gm.dungeon.dungeonStrategy[0].checkCurrentChessman(gm, gm.dungeon, gm.dungeon.hand[0]), false, "Dungeon hand doesn't match the strategy");
        yield return waitForState("heroIdle");
    }

    private IEnumerator testWithFriendsAndEnemiesOnField() {
        Vector3[] points = new Vector3[]{ new Vector3(0, 1), new Vector3(2, 1), new Vector3(3, 1), new Vector3(4, 1) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[4];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData("1").toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData("1").toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultData("1").toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        startData[3].customize = defaultData("1").toJson();
        resetBattlefield(startData);
        var hand = new List<ChessmanData>();
        hand.Add(defaultData("0"));
        resetDungeonHand(hand);
        DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
        strategyData[0] = new DungeonData.StrategyData();
        strategyData[0].name = "NearAllyWithoutEnemiesStrategy";
        strategyData[0].chesspieces = new string[]{ "0" };
        resetDungeonStrategy(strategyData);
        // Worked through: the empty neighbours of (0,1) are (0,0), (0,2), (1,0), (1,1), (1,2); the
        // last three all touch the hero at (2,1), which leaves only (0,0) and (0,2).
        Vector3[] willBePutPoints = new Vector3[]{ new Vector3(0, 0), new Vector3(0, 2) };
        yield return pass("battleStart");
        List<Chessman> chessmanList = gm.bf.unitController.sortByOrder();
        test(isPointValid(chessmanList[chessmanList.Count - 1].point, willBePutPoints), true, "Should put on near allies and away from enemies");
        yield return waitForState("heroIdle");
    }

    private IEnumerator testWithNoUnitOnField() {
        // No start data is passed in this case, and the check at the end expects the strategy to
        // reject the hand card.
        resetBattlefield();
        var hand = new List<ChessmanData>();
        hand.Add(defaultData("0"));
        resetDungeonHand(hand);
        DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
        strategyData[0] = new DungeonData.StrategyData();
        strategyData[0].name = "NearAllyWithoutEnemiesStrategy";
        strategyData[0].chesspieces = new string[]{ "0" };
        resetDungeonStrategy(strategyData);
        yield return pass("battleStart");
        test(gm.dungeon.dungeonStrategy[0].checkCurrentChessman(gm, gm.dungeon, gm.dungeon.hand[0]), false, "Dungeon hand doesn't match the strategy");
        yield return waitForState("heroIdle");
    }
    private IEnumerator testWithFullBoard() {
        // All 25 cells are filled; index x * 5 + y gives each (x, y) its own slot, e.g. (2,3) goes
        // to 13.
        Vector3[] points = new Vector3[25];
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[25];
        for(int x = 0; x < 5; ++x) {
            for(int y = 0; y < 5; ++y) {
                int index = x * 5 + y;
                points[index] = new Vector3(x, y);
                startData[index] = new DungeonChessmanStartData("0", points[index], DCPlayer.Camp.Dungeon);
                // Fillers get hp and maxHp 99, unlike the hand card's maxHp of 4, so the last
                // unit's maxHp tells the two apart.
                startData[index].customize = defaultData("0", 2, 99, 99).toJson();
            }
        }
        resetBattlefield(startData);
        var hand = new List<ChessmanData>();
        hand.Add(defaultData("0"));
        resetDungeonHand(hand);
        DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
        strategyData[0] = new DungeonData.StrategyData();
        strategyData[0].name = "NearAllyWithoutEnemiesStrategy";
        strategyData[0].chesspieces = new string[]{ "0" };
        resetDungeonStrategy(strategyData);
        yield return pass("battleStart");
        List<Chessman> chessmanList = gm.bf.unitController.sortByOrder();
        // A put hand card would show maxHp 4 at the end of the sort order; 99 means the last unit
        // is still a filler.
        test(chessmanList[chessmanList.Count - 1].maxHp, 99f, "Should not put if the board is full");
        yield return waitForState("heroIdle");
    }


    /// <summary>
    /// Builds a unit with one ChessmanAction component named MoveToBattlefield; power and
    /// originalPower both take the power argument, and hp and maxHp default to 4.
    /// </summary>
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
}
