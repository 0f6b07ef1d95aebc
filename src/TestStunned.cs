/*
 * Checks the Stunned condition in two cases run one after another. In the first, a stunned hero
 * beside a dungeon unit must leave that unit's hp unchanged through heroIdle, and no
 * IDisableCombat condition may remain afterwards. In the second, adding Stunned twice to one unit
 * must yield a single IDisableCombat condition, which must also be gone after heroIdle. Both cases
 * get their condition data from getStunConditionData, which returns one shared instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class TestStunned : GamePlayTestScript {

    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");
        startTestCaseGroup("Cannot attack when stunned");
        yield return StartCoroutine(cannotAttackWhenStunned());
        endTestCaseGroup();
        startTestCaseGroup("Merge Stunned");
        yield return StartCoroutine(mergeStunned());
        endTestCaseGroup();
        yield return null;
    }

    private IEnumerator cannotAttackWhenStunned() {
        Vector3[] points = new Vector3[]{ new Vector3(2, 2), new Vector3(3, 2) };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // The hero at (2,2) gets power 2 and the AttackNearOne component; the dungeon unit at
        // (3,2) gets power 0, so chessmanData gives it no component.
        startData[0].customize = chessmanData(2, 4).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = chessmanData(0, 4).toJson();
        resetBattlefield(startData);

        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);
        // The target's hp is read before the round so it can be compared after heroIdle.
        float h2 = c2.hp;
        // The stun is applied after the board is built and before pass, so it is in place for the
        // whole round.
        c1.cm.addCondition(getStunConditionData());

        yield return pass("heroIdle");
        test(h2 == c2.hp, true, "Chessman 2 shouldn't be attacked since chessman was stunned");
        test(c1.cm.getConditions<IDisableCombat>().Count, 0, "Stun condition in Chessman 1 should be removed after battle end");
        yield return null;
    }

    private IEnumerator mergeStunned() {
        Vector3 p = Vector3.zero;
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", p, DCPlayer.Camp.Hero);
        startData[0].customize = chessmanData(2, 4).toJson();
        resetBattlefield(startData);

        Chessman c1 = gm.bf.unitController.getChessman(p);
        c1.cm.addCondition(getStunConditionData());
        // Both calls pass the same cached ConditionData object, so the merge is checked with one
        // shared instance.
        c1.cm.addCondition(getStunConditionData());
        test(c1.cm.getConditions<IDisableCombat>().Count, 1, "Two stunned conditions should be merged into one");

        yield return pass("heroIdle");
        test(c1.cm.getConditions<IDisableCombat>().Count, 0, "Stunned condition in Chessman 1 should be removed after battle end");
        yield return null;
    }

    /// <summary>
    /// Only units with power above 0 get the AttackNearOne combat component; with power 0,
    /// components is never assigned.
    /// </summary>
    private ChessmanData chessmanData(float power = 2, float hp = 4) {
        var a = new ChessmanData();
        a.id = "0";
        a.atlas = "chessman atlas 0";
        a.sprite = "chessman 0";
        a.power = power;
        a.hp = hp;
        a.sp = 0;
        if(power > 0) {
            a.components = new ChessmanComponentData[1];
            a.components[0] = new ChessmanComponentData();
            a.components[0].type = ChessmanComponent.Type.UnitCombat;
            a.components[0].name = "AttackNearOne";
        }
        return a;
    }

    /// <summary>
    /// Cache for the Stunned data, built on the first request by getStunConditionData and reused
    /// afterwards by this test object.
    /// </summary>
    ConditionData stunData;
    private ConditionData getStunConditionData() {
        if(stunData == null) {
            stunData = new ConditionData();
            stunData.name = "Stunned";
        }
        return stunData;
    }
}
