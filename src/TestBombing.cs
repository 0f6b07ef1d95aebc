/*
 * Tests the Bombing battle-start component through coroutine steps driven by the game's state
 * machine. Each case builds its own battlefield with resetBattlefield, lets the game advance to a
 * named state with pass or waitForState, and then compares the resulting board against expected
 * values with test. The two private factories at the end build the chessman definitions; each
 * serialized definition is attached to a start slot through its customize field. The first case
 * checks the candidate cells directly, without running a battle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TestBombing : GamePlayTestScript {
    /// <summary>
    /// Waits for the first heroIdle before setting anything up, then runs the cases one after
    /// another inside a single group. The cases that play out a battle end by waiting for heroIdle
    /// again, so the next case starts from an idle state.
    /// </summary>
    public override System.Collections.IEnumerator startTest() {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Base test");
        yield return StartCoroutine(testValidPoints());
        yield return StartCoroutine(testAllies());
        yield return StartCoroutine(testEnemies());
        yield return StartCoroutine(testAnimation());
        endTestCaseGroup();
    }

    private System.Collections.IEnumerator testValidPoints() {
        resetBattlefield();
        // Asks for the cells a bomb may land on around the origin. The test expects 21 of 25
        // cells, with the 2x2 block at (0,0) to (1,1) left out.
        List<Vector3> validPoints = Bombing.getValidPoints(gm, Vector3.zero);
        test(validPoints.Count, 25-4, "There should be 25-4 valid points");
        test(validPoints.Contains(new Vector3(0,0)), false, "0,0 should be invalid");
        test(validPoints.Contains(new Vector3(1,0)), false, "1,0 should be invalid");
        test(validPoints.Contains(new Vector3(0,1)), false, "0,1 should be invalid");
        test(validPoints.Contains(new Vector3(1,1)), false, "1,1 should be invalid");
        yield return null;
    }

    private System.Collections.IEnumerator testAllies() {
        // Thirteen cells where x + y is even, a checkerboard over coordinates 0 to 4. Index 0
        // holds the bomber and the other twelve hold targets.
        Vector3[] points = {
            new Vector3(0, 0),
            new Vector3(2, 0),
            new Vector3(4, 0),
            new Vector3(1, 1),
            new Vector3(3, 1),
            new Vector3(0, 2),
            new Vector3(2, 2),
            new Vector3(4, 2),
            new Vector3(1, 3),
            new Vector3(3, 3),
            new Vector3(0, 4),
            new Vector3(2, 4),
            new Vector3(4, 4),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // Bomber definition with amount 3 and damage 1.0. Its damage equals the 1.0 hp given to
        // every target below.
        startData[0].customize = bombData(3, 1.0f).toJson();
        for (int i = 1; i < points.Length; i++) {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
            startData[i].customize = defaultData(1.0f).toJson();
        }
        resetBattlefield(startData);

        yield return pass("endOfBattleStart"); 
        
        // Passes if the chessman count after battle start is below 13, so losing a single unit is
        // enough to meet it.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count < points.Length, true, "Allies should be killed"); 
        yield return waitForState("heroIdle");
    }

    private System.Collections.IEnumerator testEnemies() {
        Vector3[] points = {
            new Vector3(0, 0),
            new Vector3(2, 0),
            new Vector3(4, 0),
            new Vector3(1, 1),
            new Vector3(3, 1),
            new Vector3(0, 2),
            new Vector3(2, 2),
            new Vector3(4, 2),
            new Vector3(1, 3),
            new Vector3(3, 3),
            new Vector3(0, 4),
            new Vector3(2, 4),
            new Vector3(4, 4),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = bombData(3, 1.0f).toJson();
        for (int i = 1; i < points.Length; i++) {
            // Same layout as testAllies except that the targets belong to the Dungeon camp, while
            // the bomber stays in the Hero camp.
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i].customize = defaultData(1.0f).toJson();
        }
        resetBattlefield(startData);

        yield return pass("endOfBattleStart"); 
        
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count < points.Length, true, "Enemies should be killed"); 
        yield return waitForState("heroIdle");
    }

    /// <summary>
    /// A lone bomber at (2,2) with no other units. No test call is made; the case only has to run
    /// through to heroIdle.
    /// </summary>
    private System.Collections.IEnumerator testAnimation() {
        Vector3 point = new Vector3(2, 2);
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", point, DCPlayer.Camp.Hero);
        startData[0].customize = bombData(3, 1.0f).toJson();
        resetBattlefield(startData);

        yield return pass("heroIdle"); 
    }

        /// <summary>
        /// Plain target with power 0 and the given hp, whose only component is the
        /// MoveToBattlefield action.
        /// </summary>
        private ChessmanData defaultData(float hp) {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = hp;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";

        return data;
    }

    private ChessmanData bombData(int num, float damage) {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 1;
        data.components = new ChessmanComponentData[2];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "MoveToBattlefield";
        // Bombing is registered as a BattleStart component. Its amount and damage are stored in
        // the param dictionary as strings produced by ToString.
        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.BattleStart;
        data.components[1].name = "Bombing";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["amount"] = num.ToString();
        data.components[1].param["damage"] = damage.ToString();

        return data;
    }
}
