/*
 * Checks a hero unit that has a MassacreAddiction battle-end component and an AttackNearOne combat
 * component, counting living Dungeon units after each step. Two 2-hp dungeon units start away from
 * it, and a 1-hp unit is later played from the dungeon hand next to it. The expected counts of 1,
 * 2, 1 and 0 separate two kinds of turn: turns with no combat, where the test expects the
 * component to remove one unit, and the turn in which the hero unit fights.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestMassacreAddiction : GamePlayTestScript {
    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");
        startTestCaseGroup("Base test");
        yield return StartCoroutine(testEvet());
        endTestCaseGroup();
    }

    IEnumerator testEvet() {
        // (0,0) and (4,4) are two cells from the hero unit at (2,2) on each axis, while (3,2),
        // used later, is one cell away in x.
        var points = new Vector3[] { new Vector3(2, 2), new Vector3(0, 0), new Vector3(4, 4) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // Power 1 is the unit's own attack, and 2 is the MassacreAddiction damage, equal to the 2
        // hp of each starting dungeon unit.
        startData[0].customize = massacreAddictionData(1, 2).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(2).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData(2).toJson();
        resetBattlefield(startData);
        var dungeonHand = new List<ChessmanData>();
        dungeonHand.Add(defaultData(1));
        resetDungeonHand(dungeonHand, null);
        yield return pass("heroIdle");
        // The count drops from 2 dungeon units to 1: with nothing adjacent to fight, the test
        // expects one unit to be removed.
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 1, "Massacre should kill one since no combat this turn");
        yield return playDungeonHandOn(0, new Vector3(3, 2), 0);
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 2, "There should be 2 units of Dungeon");
        yield return pass("heroIdle");
        // The played unit has 1 hp against the hero unit's power 1, and the count falling from 2
        // to 1 is expected to come from that fight rather than from the massacre.
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 1, "Should not trigger massacre this turn");
        yield return pass("heroIdle");
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 0, "Massacre should kill one since no combat this turn");
    }

    ChessmanData defaultData(float hp) {
        var ret = new ChessmanData();
        ret.id = "0";
        ret.type = Chessman.ChessmanType.Unit;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "chessman 0";
        ret.power = ret.originalPower = 0;
        ret.hp = ret.maxHp = hp;
        ret.components = new ChessmanComponentData[1];
        ret.components[0] = new ChessmanComponentData();
        ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
        ret.components[0].name = "MoveToBattlefield";
        return ret;
    }
    ChessmanData massacreAddictionData(float power, float damage) {
        var ret = new ChessmanData();
        ret.id = "0";
        ret.type = Chessman.ChessmanType.Unit;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "chessman 0";
        ret.power = ret.originalPower = power;
        ret.hp = ret.maxHp = 1;
        ret.components = new ChessmanComponentData[3];
        ret.components[0] = new ChessmanComponentData();
        ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
        ret.components[0].name = "MoveToBattlefield";
        ret.components[1] = new ChessmanComponentData();
        ret.components[1].type = ChessmanComponent.Type.BattleEnd;
        ret.components[1].name = "MassacreAddiction";
        ret.components[1].param = new Dictionary<string, string>();
        // damage.ToString turns 2 into the string "2", stored under "power".
        ret.components[1].param["power"] = damage.ToString();
        ret.components[2] = new ChessmanComponentData();
        ret.components[2].type = ChessmanComponent.Type.UnitCombat;
        ret.components[2].name = "AttackNearOne";
        return ret;
    }
}
