/*
 * Runs gameplay tests for a chessman component of type DidDie named "MagicMissile", which takes
 * "number" and "damage" parameters. startTest waits for "heroIdle", then yields a base group and
 * an event group one case at a time. Each case places dungeon units from DungeonChessmanStartData
 * and gets the missile carrier onto the board, either from the hero hand or as a preset unit. It
 * then either counts the remaining chessmen through gm.bf.unitController or sums their hp and
 * compares the result with arithmetic on number and damage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestMagicMissile : GamePlayTestScript
{
    #region API functions
    public override IEnumerator startTest()
    {
        yield return waitForState("heroIdle");

        startTestCaseGroup("Base test");
        yield return StartCoroutine(testAnimation2());
        yield return StartCoroutine(testAnimation1());
        yield return StartCoroutine(testAnimation3());
        yield return StartCoroutine(testDieEvent());
        yield return StartCoroutine(testTwoEvents());
        endTestCaseGroup();

        startTestCaseGroup("Test event");
        yield return StartCoroutine(testEnterBattlefield1());
        yield return StartCoroutine(testEnterBattlefield2());
        endTestCaseGroup();
    }
    #endregion

    #region Test cases
    /// <summary>
    /// Points[0] (2,2) is the spot where the carrier is played; the other 16 points form the border
    /// ring of a 5x5 grid. There are 16 one-hp units and 15 missiles of damage 1, so 16 − 15 = 1
    /// must survive. That happens only when each missile hits a different living unit.
    /// </summary>
    IEnumerator testAnimation1()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2 ),
            new Vector3(0, 0 ),
            new Vector3(1, 0 ),
            new Vector3(2, 0 ),
            new Vector3(3, 0 ),
            new Vector3(4, 0 ),
            new Vector3(0, 1 ),
            new Vector3(4, 1 ),
            new Vector3(0, 2 ),
            new Vector3(4, 2 ),
            new Vector3(0, 3 ),
            new Vector3(4, 3 ),
            new Vector3(0, 4 ),
            new Vector3(1, 4 ),
            new Vector3(2, 4 ),
            new Vector3(3, 4 ),
            new Vector3(4, 4 ),
        };

        // startData is one shorter than points because points[0] is the play spot, not a unit; the
        // loop starts at 1 and writes to i-1.
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length - 1];

        for (int i = 1, n = points.Length; i < n; ++i)
        {
            startData[i-1] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i-1].customize = this.defaultData(1).toJson();
        }

        resetBattlefield(startData);

        var hand = new List<ChessmanData>();
        hand.Add(magicMissileData(15, 1));
        resetHeroHand(hand, null);
        // The hand is drawn before playHandChessmanOn uses card index 0.
        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, points[0], 0, null);

        // This counts only Dungeon-camp chessmen, so the carrier itself is not included.
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, startData.Length - 15, "Should not attack units with 0 hp");
    }

    /// <summary>
    /// Five one-hp dungeon units face 10 missiles, more than there are targets, so every dungeon
    /// unit must be gone and the count must be 0.
    /// </summary>
    IEnumerator testAnimation2()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2 ),
            new Vector3(0, 0 ),
            new Vector3(1, 0 ),
            new Vector3(2, 0 ),
            new Vector3(3, 0 ),
            new Vector3(4, 0 ),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length - 1];

        for (int i = 1, n = points.Length; i < n; ++i)
        {
            startData[i-1] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i-1].customize = this.defaultData(1).toJson();
        }

        resetBattlefield(startData);

        var hand = new List<ChessmanData>();
        hand.Add(magicMissileData(10, 1));
        resetHeroHand(hand, null);
        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, points[0], 0, null);

        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 0, "Should kill all enemies");
    }

    /// <summary>
    /// Five units with 99 hp take 100 missiles of damage 1. The summed hp must drop by the full
    /// 100: 99 × 5 − 100 = 395.
    /// </summary>
    IEnumerator testAnimation3()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2 ),
            new Vector3(0, 0 ),
            new Vector3(1, 0 ),
            new Vector3(2, 0 ),
            new Vector3(3, 0 ),
            new Vector3(4, 0 ),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length - 1];

        for (int i = 1, n = points.Length; i < n; ++i)
        {
            startData[i-1] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i-1].customize = this.defaultData(99).toJson();
        }

        resetBattlefield(startData);

        // The Chessman references are collected before the play so that their hp can be summed
        // afterwards.
        List<Chessman> cList = new List<Chessman>();
        float maxhp = 0;
        for (int i = 0, n = startData.Length; i < n; ++i)
        {
            // points is offset by one from startData, so unit i sits at points[i + 1].
            var c = gm.bf.unitController.getChessman(points[i + 1]);
            cList.Add(c);
            maxhp += c.maxHp;
        }

        var hand = new List<ChessmanData>();
        hand.Add(magicMissileData(100, 1));
        resetHeroHand(hand, null);
        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, points[0], 0, null);

        float totalHp = 0;
        float expect = 99 * cList.Count - 100;
        for (int i = 0, n = cList.Count; i < n; ++i)
        {
            totalHp += cList[i].hp;
        }
        test(totalHp, expect, "Damage is incorrect. Total hp: " + totalHp + ". Expect: " + expect);
    }

    /// <summary>
    /// A preset hero-camp carrier with hp 1 and number 8 sits at (2,2), surrounded by one-hp
    /// dungeon units on all 8 neighbouring cells. After the leader's skill is used on (2,2), no
    /// chessman of any camp may remain.
    /// </summary>
    IEnumerator testDieEvent()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2 ),
            new Vector3(1, 1 ),
            new Vector3(2, 1 ),
            new Vector3(3, 1 ),
            new Vector3(1, 2 ),
            new Vector3(3, 2 ),
            new Vector3(1, 3 ),
            new Vector3(2, 3 ),
            new Vector3(3, 3 ),
        };

        // startData here has the full length of points because index 0 holds the carrier, not an
        // empty play spot.
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = this.magicMissileData(8, 1).toJson();

        for (int i = 1; i < startData.Length; ++i)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i].customize = this.defaultData(1).toJson();
        }

        resetBattlefield(startData);

        var hand = new List<ChessmanData>();
        hand.Add(leaderData());
        // The leader goes in the second argument, with the first null.
        resetHeroHand(null, hand);

        yield return useLeaderSkillOn(0, points[0], 0);
        // This overload takes no camp argument and counts every chessman, so the carrier must be
        // gone as well.
        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 0, "Should trigger magic missile when die");

    }

    /// <summary>
    /// Eight one-hp dungeon units surround (2,2). Playing a carrier with number 4 there must leave
    /// 8 − 4 = 4 dungeon units. Using the leader skill on the carrier must then leave no chessman
    /// at all, which needs 4 more missiles.
    /// </summary>
    IEnumerator testTwoEvents()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2 ),
            new Vector3(1, 1 ),
            new Vector3(2, 1 ),
            new Vector3(3, 1 ),
            new Vector3(1, 2 ),
            new Vector3(3, 2 ),
            new Vector3(1, 3 ),
            new Vector3(2, 3 ),
            new Vector3(3, 3 ),
        };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length - 1];
        for (int i = 0; i < startData.Length; ++i)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i + 1], DCPlayer.Camp.Dungeon);
            startData[i].customize = this.defaultData(1).toJson();
        }

        resetBattlefield(startData);

        var heroHand = new List<ChessmanData>();
        heroHand.Add(magicMissileData(4, 1));
        var dungeonHand = new List<ChessmanData>();
        dungeonHand.Add(leaderData());
        // The leader list is passed as the second argument, under the variable name dungeonHand.
        resetHeroHand(heroHand, dungeonHand);

        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, points[0], 0, null);

        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 4, "Should trigger magic missile when enter");

        yield return useLeaderSkillOn(0, points[0], 0);

        test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 0, "Should trigger magic missile when die");
    }

    /// <summary>
    /// A preset hero carrier sits at (2,2). The dungeon then plays a 99-hp unit onto the adjacent
    /// (3,2), and that unit must keep full hp.
    /// </summary>
    IEnumerator testEnterBattlefield1()
    {
        Vector3 point = new Vector3(2, 2);      
        Vector3 point1 = new Vector3(3, 2);
        

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", point, DCPlayer.Camp.Hero);
        startData[0].customize = this.magicMissileData(3, 1).toJson();

        resetBattlefield(startData);

        List<ChessmanData> p = new List<ChessmanData>();
        p.Add(this.defaultData(99));
        // Here the unit goes in the first argument of resetDungeonHand and the second is null.
        resetDungeonHand(p, null);

        // The dungeon play comes only after pass("heroIdle") has completed.
        yield return pass("heroIdle");

        yield return playDungeonHandOn(0, point1, 0, null);

        Chessman c1 = gm.bf.unitController.getChessman(point1);

        test(c1.maxHp, c1.hp, "Other chessman should not trigger magic missle");

    }

    /// <summary>
    /// A preset hero carrier is at (2,2) and a 99-hp dungeon unit at (3,2). The hero plays another
    /// 99-hp unit at (1,2), and the existing dungeon unit must keep full hp.
    /// </summary>
    IEnumerator testEnterBattlefield2()
    {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2 ),
            new Vector3(3, 2),
        };
        Vector3 point1 = new Vector3(1, 2);

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = this.magicMissileData(3, 1).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = this.defaultData(99).toJson();

        resetBattlefield(startData);

        List<ChessmanData> p = new List<ChessmanData>();
        p.Add(this.defaultData(99));
        resetHeroHand(p, null);

        yield return heroDrawFullHand();

        yield return playHandChessmanOn(0, point1, 0, null);


        // The assertion reads the preset dungeon unit at points[1], not the unit just played at
        // point1.
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);

        test(c1.maxHp, c1.hp, "Other chessman should not trigger magic missle");

    }
    #endregion

    #region ChessmanData
    /// <summary>
    /// Builds a zero-power unit with hp equal to maxHp and one parameterless "MoveToBattlefield"
    /// action. The missile carrier has the same action, and both are played from hands in these
    /// tests.
    /// </summary>
    ChessmanData defaultData(float hp)
    {
        var chessmenData = new ChessmanData();
        chessmenData.id = "0";
        chessmenData.type = Chessman.ChessmanType.Unit;
        chessmenData.atlas = "chessman atlas 0";
        chessmenData.sprite = "chessman 0";
        chessmenData.power = chessmenData.originalPower = 0;
        chessmenData.hp = chessmenData.maxHp = hp;

        //Component
        ChessmanComponentData[] com = new ChessmanComponentData[1];

        com[0] = new ChessmanComponentData();
        com[0].type = ChessmanComponent.Type.ChessmanAction;
        com[0].name = "MoveToBattlefield";
        chessmenData.components = com;

        return chessmenData;
    }
    
    /// <summary>
    /// The carrier has power 0 and hp 1 of 1, plus two components: the MoveToBattlefield action and
    /// a DidDie "MagicMissile". Its number and damage are stored as strings, so 15 becomes "15".
    /// </summary>
    ChessmanData magicMissileData(int number, float damage)
    {
        var chessmenData = new ChessmanData();
        chessmenData.id = "0";
        chessmenData.type = Chessman.ChessmanType.Unit;
        chessmenData.atlas = "chessman atlas 0";
        chessmenData.sprite = "chessman 0";
        chessmenData.power = chessmenData.originalPower = 0;
        chessmenData.hp = chessmenData.maxHp = 1;

        //Component
        ChessmanComponentData[] com = new ChessmanComponentData[2];

        com[0] = new ChessmanComponentData();
        com[0].type = ChessmanComponent.Type.ChessmanAction;
        com[0].name = "MoveToBattlefield";
        com[1] = new ChessmanComponentData();
        com[1].type = ChessmanComponent.Type.DidDie;
        com[1].name = "MagicMissile";
        com[1].param = new Dictionary<string, string>();
        com[1].param["number"] = number.ToString();
        com[1].param["damage"] = damage.ToString();
        chessmenData.components = com;

        return chessmenData;
    }

    /// <summary>
    /// Builds a Leader with sp and maxSp 99 whose ActionOnPoint names "ImpFireball". The escaped
    /// JSON parameter sets actionSP to "1" and power to "99".
    /// </summary>
    ChessmanData leaderData()
    {
        var chessmenData = new ChessmanData();
        chessmenData.type = Chessman.ChessmanType.Leader;
        chessmenData.atlas = "chessman atlas 0";
        chessmenData.sprite = "head hero mage";
        chessmenData.type = Chessman.ChessmanType.Leader;
        chessmenData.sp = 99;
        chessmenData.maxSp = 99;

        //Component
        ChessmanComponentData[] com = new ChessmanComponentData[1];

        com[0] = new ChessmanComponentData();
        com[0].type = ChessmanComponent.Type.ChessmanAction;
        com[0].name = "ActionOnPoint";
        com[0].param = new Dictionary<string, string>();
        com[0].param["name"] = "ImpFireball";
        com[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"99\"}";
        chessmenData.components = com;

        return chessmenData;
    }
    #endregion
}
