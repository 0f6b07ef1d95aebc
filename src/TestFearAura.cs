/*
 * Checks a FearAura aura component that lowers the power of enemies by its reductionPower
 * parameter. Each case resets the board, draws a hand of FearAura units and plays them. It then
 * compares a captured Chessman's power with expected values right after each play, leader skill or
 * condition change, with no pass in between. The merge cases stack two auras, target their squares
 * with a leader skill, or combine an aura with an ExtraPower condition in both orders. In all of
 * them the shown power is expected never to go below 0, while the messages track the uncapped
 * total as real power.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestFearAura : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");
        startTestCaseGroup("Base test");
        yield return StartCoroutine(testAlliesAndEnemies());
        yield return StartCoroutine(testMascot());
        endTestCaseGroup();

        startTestCaseGroup("Test merge");
        yield return StartCoroutine(testMerge1());
        yield return StartCoroutine(testMerge2());
        yield return StartCoroutine(testMerge3());
        endTestCaseGroup();
    }

    private IEnumerator testAlliesAndEnemies()
    {
        // The Hero unit at (1,2) and the Dungeon unit at (3,2) sit on either side of the aura's
        // square (2,2), both with power 2.
        Vector3[] points = new Vector3[]
        {
            new Vector3(1, 2), new Vector3(3, 2), new Vector3(2, 2)
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = defaultData(2).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(2).toJson();
        resetBattlefield(startData);

        List<ChessmanData> deck = new List<ChessmanData>();
        deck.Add(fearAuraData(1));
        resetHeroHand(deck);
        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, points[2], 0);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);

        // No pass follows the play, so the effect is expected as soon as the unit enters. The
        // enemy should go from 2 to 2 - 1 = 1 while the ally stays at 2.
        test(c0.power, c0.originalPower, "Fear aura shouldn't affect allies");
        test(c1.power, c1.originalPower - 1, "Fear aura should affect enemies");
    }

    private IEnumerator testMascot()
    {
        Vector3[] points = new Vector3[]
        {
            new Vector3(2, 2), new Vector3(3, 2)
        };

        // mascotChessmanData gives power 2, so a reduction of 1 would show up as power 1.
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = mascotChessmanData().toJson();
        resetBattlefield(startData);

        List<ChessmanData> deck = new List<ChessmanData>();
        deck.Add(fearAuraData(1));
        resetHeroHand(deck);
        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, points[1], 0);

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        test(c0.power, c0.originalPower, "Mascot shouldn't be a target");
    }

    private IEnumerator testMerge1()
    {
        // One Dungeon unit of power 1 sits at (0,0), and the two auras go on (1,0) and (0,1), both
        // next to it.
        Vector3[] points = new Vector3[]
        {
            new Vector3(0, 0), new Vector3(1, 0), new Vector3(0, 1)
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(1).toJson();
        resetBattlefield(startData);

        List<ChessmanData> chessmanList = new List<ChessmanData>();
        chessmanList.Add(fearAuraData(1));
        chessmanList.Add(fearAuraData(1));
        // A separate leader list goes to resetHeroHand so useLeaderSkillOn can later use
        // leaderData's ImpFireball action.
        List<ChessmanData> leaderList = new List<ChessmanData>();
        leaderList.Add(leaderData());
        resetHeroHand(chessmanList, leaderList);
        yield return heroDrawFullHand();

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        // Expected trace: the first aura gives 1 - 1 = 0, and the second gives -1, still shown as
        // 0. The leader skill on (1,0) brings the total back to 0, and the one on (0,1) raises it
        // to 1. Only that last step changes the shown power.
        yield return playHandChessmanOn(0, points[1], 0);
        test(c0.power, 0f, "Power should be 0; (1->0) real power : 0");

        yield return playHandChessmanOn(1, points[2], 0);
        test(c0.power, 0f, "Power should be 0; (0->0) real power : -1");

        yield return useLeaderSkillOn(0, points[1], 0);
        test(c0.power, 0f, "Power should be 0; (0->0) real power : 0");

        yield return useLeaderSkillOn(0, points[2], 0);
        test(c0.power, 1f, "Power should be 0; (0->1) real power : 1");
    }

    private IEnumerator testMerge2()
    {
        Vector3[] points = new Vector3[]
        {
            new Vector3(0, 0), new Vector3(1, 0)
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(0).toJson();
        resetBattlefield(startData);

        List<ChessmanData> deck = new List<ChessmanData>();
        deck.Add(fearAuraData(1));
        resetHeroHand(deck);
        yield return heroDrawFullHand();

        // ExtraPower with additionPower "1" is added directly with addCondition, so power rises
        // from 0 to 1 before any aura exists.
        ConditionData extraPowerData = new ConditionData();
        extraPowerData.name = "ExtraPower";
        extraPowerData.param = new Dictionary<string, string>();
        extraPowerData.param["additionPower"] = "1";

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        c0.cm.addCondition(extraPowerData);
        test(c0.power, 1f, "Power should be 1 (0->1)");

        // Condition first, then aura: 0 + 1 - 1 = 0.
        yield return playHandChessmanOn(0, points[1], 0);
        test(c0.power, 0f, "Power should be 0 (1->0)");
    }

    /// <summary>
    /// Same pieces as testMerge2 in the opposite order. The aura first takes the total to -1, shown
    /// as 0, and the later ExtraPower returns it to 0, so the shown power stays 0 both times.
    /// </summary>
    private IEnumerator testMerge3()
    {
        Vector3[] points = new Vector3[]
        {
            new Vector3(0, 0), new Vector3(1, 0)
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData(0).toJson();
        resetBattlefield(startData);

        List<ChessmanData> deck = new List<ChessmanData>();
        deck.Add(fearAuraData(1));
        resetHeroHand(deck);
        yield return heroDrawFullHand();

        Chessman c0 = gm.bf.unitController.getChessman(points[0]);

        yield return playHandChessmanOn(0, points[1], 0);
        test(c0.power, 0f, "Power should be 0 (0->0) real power : -1");

        ConditionData extraPowerData = new ConditionData();
        extraPowerData.name = "ExtraPower";
        extraPowerData.param = new Dictionary<string, string>();
        extraPowerData.param["additionPower"] = "1";
        c0.cm.addCondition(extraPowerData);
        test(c0.power, 0f, "Power should be 0 (0->0) real power : 0");
    }

    /// <summary>
    /// Builds a unit with the given power, 1 of 1 HP and only the MoveToBattlefield action, so it
    /// has no combat component of its own.
    /// </summary>
    private ChessmanData defaultData(float power)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = power;
        data.hp = data.maxHp = 1;
        data.components = new ChessmanComponentData[]
        {
            new ChessmanComponentData()
            {
                type = ChessmanComponent.Type.ChessmanAction,
                name = "MoveToBattlefield"
            }
        };
        return data;
    }

    /// <summary>
    /// Builds a 0 power, 1 of 1 HP unit whose second component is a FearAura Aura.
    /// </summary>
    private ChessmanData fearAuraData(float reductionPower)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        data.hp = data.maxHp = 1;
        data.components = new ChessmanComponentData[]
        {
            new ChessmanComponentData()
            {
                type = ChessmanComponent.Type.ChessmanAction,
                name = "MoveToBattlefield"
            },
            new ChessmanComponentData()
            {
                type = ChessmanComponent.Type.Aura,
                name = "FearAura",
                param = new Dictionary<string, string>()
            }
        };
        // reductionPower is stored as text through float.ToString, so 1 becomes "1".
        data.components[1].param.Add("reductionPower", reductionPower.ToString());
        return data;
    }

    /// <summary>
    /// Builds a unit with no components, power 2, 99 of 99 HP and one condition named Mascot.
    /// </summary>
    private ChessmanData mascotChessmanData()
    {
        ChessmanData ret = new ChessmanData();
        ret.id = "0";
        ret.type = Chessman.ChessmanType.Unit;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "chessman 0";
        ret.power = ret.originalPower = 2;
        ret.hp = ret.maxHp = 99;
        ret.conditions = new ConditionData[] { new ConditionData() { name = "Mascot" } };
        return ret;
    }

    /// <summary>
    /// Builds a Leader with sp and maxSp of 99 and a single ActionOnPoint action.
    /// </summary>
    private ChessmanData leaderData()
    {
        ChessmanData ret = new ChessmanData();
        ret.type = Chessman.ChessmanType.Leader;
        ret.atlas = "chessman atlas 0";
        ret.sprite = "head hero mage";
        ret.type = Chessman.ChessmanType.Leader;
        ret.sp = ret.maxSp = 99;
        ret.components = new ChessmanComponentData[]
        {
            new ChessmanComponentData()
            {
                type = ChessmanComponent.Type.ChessmanAction,
                name = "ActionOnPoint",
                param = new Dictionary<string, string>()
            }
        };
        // The name parameter selects ImpFireball, and param is a JSON string with actionSP 1 and
        // power 99, far above the 1 HP of the aura units it targets.
        ret.components[0].param["name"] = "ImpFireball";
        ret.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\": \"99\"}";
        return ret;
    }
}
