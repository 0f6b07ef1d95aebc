/*
 * Exercises the Mascot condition from several sides: a mascot dungeon unit beside attacking units,
 * under the leader's fireball and firestorm, behind every UnitController query that takes the
 * ImmuneLeaderSkill filter level, and played onto a castle. The coroutines run one after another
 * from startTest. Most cases set up their own board with resetBattlefield, while testMorale adds a
 * castle with createCastle instead. Mascot units are given 99 hp, so any hit would show as hp
 * below maxHp without removing the unit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestMascot : GamePlayTestScript {
    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test combat");
        yield return StartCoroutine(testCombatTarget());
        yield return StartCoroutine(testPenetrationAttack());
        endTestCaseGroup();

        startTestCaseGroup("Test hero skill");
        yield return StartCoroutine(testLeaderSkill());
        endTestCaseGroup();

        startTestCaseGroup("Test unitController API");
        yield return StartCoroutine(testAPI());
        endTestCaseGroup();

        startTestCaseGroup("Test morale");
        yield return StartCoroutine(testMorale());
        endTestCaseGroup();
    }

    IEnumerator testCombatTarget() {
        // The hero penetration attacker at (3,2) sits right beside the mascot at (2,2), so the
        // mascot would be in reach if it could be targeted.
        var power = 1.0f;
        var points = new Vector3[] { new Vector3(2, 2), new Vector3(3, 2) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = testData(99, 99).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = penetrationCombatData(power).toJson();
        resetBattlefield(startData);
        var chessman = gm.bf.unitController.getChessman(points[0]);
        yield return pass("heroIdle");
        test(chessman.hp, chessman.maxHp, "Mascot should not be attacked");
    }

    IEnumerator testPenetrationAttack() {
        var power = 1.0f;
        // All three units share row y = 2: the dungeon mascot at (2,2) sits between the hero
        // attacker at (3,2) and a dungeon attacker at (1,2), and each attacker has range 4.
        var points = new Vector3[] { new Vector3(2, 2), new Vector3(3, 2), new Vector3(1, 2) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = testData(99, 99).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = penetrationCombatData(power).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = penetrationCombatData(power).toJson();
        resetBattlefield(startData);
        var chessman = gm.bf.unitController.getChessman(points[0]);
        yield return pass("heroIdle");
        // After the pass, the mascot's hp is still expected to equal maxHp, even with attackers in
        // range on both sides of it.
        test(chessman.hp, chessman.maxHp, "Mascot should not be attacked");
    }
    IEnumerator testLeaderSkill() {
        var points = new Vector3[] { new Vector3(2, 2) };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = testData(99, 99).toJson();
        resetBattlefield(startData);
        var leaderData = new List<ChessmanData>();
        leaderData.Add(this.leaderData());
        resetHeroHand(null, leaderData);
        var chessman = gm.bf.unitController.getChessman(points[0]);
        // The checks rely on the leader's action list following the order of components in
        // leaderData: index 0 is the point-targeted fireball and index 1 the battlefield-wide
        // firestorm, which useLeaderSkillOn selects below.
        var actions = gm.hero.leader[0].getComponents<IChessmanAction>();
        var fireballValidPoints = actions[0].getValidPoints();
        // A mascot is the only unit on the board, so the fireball should have no valid point at
        // all; both null and an empty list are accepted.
        test(fireballValidPoints == null || fireballValidPoints.Count == 0, true, "Mascot should not be target of leader skill");
        yield return useLeaderSkillOn(0, Vector3.zero, 1);
        // The firestorm's min and max power are both 1, so a single hit would leave hp at 98
        // rather than 99.
        test(chessman.hp, chessman.maxHp, "Mascot should not be attacked by firestorm");
    }
    IEnumerator testAPI() {
        var points = new Vector3[] { Vector3.zero };
        var startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = testData(99, 99).toJson();
        resetBattlefield(startData);
        // Every query in this case passes ImmuneLeaderSkill and is expected to find nothing, since
        // the only unit is a mascot; list results pass when they are null or empty.
        var c = gm.bf.unitController.getChessman(points[0], UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        test(c, null, "getChessman (point, FilterLevel)");
        var bResult = gm.bf.unitController.tryGetChessman(points[0], out c, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        test(bResult, false, "tryGetChessman (point, FilterLevel");
        var validPoints = gm.bf.unitController.getNonEmptyPoints(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        test(validPoints == null || validPoints.Count == 0, true, "getNonEmptyPoints (FilterLevel)");
        var cList = gm.bf.unitController.getChessmanList(
            DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        test(cList == null || cList.Count == 0, true, "getChessmanList (Camp, FilterLevel)");
        cList = gm.bf.unitController.getChessmanList(
            UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        test(cList == null || cList.Count == 0, true, "getChessmanList (FilterLevel)");
        cList = gm.bf.unitController.getNearAllies(
            DCPlayer.Camp.Dungeon, Vector3.one, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        test(cList == null || cList.Count == 0, true, "getNearAllies (Camp, point, FilterLevel)");
        // getNearEnemies is asked from the Hero camp's side, so the Dungeon mascot counts as an
        // enemy here and is still expected to be filtered out.
        cList = gm.bf.unitController.getNearEnemies(
            DCPlayer.Camp.Hero, Vector3.one, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        test(cList == null || cList.Count == 0, true, "getNearEnemies (Camp, point, FilterLevel)");
        cList = gm.bf.unitController.getNearChessman(Vector3.one, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
        test(cList == null || cList.Count == 0, true, "getNearChessman (point, FilterLevel)");
        // All checks above run without yielding; the one-second wait is the case's only yield.
        yield return new WaitForSeconds(1);
    }

    IEnumerator testMorale() {
        // keepScore is passed as both numeric arguments of createCastle, at the same point where
        // the mascot is later played.
        var keepScore = 10;
        var point = new Vector3(2, 2);
        createCastle(point, keepScore, keepScore);
        var hand = new List<ChessmanData>();
        hand.Add(testData(99, 99));
        resetHeroHand(hand);
        yield return pass("heroIdle");

        // The mascot card is played from hand index 0 onto the castle point.
        yield return playHandChessmanOn(0, point, 0);
        yield return pass("heroIdle");
        // The expected camp hp of 200 is compared after a further pass, so playing a mascot onto
        // the castle must not change it.
        test(gm.dungeon.campHp, 200f, "Camp hp should not change");
    }

    /// <summary>
    /// Builds a unit with zero power and a Mascot condition, with hp and maxHp set separately so a
    /// caller could start it damaged; every caller here passes 99 for both.
    /// </summary>
    ChessmanData testData(float hp, float maxHp) {
        var ret = new ChessmanData();
        ret.id = "0";
        ret.type = Chessman.ChessmanType.Unit;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "chessman 0";
        ret.power = ret.originalPower = 0;
        ret.hp = hp;
        ret.maxHp = maxHp;
        ret.components = new ChessmanComponentData[1];
        ret.components[0] = new ChessmanComponentData();
        ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
        ret.components[0].name = "MoveToBattlefield";
        ret.conditions = new ConditionData[1];
        ret.conditions[0] = new ConditionData();
        ret.conditions[0].name = "Mascot";
        return ret;
    }
    ChessmanData penetrationCombatData(float power) {
        var ret = new ChessmanData();
        ret.id = "0";
        ret.type = Chessman.ChessmanType.Unit;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "chessman 0";
        // Power comes from the caller, 1 in both combat cases, while hp is fixed at 4.
        ret.power = ret.originalPower = power;
        ret.hp = ret.maxHp = 4;
        ret.components = new ChessmanComponentData[1];
        ret.components[0] = new ChessmanComponentData();
        ret.components[0].type = ChessmanComponent.Type.UnitCombat;
        ret.components[0].name = "PenetrationAttack";
        ret.components[0].param = new Dictionary<string, string>();
        // The range is stored as the string "4", well beyond the one-cell gap to the mascot in
        // both combat cases.
        ret.components[0].param["range"] = "4";
        return ret;
    }
    ChessmanData leaderData() {
        var ret = new ChessmanData();
        ret.type = Chessman.ChessmanType.Leader;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "head hero mage";
        ret.type = Chessman.ChessmanType.Leader;
        // The 99 sp is far above the actionSP of 1 that each action's settings give.
        ret.sp = ret.maxSp = 99;
        ret.components = new ChessmanComponentData[2];
        // Fireball
        ret.components[0] = new ChessmanComponentData();
        ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
        ret.components[0].name = "ActionOnPoint";
        ret.components[0].param = new Dictionary<string, string>();
        ret.components[0].param["name"] = "ImpFireball";
        ret.components[0].param["param"] = @"{""actionSP"": ""1"", ""iconSprite"": ""action fireball"", ""power"": ""20""}";
        // Firestorm
        ret.components[1] = new ChessmanComponentData();
        ret.components[1].type = ChessmanComponent.Type.ChessmanAction;
        ret.components[1].name = "ActionOnBattlefield";
        ret.components[1].param = new Dictionary<string, string>();
        ret.components[1].param["name"] = "ImpFireStorm";
        ret.components[1].param["param"] = @"{""actionSP"": ""1"", ""minPower"": ""1"", ""maxPower"": ""1""}";
        return ret;
    }
}
