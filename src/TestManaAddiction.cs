/*
 * Checks a hero unit carrying a ManaAddiction battle-end component against a single dungeon unit
 * with 4 hp. The board is laid out with resetBattlefield, and a mage leader is supplied through
 * resetHeroHand. The dungeon unit's hp is then read after each of two passes. The first pass
 * follows a leader skill use and must leave hp full; the second has no skill use and must cost
 * exactly the component's power of 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestManaAddiction : GamePlayTestScript {
    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");
        startTestCaseGroup("Base test");
        yield return StartCoroutine(testEvent());
        endTestCaseGroup();
    }

    IEnumerator testEvent() {
        // Index 0 holds the hero ManaAddiction unit and index 1 the dungeon target; the same
        // indexes are used later for the skill target and the hp lookup.
        var points = new Vector3[] { new Vector3(2, 2), new Vector3(4, 4) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = manaAddictionData(1).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(4).toJson();
        resetBattlefield(startData);
        var leaderData = new List<ChessmanData>();
        leaderData.Add(this.leaderData());
        resetHeroHand(null, leaderData);

        // The reference is taken before any pass, so both checks read the same object's hp as it
        // changes across turns.
        var chessman1 = gm.bf.unitController.getChessman(points[1]);
        // Spending the leader skill this turn is what the first check depends on; the leader has
        // 99 sp and the action's settings cost 1.
        yield return useLeaderSkillOn(0, points[0], 0);
        yield return pass("heroIdle");
        test(chessman1.hp, chessman1.maxHp, "SHould not attack if a leader skill was performed");
        yield return pass("heroIdle");
        // With maxHp 4 and ManaAddiction power 1, the expected value is 4 - 1 = 3.
        test(chessman1.hp, chessman1.maxHp - 1, "Should attack if no leader skill was performed");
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
    ChessmanData manaAddictionData(float damage) {
        var ret = new ChessmanData();
        ret.id = "0";
        ret.type = Chessman.ChessmanType.Unit;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "chessman 0";
        ret.power = ret.originalPower = 0;
        ret.hp = ret.maxHp = 1;
        ret.components = new ChessmanComponentData[2];
        ret.components[0] = new ChessmanComponentData();
        ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
        ret.components[0].name = "MoveToBattlefield";
        ret.components[1] = new ChessmanComponentData();
        ret.components[1].type = ChessmanComponent.Type.BattleEnd;
        ret.components[1].name = "ManaAddiction";
        ret.components[1].param = new Dictionary<string, string>();
        // The damage argument becomes the "power" parameter as a string, so manaAddictionData(1)
        // stores "1".
        ret.components[1].param["power"] = damage.ToString();
        return ret;
    }
    ChessmanData leaderData() {
        var ret = new ChessmanData();
        ret.type = Chessman.ChessmanType.Leader;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "head hero mage";
        ret.type = Chessman.ChessmanType.Leader;
        ret.sp = 99;
        ret.maxSp = 99;
        ret.components = new ChessmanComponentData[1];
        ret.components[0] = new ChessmanComponentData();
        ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
        ret.components[0].name = "ActionOnBattlefield";
        ret.components[0].param = new Dictionary<string, string>();
        ret.components[0].param["name"] = "ImpHolyBeam";
        // The action runs ImpHolyBeam with its own JSON settings: 1 sp per use and power 99.
        ret.components[0].param["param"] = @"{""actionSP"": ""1"", ""power"":""99""}";
        return ret;
    }
}
