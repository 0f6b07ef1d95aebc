/*
 * Checks the SummonReinforcements leader skill in coroutine-driven gameplay tests. startTest waits
 * for heroIdle, runs three groups in order, then holds for 20 seconds. Each case resets the
 * battlefield, hands the hero one leader from leaderChessmanData whose summonData lists the units
 * to summon, and casts it at Vector3.zero. The first case asserts the number of chessmen
 * afterwards. The castle and chest cases surround the centre with mascots from getLotsOfMascot,
 * add a castle or chest there, and cast.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestReinforcements : GamePlayTestScript {
    public override IEnumerator startTest() {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test reinforcements");
        yield return StartCoroutine(testSummon2Units());
        endTestCaseGroup();

        startTestCaseGroup("Test with castles");
        yield return StartCoroutine(testSummonOnCastle());
        endTestCaseGroup();

        startTestCaseGroup("Test with chest");
        yield return StartCoroutine(testSummonOnChest());
        endTestCaseGroup();

        // Keeps the coroutine running 20 seconds after the last group ends before startTest
        // finishes.
        yield return new WaitForSeconds(20);
    }

    // === test reinforcements =================================================

    IEnumerator testSummon2Units() {
        // summonData is a JSON array of two inner arrays, each holding the id "0", matching the
        // count of 2 checked below.
        string summonData = "[[\"0\"], [\"0\"]]";

        resetBattlefield(null);

        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(leaderChessmanData(summonData));
        resetHeroHand(null, heroHand);

        yield return useLeaderSkillOn(0, Vector3.zero, 0);

        // The count covers every chessman on the field at CapabilityFilterLevel.All and must equal
        // the two entries in summonData.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 2, "Should summon 2 units");
    }

    IEnumerator testSummonOnCastle() {
        // Base
        resetBattlefield(getLotsOfMascot());

        // Castle
        createCastle(new Vector3(2, 2), 10, 10);

        // Leader
        string summonData = "[[\"0\"], [\"0\"], [\"0\"], [\"0\"], [\"0\"], [\"0\"], [\"0\"], [\"0\"], [\"0\"]]";
        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(leaderChessmanData(summonData));
        resetHeroHand(null, heroHand);

        // Cast
        yield return useLeaderSkillOn(0, Vector3.zero, 0);
    }

    IEnumerator testSummonOnChest() {
        // Base
        resetBattlefield(getLotsOfMascot());

        // Chest
        Vector3[] chestPoints = {
            new Vector3(2, 2),
        };
        // The chest at (2, 2) takes the same centre cell the castle case uses.
        resetChestMap(chestPoints);

        // Leader
        string summonData = "[[\"0\"], [\"0\"], [\"0\"], [\"0\"], [\"0\"], [\"0\"], [\"0\"], [\"0\"], [\"0\"]]";
        List<ChessmanData> heroHand = new List<ChessmanData>();
        heroHand.Add(leaderChessmanData(summonData));
        resetHeroHand(null, heroHand);

        // Cast
        yield return useLeaderSkillOn(0, Vector3.zero, 0);
    }

    // === common ==============================================================

    DungeonChessmanStartData[] getLotsOfMascot() {
        // The 16 points trace the border of a 5 by 5 grid (5 + 2 + 2 + 2 + 5), leaving the nine
        // cells with x and y from 1 to 3 empty.
        Vector3[] points = {
            new Vector3(0, 0), new Vector3(1, 0), new Vector3(2, 0), new Vector3(3, 0), new Vector3(4, 0),
            new Vector3(0, 1), new Vector3(4, 1),
            new Vector3(0, 2), new Vector3(4, 2),
            new Vector3(0, 3), new Vector3(4, 3),
            new Vector3(0, 4), new Vector3(1, 4), new Vector3(2, 4), new Vector3(3, 4), new Vector3(4, 4),
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        for (int i = 0; i < points.Length; i++) {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            // mascotData is called once per point, so each start entry gets its own serialized
            // definition.
            startData[i].customize = mascotData().toJson();
        }
        return startData;
    }

    // === data ================================================================

    ChessmanData leaderChessmanData(string summonData) {
        var ret = new ChessmanData();
        ret.type = Chessman.ChessmanType.Leader;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "head hero mage";
        ret.sp = ret.maxSp = 99;
        ret.components = new ChessmanComponentData[1];
        ret.components[0] = new ChessmanComponentData();
        ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
        ret.components[0].name = "SummonReinforcements";
        ret.components[0].param = new Dictionary<string, string>();
        // Here actionSP and summonData are direct param entries, not nested inside a JSON string.
        ret.components[0].param["actionSP"] = "1";
        ret.components[0].param["summonData"] = summonData;
        return ret;
    }

    ChessmanData mascotData() {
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
}
