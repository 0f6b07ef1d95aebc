/*
 * Exercises the two power-up leader skills in gameplay tests run as coroutines. startTest waits
 * for the heroIdle state, then runs five cases in two named groups. Every case places one chessman
 * at (2, 2) through resetBattlefield. It gives the hero a hand holding a single leader from
 * powerUpLeaderData or powerUpOneTurnLeaderData, casts the skill at that point, and compares the
 * chessman's power with the value read before the cast. The helpers at the bottom build the
 * chessman and leader definitions the cases serialize or hand over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestPowerUp : GamePlayTestScript {
    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test power up");
        // Each case is started with StartCoroutine and yielded on, so the cases run one after
        // another and never overlap on the battlefield.
        yield return StartCoroutine(testPowerUpWithFriends());
        yield return StartCoroutine(testPowerUpWithEnemies());
        yield return StartCoroutine(testPowerUpWithMascots());
        endTestCaseGroup();

        // The one-turn group also checks power after pass returns, not only right after the cast.
        startTestCaseGroup("Test power up one turn");
        yield return StartCoroutine(testPowerUpOneTurnWithFriends());
        yield return StartCoroutine(testPowerUpOneTurnWithEnemies());
        endTestCaseGroup();
    }

    // === test power up =======================================================

    IEnumerator testPowerUpWithFriends() {
        Vector3[] points = {
            new Vector3(2, 2),
        };
        // The same amount goes into the leader's parameters and into the expected value, so both
        // stay in step if it changes.
        float amount = 2;
        DungeonChessmanStartData[] startData = {
            new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero),
        };
        // defaultData(0, 4, 4) gives a unit with power 0 and hp 4 of 4, so with amount 2 the
        // expected power after the cast is 0 + 2 = 2.
        startData[0].customize = defaultData(0, 4, 4).toJson();
        resetBattlefield(startData);

        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(powerUpLeaderData(amount));
        resetHeroHand(null, heroHand);

        var chessman = gm.bf.unitController.getChessman(points[0]);
        // Power is read before the cast and the same chessman object is read again afterwards, so
        // the check compares against the pre-cast value.
        var oldPower = chessman.power;
        yield return useLeaderSkillOn(0, points[0], 0);
        yield return pass("heroIdle");

        test(chessman.power, oldPower + amount, "Chessman should be added power");
    }

    /// <summary>
    /// Same as the friendly case except the chessman belongs to the Dungeon camp, so the check
    /// expects the power-up to apply to an enemy too.
    /// </summary>
    IEnumerator testPowerUpWithEnemies() {
        Vector3[] points = {
            new Vector3(2, 2),
        };
        float amount = 2;
        DungeonChessmanStartData[] startData = {
            new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
        };
        startData[0].customize = defaultData(0, 4, 4).toJson();
        resetBattlefield(startData);

        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(powerUpLeaderData(amount));
        resetHeroHand(null, heroHand);

        var chessman = gm.bf.unitController.getChessman(points[0]);
        var oldPower = chessman.power;
        yield return useLeaderSkillOn(0, points[0], 0);
        yield return pass("heroIdle");

        test(chessman.power, oldPower + amount, "Chessman should be added power");
    }

    IEnumerator testPowerUpWithMascots() {
        Vector3[] points = {
            new Vector3(2, 2),
        };
        float amount = 2;
        DungeonChessmanStartData[] startData = {
            new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
        };
        // mascotChessmanData gives a unit with power 0 and a condition named "Mascot", and the
        // check below expects its power to stay at that old value after the cast.
        startData[0].customize = mascotChessmanData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(powerUpLeaderData(amount));
        resetHeroHand(null, heroHand);

        var chessman = gm.bf.unitController.getChessman(points[0]);
        var oldPower = chessman.power;
        yield return useLeaderSkillOn(0, points[0], 0);
        yield return pass("heroIdle");

        // Only the unchanged power is checked here.
        test(chessman.power, oldPower, "Mascot shouldn't be the target of leader skill");
    }

    // === test power up one turn ==============================================

    IEnumerator testPowerUpOneTurnWithFriends() {
        Vector3[] points = {
            new Vector3(2, 2),
        };
        float amount = 2;
        DungeonChessmanStartData[] startData = {
            new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero),
        };
        startData[0].customize = defaultData(0, 4, 4).toJson();
        resetBattlefield(startData);

        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(powerUpOneTurnLeaderData(amount));
        resetHeroHand(null, heroHand);

        var chessman = gm.bf.unitController.getChessman(points[0]);
        var oldPower = chessman.power;
        // The first check runs right after the cast returns and before pass, so it sees the raised
        // power, for example 0 + 2 = 2.
        yield return useLeaderSkillOn(0, points[0], 0);

        test(chessman.power, oldPower + amount, "Chessman should be added power");

        yield return pass("heroIdle");

        // This check runs only after pass("heroIdle") returns and expects the power to be back at
        // its pre-cast value, 0 for defaultData(0, 4, 4).
        test(chessman.power, oldPower, "Chessman's power should be reverted");
    }

    IEnumerator testPowerUpOneTurnWithEnemies() {
        Vector3[] points = {
            new Vector3(2, 2),
        };
        float amount = 2;
        DungeonChessmanStartData[] startData = {
            new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
        };
        startData[0].customize = defaultData(0, 4, 4).toJson();
        resetBattlefield(startData);

        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(powerUpOneTurnLeaderData(amount));
        resetHeroHand(null, heroHand);

        var chessman = gm.bf.unitController.getChessman(points[0]);
        var oldPower = chessman.power;
        yield return useLeaderSkillOn(0, points[0], 0);
        // Same sequence as the friendly one-turn case, with the chessman in the Dungeon camp.
        test(chessman.power, oldPower + amount, "Chessman should be added power");

        yield return pass("heroIdle");

        test(chessman.power, oldPower, "Chessman's power should be reverted");
    }

    // === data ================================================================

    ChessmanData defaultData(float power, float hp, float maxHp) {
        var ret = new ChessmanData();
        ret.id = "0";
        ret.type = Chessman.ChessmanType.Unit;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "chessman 0";
        // power and originalPower start equal.
        ret.power = ret.originalPower = power;
        ret.hp = hp;
        ret.maxHp = maxHp;
        return ret;
    }

    ChessmanData mascotChessmanData() {
        var ret = new ChessmanData();
        ret.id = "0";
        ret.type = Chessman.ChessmanType.Unit;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "chessman 0";
        ret.power = ret.originalPower = 0;
        ret.hp = ret.maxHp = 99;
        // A single condition named "Mascot" is the only thing that sets this unit apart from
        // defaultData.
        ret.conditions = new ConditionData[1];
        ret.conditions[0] = new ConditionData();
        ret.conditions[0].name = "Mascot";
        return ret;
    }

    ChessmanData powerUpLeaderData(float amount) {
        var ret = new ChessmanData();
        ret.type = Chessman.ChessmanType.Leader;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "head hero mage";
        // sp and maxSp of 99 against an actionSP of 1 in the parameters below.
        ret.sp = ret.maxSp = 99;
        ret.components = new ChessmanComponentData[1];
        ret.components[0] = new ChessmanComponentData();
        ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
        ret.components[0].name = "ActionOnPoint";
        ret.components[0].param = new Dictionary<string, string>();
        ret.components[0].param["name"] = "ImpPowerUp";
        // amount.ToString() is spliced into a JSON string stored under the "param" key; for amount
        // 2 the value is {"actionSP": "1", "additionPower": "2"}. The action cost sits inside this
        // nested JSON, unlike the reinforcement leader.
        ret.components[0].param["param"] = "{\"actionSP\": \"1\", \"additionPower\": \"" + amount.ToString() + "\"}";
        return ret;
    }

    ChessmanData powerUpOneTurnLeaderData(float amount) {
        var ret = new ChessmanData();
        ret.type = Chessman.ChessmanType.Leader;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "head hero mage";
        ret.sp = ret.maxSp = 99;
        ret.components = new ChessmanComponentData[1];
        ret.components[0] = new ChessmanComponentData();
        ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
        ret.components[0].name = "ActionOnPoint";
        ret.components[0].param = new Dictionary<string, string>();
        // Differs from powerUpLeaderData only in the action name, which the one-turn cases expect
        // to lose its effect after pass.
        ret.components[0].param["name"] = "ImpCastPowerUpOneTurn";
        ret.components[0].param["param"] = "{\"actionSP\": \"1\", \"additionPower\": \"" + amount.ToString() + "\"}";
        return ret;
    }
}
