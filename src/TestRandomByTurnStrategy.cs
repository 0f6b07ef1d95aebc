/*
 * Checks that RandomByTurnStrategy puts nothing when every cell already holds a unit. The single
 * case fills the 5 by 5 grid with Hero-camp units and gives the dungeon one hand card with id "0".
 * It binds the strategy to that id with a turns parameter of "1", then runs to battleStart and
 * inspects the last unit in sortByOrder.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TestRandomByTurnStrategy : GamePlayTestScript {

    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");
        startTestCaseGroup("Test with full board");
        yield return StartCoroutine(testWithFullBoard());
        endTestCaseGroup();
    }

    private IEnumerator testWithFullBoard() {
        Vector3[] points = new Vector3[25];
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[25];
        for(int x = 0; x < 5; ++x) {
            for(int y = 0; y < 5; ++y) {
                int index = x * 5 + y;
                points[index] = new Vector3(x, y);
                // Every filler belongs to the Hero camp, so a dungeon-camp unit at the end of the
                // sort order would signal a placement.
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
        strategyData[0].name = "RandomByTurnStrategy";
        strategyData[0].chesspieces = new string[]{ "0" };
        strategyData[0].param = new Dictionary<string, string>();
        // param is built as a new string dictionary holding a single entry, turns, set to "1".
        strategyData[0].param["turns"] = "1";
        resetDungeonStrategy(strategyData);

        yield return pass("battleStart");
        List<Chessman> chessmanList = gm.bf.unitController.sortByOrder();
        // The case passes only while the last unit is still a Hero, meaning the dungeon card was
        // not put on the full board.
        test(chessmanList[chessmanList.Count - 1].camp, DCPlayer.Camp.Hero, "Should not put if the board is full");
        yield return waitForState("heroIdle");
    }

    /// <summary>
    /// Same unit builder as the other strategy tests: one MoveToBattlefield action, with power
    /// mirrored into originalPower.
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
