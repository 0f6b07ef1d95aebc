/*
 * Plays units carrying a CurseAura aura component, then checks camp counts and the
 * damage-modifying conditions on an enemy. Each case places units with a PenetrationAttack combat
 * component and draws a hand of CurseAura units. It then plays them, passing to heroIdle after
 * each play before the counts are read. testMerge also checks that stacked auras leave one
 * IModifyDamage condition per aura on the same enemy, rather than a single merged one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestCurseAura : GamePlayTestScript
{
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");
        startTestCaseGroup("Base test");
        yield return StartCoroutine(testAlliesAndEnemies());
        endTestCaseGroup();

        startTestCaseGroup("Test merge");
        yield return StartCoroutine(testMerge());
        endTestCaseGroup();
    }

    private IEnumerator testAlliesAndEnemies()
    {
        // points[0] gets a Dungeon unit and points[1] a Hero unit next to it, while points[2] at
        // (2,1) is where the aura card is played.
        Vector3[] points = new Vector3[]
        {
            new Vector3(3, 2), new Vector3(4, 2), new Vector3(2, 1)
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        // Both start units are identical apart from camp: 99 power, 1 HP and PenetrationAttack
        // with range 2. Any difference in the outcome therefore comes from how the aura treats
        // each camp.
        startData[0].customize = defaultData("PenetrationAttack", 2).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData("PenetrationAttack", 2).toJson();
        resetBattlefield(startData);

        List<ChessmanData> deck = new List<ChessmanData>();
        // percent is 100 here. heroDrawFullHand moves the prepared deck into the hand so index 0
        // can be played.
        deck.Add(curseAuraData(100));
        resetHeroHand(deck);
        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, points[2], 0);
        yield return pass("heroIdle");

        // The expected values are a Hero count of 2 and a Dungeon count of 0 after the pass.
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All).Count, 2, "All allies should survive");
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 0, "All enemies should be killed");
    }

    private IEnumerator testMerge()
    {
        // points[0] holds the Dungeon unit at (2,2), and points[1] and points[2] hold Hero units
        // at (0,2) and (4,2). points[3] to points[5] are the three squares the auras are played
        // on.
        Vector3[] points = new Vector3[]
        {
            new Vector3(2, 2), new Vector3(0, 2), new Vector3(4, 2), new Vector3(1, 1), new Vector3(3, 1), new Vector3(1, 3)
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = defaultData("PenetrationAttack", 2).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = defaultData("PenetrationAttack", 1).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultData("PenetrationAttack", 1).toJson();
        resetBattlefield(startData);

        List<ChessmanData> deck = new List<ChessmanData>();
        // Three CurseAura cards with percent 0, 100 and 0. The hand indices in the later plays
        // refer to the hand as it stands at each call.
        deck.Add(curseAuraData(0));
        deck.Add(curseAuraData(100));
        deck.Add(curseAuraData(0));
        resetHeroHand(deck);
        yield return heroDrawFullHand();

        // c0 is captured before any aura is played, so its conditions can be read after each later
        // play.
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        yield return playHandChessmanOn(0, points[3], 0);
        yield return pass("heroIdle");

        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All).Count, 2, "There should be 2 chesspieces");
        yield return playHandChessmanOn(1, points[4], 0);
        yield return pass("heroIdle");

        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All).Count, 3, "There should be 3 chesspieces");
        // With two auras in play, c0 must hold two IModifyDamage conditions, one per aura. After
        // the third play it must hold 3.
        test(c0.cm.getConditions<IModifyDamage>().Count, 2, "Should keep all aura effect");

        yield return playHandChessmanOn(0, points[5], 0);
        yield return pass("heroIdle");

        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All).Count, 4, "There should be 4 chesspieces");
        test(c0.cm.getConditions<IModifyDamage>().Count, 3, "Should keep all aura effect");
    }

    /// <summary>
    /// Builds a 99 power, 1 of 1 HP unit with MoveToBattlefield and a UnitCombat component named by
    /// combatName.
    /// </summary>
    private ChessmanData defaultData(string combatName, int range)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 99;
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
                type = ChessmanComponent.Type.UnitCombat,
                name = combatName,
                param = new Dictionary<string, string>()
            }
        };
        // Index 1 is the UnitCombat entry, and range is stored as text, so 2 becomes "2".
        data.components[1].param["range"] = range.ToString();
        return data;
    }

    /// <summary>
    /// Builds a 0 power, 1 of 1 HP unit whose second component is a CurseAura Aura.
    /// </summary>
    private ChessmanData curseAuraData(float percent)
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
                name = "CurseAura",
                param = new Dictionary<string, string>()
            }
        };
        // percent is stored as text through float.ToString, so 100 becomes "100".
        data.components[1].param.Add("percent", percent.ToString());
        return data;
    }
}
