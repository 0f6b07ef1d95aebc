/*
 * Checks a hero unit with a Miasma DidDie component, which is expected to put a power-reduction
 * condition and a poison condition on the units beside it when it dies. In each case the leader's
 * fireball, with power 99, is cast on the 1-hp Miasma unit, and the conditions of neighbouring
 * units are read afterwards. An ally and an enemy on either side should each get one condition of
 * each kind, while a mascot neighbour should get none.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestMiasma : GamePlayTestScript {
    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");
        startTestCaseGroup("Base test");
        yield return StartCoroutine(testAlliesAndEnemies());
        yield return StartCoroutine(testMascot());
        endTestCaseGroup();
    }

    IEnumerator testAlliesAndEnemies() {
        // The Miasma unit at (2,2) has a hero ally at (1,2) and a dungeon enemy at (3,2), one cell
        // on each side in the same row.
        var points = new Vector3[] { new Vector3(2, 2), new Vector3(1, 2), new Vector3(3, 2) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = miasmaData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData(2).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData(2).toJson();
        resetBattlefield(startData);
        var hand = new List<ChessmanData>();
        hand.Add(leaderData());
        // The leader is passed as the second argument, with no hand cards.
        resetHeroHand(null, hand);
        // The references are taken before the fireball, so the checks read these same units
        // afterwards.
        var c1 = gm.bf.unitController.getChessman(points[1]);
        var c2 = gm.bf.unitController.getChessman(points[2]);
        yield return useLeaderSkillOn(0, points[0], 0);
        // Each condition kind is counted through cm.getConditions, expecting exactly one, so a
        // second application would fail the check.
        test(c1.cm.getConditions<IModifyPower>().Count, 1, "Should add power reduction to c1");
        test(c2.cm.getConditions<IModifyPower>().Count, 1, "Should add power reduction to c2");
        test(c1.cm.getConditions<IPoison>().Count, 1, "Should add poison to c1");
        test(c2.cm.getConditions<IPoison>().Count, 1, "Should add poison to c2");
    }
    IEnumerator testMascot() {
        // Only the mascot neighbours the Miasma unit here, on its (3,2) side.
        var points = new Vector3[] { new Vector3(2, 2), new Vector3(3, 2) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = miasmaData().toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = mascotChessmanData().toJson();
        resetBattlefield(startData);
        var hand = new List<ChessmanData>();
        hand.Add(leaderData());
        resetHeroHand(null, hand);
        var c1 = gm.bf.unitController.getChessman(points[1]);
        yield return useLeaderSkillOn(0, points[0], 0);
        // Unlike the counts above, these checks expect null itself, so they rely on getConditions
        // returning null rather than an empty list when nothing matches.
        test(c1.cm.getConditions<IModifyPower>(), null, "Should not add power reduction to c1");
        test(c1.cm.getConditions<IPoison>(), null, "Should not add poison to c1");
    }

    ChessmanData defaultData(float hp) {
        var ret = new ChessmanData();
        ret.id = "0";
        ret.type = Chessman.ChessmanType.Unit;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "chessman 0";
        ret.power = ret.originalPower = 2;
        ret.hp = ret.maxHp = hp;
        ret.components = new ChessmanComponentData[1];
        ret.components[0] = new ChessmanComponentData();
        ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
        ret.components[0].name = "MoveToBattlefield";
        return ret;
    }
    /// <summary>
    /// Miasma unit with 0 power and 1 hp, so the fireball's power of 99 is far more than enough to
    /// bring it down.
    /// </summary>
    ChessmanData miasmaData() {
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
        ret.components[1].type = ChessmanComponent.Type.DidDie;
        ret.components[1].name = "Miasma";
        ret.components[1].param = new Dictionary<string, string>();
        ret.components[1].param["powerReduction"] = "1";
        ret.components[1].param["poisonDamage"] = "1";
        return ret;
    }
    /// <summary>
    /// Unlike the other builders here, it has no components: only the Mascot condition and 99 hp.
    /// </summary>
    ChessmanData mascotChessmanData() {
        var ret = new ChessmanData();
        ret.id = "0";
        ret.type = Chessman.ChessmanType.Unit;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "chessman 0";
        ret.power = ret.originalPower = 0;
        ret.hp = ret.maxHp = 99;
        ret.conditions = new ConditionData[1];
        ret.conditions[0] = new ConditionData();
        ret.conditions[0].name = "Mascot";
        return ret;
    }
    ChessmanData leaderData() {
        var ret = new ChessmanData();
        ret.type = Chessman.ChessmanType.Leader;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "head hero mage";
        ret.type = Chessman.ChessmanType.Leader;
        ret.sp = ret.maxSp = 99;
        ret.components = new ChessmanComponentData[1];
        // Fireball
        ret.components[0] = new ChessmanComponentData();
        ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
        ret.components[0].name = "ActionOnPoint";
        ret.components[0].param = new Dictionary<string, string>();
        ret.components[0].param["name"] = "ImpFireball";
        // Fireball settings: 1 sp per use and power 99, against leader sp of 99.
        ret.components[0].param["param"] = @"{""actionSP"": ""1"", ""power"":""99""}";
        return ret;
    }
}
