/*
 * Exercises the Resonance and SuperResonance reactions of chessmen by running a fixed sequence of
 * coroutine cases from startTest. Each case builds one start record per occupied point, serialises
 * a ChessmanData from the builders at the bottom into that record's customize field with toJson,
 * and passes the array to resetBattlefield. It then puts a single leader card into the acting
 * side's hand, uses the skill in hand slot 0 on a point, and compares hit points or board
 * occupancy afterwards. Chessman references are taken from gm.bf.unitController before the skill,
 * so hp reads after the yield observe the same objects the skill acted on.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using CardTable;
using Wenzil.Console;

/*===============
 * Resonance related logic 
 * Verify:
 * 	- UseSkill
 *  - auto attack for other chessmen
===============*/
public class TestResonance : GamePlayTestScript
{
	public TestResonance() : base() {}

	public override IEnumerator startTest()
	{
        // No case begins until the state named heroIdle has been reached; every group below is
        // started only after this yield returns.
        yield return waitForState("heroIdle");
		// Each startTestCaseGroup is paired with an endTestCaseGroup after its coroutines, so
		// every test result is reported under the group opened just before it.
		startTestCaseGroup("Test when our hero uses skill");
        // StartCoroutine plus yield return runs each case to completion before the next begins, so
        // two cases never set up the board at the same time.
        yield return StartCoroutine(testWhenOurHeroUsesSkill());
		endTestCaseGroup();

		startTestCaseGroup("Test when enemy's hero uses skill");
        yield return StartCoroutine(testWhenEnemyHeroUsesSkill());
		endTestCaseGroup();

		// The cases in this group use the same surrounding layouts with three combat components,
		// AttackNearOne, RemoteAttack and PenetrationAttack, each checked against enemies, against
		// friends and from the Dungeon side, plus a setup with no combat component at all.
		startTestCaseGroup("Test with diffrent attackable scope");
        yield return StartCoroutine(testWithAttackNearOne1());
        yield return StartCoroutine(testWithAttackNearOne2());
        yield return StartCoroutine(testWithAttackNearOne3());
        yield return StartCoroutine(testWithRemoteAttack1());
        yield return StartCoroutine(testWithRemoteAttack2());
        yield return StartCoroutine(testWithRemoteAttack3());
        yield return StartCoroutine(testWithPenetrationAttack1());
        yield return StartCoroutine(testWithPenetrationAttack2());
        yield return StartCoroutine(testWithPenetrationAttack3());
        yield return StartCoroutine(testWithPenetrationAttack4());
        yield return StartCoroutine(testWithNoScope());
		endTestCaseGroup();

        // =======================================
		startTestCaseGroup("Test when the resonance unit is dead");
		yield return StartCoroutine(testWhenResonanceUnitIsDead());
		endTestCaseGroup();

        // =======================================
		startTestCaseGroup("Test when there is a dead unit around the resonance unit");
        // The same case runs three times in a row, each time from its own fresh start data, so a
        // single pass must not be relied on to cover every outcome of the setup.
        yield return StartCoroutine(testWhenDeadUnitAroundResonanceUnit());
        yield return StartCoroutine(testWhenDeadUnitAroundResonanceUnit());
        yield return StartCoroutine(testWhenDeadUnitAroundResonanceUnit());
		endTestCaseGroup();

        // =======================================
		startTestCaseGroup("Test when dispelled by the hero");
		yield return StartCoroutine(testWhenDispelledByHero());
		endTestCaseGroup();

        // =======================================
		startTestCaseGroup("Test when Kuih around");
		yield return StartCoroutine(testWhenKuihAround());
		endTestCaseGroup();

        // =======================================
		startTestCaseGroup("Test super resonance");
        yield return StartCoroutine(testSuperResonanceSingle());
        yield return StartCoroutine(testSuperResonanceMulti());
        yield return StartCoroutine(testRangeOfSuperResonance());
		endTestCaseGroup();
	}

    /// <summary>
    /// Places a Dungeon and a Hero resonance unit on adjacent cells (0,0) and (0,1), then has the
    /// hero's leader use its skill on the Dungeon unit. Both units have their own power set to 0,
    /// yet the test expects each to lose exactly the attacking power of 1, which is the value
    /// stored in the Resonance component's power parameter. With maxHp 4, both should end at 3.
    /// </summary>
    IEnumerator testWhenOurHeroUsesSkill()
    {
        // === set up battlefield =====
        Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(0, 1) };
        float power = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        // The first argument 0 is the unit's own power, while power here goes into the Resonance
        // component's power parameter; only the latter is varied in these checks.
        startData[0].customize = resonanceChessmanData(0, 4, 4, power).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = resonanceChessmanData(0, 4, 4, power).toJson();

        resetBattlefield(startData);

        // === set hero's hand ====
        List<ChessmanData> leaderHand = new List<ChessmanData>();
        leaderHand.Add(castTauntLeaderData());
        // Passes null as the first argument and the leader list as the second; the skill used
        // below is taken from index 0 of this list.
        resetHeroHand(null, leaderHand);

        // ===== use skill ======
        Chessman unit0 = gm.bf.unitController.getChessman(points[0]);
        Chessman unit1 = gm.bf.unitController.getChessman(points[1]);

        // The first argument is the hand index of the leader card and the second is the target
        // cell, here the Dungeon resonance unit.
        yield return useLeaderSkillOn(0, points[0]);

        test(unit0.hp, unit0.maxHp - power, "Chessman 1 should be attacked by chessman 2");
        test(unit1.hp, unit1.maxHp - power, "Chessman 2 should be attacked by chessman 1");
    }

    /// <summary>
    /// Mirror of the previous case with the Dungeon side holding the skill. The board is identical,
    /// and the same 1-point loss is expected on both units, so the reaction does not depend on
    /// which side's leader acts.
    /// </summary>
    IEnumerator testWhenEnemyHeroUsesSkill()
    {
        // === set up battlefield =====
        Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(0, 1) };
        float power = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = resonanceChessmanData(0, 4, 4, power).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = resonanceChessmanData(0, 4, 4, power).toJson();

        resetBattlefield(startData);

        // === set dungeon's hand ====
        List<ChessmanData> leaderHand = new List<ChessmanData>();
        leaderHand.Add(castTauntLeaderData());
        // The hand is set for the Dungeon side here instead of the hero side, and the skill is
        // then used through useDungeonSkillOn.
        resetDungeonHand(null, leaderHand);

        // ===== use skill ======
        Chessman unit0 = gm.bf.unitController.getChessman(points[0]);
        Chessman unit1 = gm.bf.unitController.getChessman(points[1]);
        
        yield return useDungeonSkillOn(0, points[0]);

        test(unit0.hp, unit0.maxHp - power, "Chessman 1 should be attacked by chessman 2");
        test(unit1.hp, unit1.maxHp - power, "Chessman 2 should be attacked by chessman 1");
    }

    /// <summary>
    /// Surrounds a Hero resonance unit at (2,2) with eight Dungeon units filling the rest of the
    /// 3x3 block from (1,1) to (3,3). Because AttackNearOne may choose any neighbour, the test sums
    /// the neighbours' hp before and after the skill instead of checking a single cell. With eight
    /// units at 4 hp, the sum is 32 before and must be 31 after: exactly one enemy loses 1, never
    /// more than one.
    /// </summary>
    IEnumerator testWithAttackNearOne1()
    {
        // === set up battlefield =====
        Vector3[] points = new Vector3[] { new Vector3(2, 2), new Vector3(1, 3), new Vector3(2, 3), new Vector3(3, 3),
            new Vector3(1, 2), new Vector3(3, 2), new Vector3(1, 1), new Vector3(2, 1), new Vector3(3, 1)};
        float power = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = resonanceChessmanData(1, 4, 4, power).toJson();
        for (int i=1; i<points.Length;i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            // defaultData with power 0 gives these units no combat component of their own, so any
            // hp loss comes from the resonance unit, not from units hitting back.
            startData[i].customize = defaultData(0, 4, 4).toJson();
        }

        resetBattlefield(startData);

        // === set hero's hand ====
        List<ChessmanData> leaderHand = new List<ChessmanData>();
        leaderHand.Add(castTauntLeaderData());
        resetHeroHand(null, leaderHand);

        // ===== use skill ======
        Chessman c;
        // The sum is taken before the skill and compared afterwards, which makes the result
        // independent of which neighbour gets hit.
        float oldSumHp = 0;
        float newSumHp = 0;
        for (int i=1; i<points.Length;i++)
        {
            c = gm.bf.unitController.getChessman(points[i]);
            oldSumHp += c.hp;
        }

        yield return useLeaderSkillOn(0, points[0]);
        
        for (int i=1; i<points.Length;i++)
        {
            c = gm.bf.unitController.getChessman(points[i]);
            newSumHp += c.hp;
        }

        test(newSumHp, oldSumHp - power, "One of the dungeon chessmen should be attacked");
    }
    
    /// <summary>
    /// Same 3x3 layout as the previous case, but every neighbour is on the Hero side like the
    /// resonance unit. The sum of the eight neighbours' hp, 32 before the skill, must still be 32
    /// afterwards, so the reaction must not hit units of its own camp.
    /// </summary>
    IEnumerator testWithAttackNearOne2()
    {
        // === set up battlefield =====
        Vector3[] points = new Vector3[] { new Vector3(2, 2), new Vector3(1, 3), new Vector3(2, 3), new Vector3(3, 3),
            new Vector3(1, 2), new Vector3(3, 2), new Vector3(1, 1), new Vector3(2, 1), new Vector3(3, 1)};
        float power = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = resonanceChessmanData(1, 4, 4, power).toJson();
        for (int i=1; i<points.Length;i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
            startData[i].customize = defaultData(0, 4, 4).toJson();
        }

        resetBattlefield(startData);

        // === set hero's hand ====
        List<ChessmanData> leaderHand = new List<ChessmanData>();
        leaderHand.Add(castTauntLeaderData());
        resetHeroHand(null, leaderHand);

        // ===== use skill ======
        Chessman c;
        float oldSumHp = 0;
        float newSumHp = 0;
        for (int i=1; i<points.Length;i++)
        {
            c = gm.bf.unitController.getChessman(points[i]);
            oldSumHp += c.hp;
        }

        yield return useLeaderSkillOn(0, points[0]);
        
        for (int i=1; i<points.Length;i++)
        {
            c = gm.bf.unitController.getChessman(points[i]);
            newSumHp += c.hp;
        }

        test(newSumHp, oldSumHp, "Friend chessmen shouldn't be attacked");
    }

    /// <summary>
    /// Same 3x3 layout with the camps swapped: the resonance unit at the centre belongs to the
    /// Dungeon while the eight neighbours and the acting leader belong to the Hero. The sum is
    /// expected to drop from 32 to 31, so a hero's skill still triggers an enemy resonance unit,
    /// which then attacks one hero unit.
    /// </summary>
    IEnumerator testWithAttackNearOne3()
    {
        // === set up battlefield =====
        Vector3[] points = new Vector3[] { new Vector3(2, 2), new Vector3(1, 3), new Vector3(2, 3), new Vector3(3, 3),
            new Vector3(1, 2), new Vector3(3, 2), new Vector3(1, 1), new Vector3(2, 1), new Vector3(3, 1)};
        float power = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = resonanceChessmanData(1, 4, 4, power).toJson();
        for (int i=1; i<points.Length;i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
            startData[i].customize = defaultData(0, 4, 4).toJson();
        }

        resetBattlefield(startData);

        // === set hero's hand ====
        List<ChessmanData> leaderHand = new List<ChessmanData>();
        leaderHand.Add(castTauntLeaderData());
        resetHeroHand(null, leaderHand);

        // ===== use skill ======
        Chessman c;
        float oldSumHp = 0;
        float newSumHp = 0;
        for (int i=1; i<points.Length;i++)
        {
            c = gm.bf.unitController.getChessman(points[i]);
            oldSumHp += c.hp;
        }

        yield return useLeaderSkillOn(0, points[0]);
        
        for (int i=1; i<points.Length;i++)
        {
            c = gm.bf.unitController.getChessman(points[i]);
            newSumHp += c.hp;
        }

        test(newSumHp, oldSumHp - power, "One of the hero chessmen should be attacked");
    }

    /// <summary>
    /// Puts a Hero resonance unit using RemoteAttack at (2,2) and sixteen Dungeon units on the
    /// outer ring of the 5x5 area from (0,0) to (4,4), every one of them two cells away. No unit is
    /// adjacent, so any hit must come from the remote component. The summed ring hp goes from 64 to
    /// 63 when exactly one enemy is hit.
    /// </summary>
    IEnumerator testWithRemoteAttack1()
    {
        // === set up battlefield =====
        Vector3[] points = new Vector3[] { new Vector3(2, 2), new Vector3(0, 0), new Vector3(0, 1), new Vector3(0, 2),
        new Vector3(0, 3), new Vector3(0, 4), new Vector3(1, 0), new Vector3(1, 4), new Vector3(2, 0), new Vector3(2, 4),
        new Vector3(3, 0), new Vector3(3, 4), new Vector3(4, 0), new Vector3(4, 1), new Vector3(4, 2), new Vector3(4, 3),
        new Vector3(4, 4)};
        float power = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // The fifth argument replaces the default AttackNearOne with RemoteAttack;
        // resonanceChessmanData adds no range parameter for this name.
        startData[0].customize = resonanceChessmanData(1, 4, 4, power, "RemoteAttack").toJson();
        for (int i=1; i<points.Length;i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i].customize = defaultData(0, 4, 4).toJson();
        }

        resetBattlefield(startData);

        // === set hero's hand ====
        List<ChessmanData> leaderHand = new List<ChessmanData>();
        leaderHand.Add(castTauntLeaderData());
        resetHeroHand(null, leaderHand);

        // ===== use skill ======
        Chessman c;
        float oldSumHp = 0;
        float newSumHp = 0;
        for (int i=1; i<points.Length;i++)
        {
            c = gm.bf.unitController.getChessman(points[i]);
            oldSumHp += c.hp;
        }

        yield return useLeaderSkillOn(0, points[0]);
        
        for (int i=1; i<points.Length;i++)
        {
            c = gm.bf.unitController.getChessman(points[i]);
            newSumHp += c.hp;
        }

        test(newSumHp, oldSumHp - power, "One of the dungeon chessmen should be attacked");
    }
    
    /// <summary>
    /// Same ring layout as the previous case with all sixteen ring units on the Hero side; the
    /// summed hp of 64 must stay unchanged, so the remote reaction must not hit friends.
    /// </summary>
    IEnumerator testWithRemoteAttack2()
    {
        // === set up battlefield =====
        Vector3[] points = new Vector3[] { new Vector3(2, 2), new Vector3(0, 0), new Vector3(0, 1), new Vector3(0, 2),
        new Vector3(0, 3), new Vector3(0, 4), new Vector3(1, 0), new Vector3(1, 4), new Vector3(2, 0), new Vector3(2, 4),
        new Vector3(3, 0), new Vector3(3, 4), new Vector3(4, 0), new Vector3(4, 1), new Vector3(4, 2), new Vector3(4, 3),
        new Vector3(4, 4)};
        float power = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = resonanceChessmanData(1, 4, 4, power, "RemoteAttack").toJson();
        for (int i=1; i<points.Length;i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
            startData[i].customize = defaultData(0, 4, 4).toJson();
        }

        resetBattlefield(startData);

        // === set hero's hand ====
        List<ChessmanData> leaderHand = new List<ChessmanData>();
        leaderHand.Add(castTauntLeaderData());
        resetHeroHand(null, leaderHand);

        // ===== use skill ======
        Chessman c;
        float oldSumHp = 0;
        float newSumHp = 0;
        for (int i=1; i<points.Length;i++)
        {
            c = gm.bf.unitController.getChessman(points[i]);
            oldSumHp += c.hp;
        }

        yield return useLeaderSkillOn(0, points[0]);
        
        for (int i=1; i<points.Length;i++)
        {
            c = gm.bf.unitController.getChessman(points[i]);
            newSumHp += c.hp;
        }

        test(newSumHp, oldSumHp, "Friend chessmen shouldn't be attacked");
    }

    /// <summary>
    /// Same ring layout with a Dungeon resonance unit at the centre and sixteen Hero units around
    /// it, while the hero's leader uses the skill on the centre. One hero unit is expected to lose
    /// 1, taking the sum from 64 to 63.
    /// </summary>
    IEnumerator testWithRemoteAttack3()
    {
        // === set up battlefield =====
        Vector3[] points = new Vector3[] { new Vector3(2, 2), new Vector3(0, 0), new Vector3(0, 1), new Vector3(0, 2),
        new Vector3(0, 3), new Vector3(0, 4), new Vector3(1, 0), new Vector3(1, 4), new Vector3(2, 0), new Vector3(2, 4),
        new Vector3(3, 0), new Vector3(3, 4), new Vector3(4, 0), new Vector3(4, 1), new Vector3(4, 2), new Vector3(4, 3),
        new Vector3(4, 4)};
        float power = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = resonanceChessmanData(1, 4, 4, power, "RemoteAttack").toJson();
        for (int i=1; i<points.Length;i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
            startData[i].customize = defaultData(0, 4, 4).toJson();
        }

        resetBattlefield(startData);

        // === set hero's hand ====
        List<ChessmanData> leaderHand = new List<ChessmanData>();
        leaderHand.Add(castTauntLeaderData());
        resetHeroHand(null, leaderHand);

        // ===== use skill ======
        Chessman c;
        float oldSumHp = 0;
        float newSumHp = 0;
        for (int i=1; i<points.Length;i++)
        {
            c = gm.bf.unitController.getChessman(points[i]);
            oldSumHp += c.hp;
        }

        yield return useLeaderSkillOn(0, points[0]);
        
        for (int i=1; i<points.Length;i++)
        {
            c = gm.bf.unitController.getChessman(points[i]);
            newSumHp += c.hp;
        }

        test(newSumHp, oldSumHp - power, "One of the hero chessmen should be attacked");
    }

    /// <summary>
    /// Lines up five units along y = 2 from x = 0 to x = 4, with a Hero resonance unit using
    /// PenetrationAttack at (0,2) and four Dungeon units to its right. resonanceChessmanData gives
    /// PenetrationAttack a range parameter of 4, which reaches from x = 0 to x = 4. The sum of 16
    /// is expected to fall to 15, so only one enemy's hp changes by the power of 1.
    /// </summary>
    IEnumerator testWithPenetrationAttack1()
    {
        // === set up battlefield =====
        Vector3[] points = new Vector3[] {new Vector3(0, 2), new Vector3(1, 2), new Vector3(2, 2), new Vector3(3, 2), new Vector3(4, 2)};
        float power = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = resonanceChessmanData(1, 4, 4, power, "PenetrationAttack").toJson();
        for (int i=1; i<points.Length;i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i].customize = defaultData(0, 4, 4).toJson();
        }

        resetBattlefield(startData);

        // === set hero's hand ====
        List<ChessmanData> leaderHand = new List<ChessmanData>();
        leaderHand.Add(castTauntLeaderData());
        resetHeroHand(null, leaderHand);

        // ===== use skill ======
        Chessman c;
        float oldSumHp = 0;
        float newSumHp = 0;
        for (int i=1; i<points.Length;i++)
        {
            c = gm.bf.unitController.getChessman(points[i]);
            oldSumHp += c.hp;
        }

        yield return useLeaderSkillOn(0, points[0]);
        
        for (int i=1; i<points.Length;i++)
        {
            c = gm.bf.unitController.getChessman(points[i]);
            newSumHp += c.hp;
        }

        test(newSumHp, oldSumHp - power, "One of the dungeon chessmen should be attacked");
    }
    
    /// <summary>
    /// Same row as the previous case with all four other units on the Hero side; their summed hp of
    /// 16 must not change.
    /// </summary>
    IEnumerator testWithPenetrationAttack2()
    {
        // === set up battlefield =====
        Vector3[] points = new Vector3[] {new Vector3(0, 2), new Vector3(1, 2), new Vector3(2, 2), new Vector3(3, 2), new Vector3(4, 2)};
        float power = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = resonanceChessmanData(1, 4, 4, power, "PenetrationAttack").toJson();
        for (int i=1; i<points.Length;i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
            startData[i].customize = defaultData(0, 4, 4).toJson();
        }

        resetBattlefield(startData);

        // === set hero's hand ====
        List<ChessmanData> leaderHand = new List<ChessmanData>();
        leaderHand.Add(castTauntLeaderData());
        resetHeroHand(null, leaderHand);

        // ===== use skill ======
        Chessman c;
        float oldSumHp = 0;
        float newSumHp = 0;
        for (int i=1; i<points.Length;i++)
        {
            c = gm.bf.unitController.getChessman(points[i]);
            oldSumHp += c.hp;
        }

        yield return useLeaderSkillOn(0, points[0]);
        
        for (int i=1; i<points.Length;i++)
        {
            c = gm.bf.unitController.getChessman(points[i]);
            newSumHp += c.hp;
        }

        test(newSumHp, oldSumHp, "Friend chessmen shouldn't be attacked");
    }

    /// <summary>
    /// Same row with a Dungeon resonance unit at (0,2) and four Hero units to its right, triggered
    /// by the hero's leader; one hero unit is expected to lose 1, taking the sum from 16 to 15.
    /// </summary>
    IEnumerator testWithPenetrationAttack3()
    {
        // === set up battlefield =====
        Vector3[] points = new Vector3[] {new Vector3(0, 2), new Vector3(1, 2), new Vector3(2, 2), new Vector3(3, 2), new Vector3(4, 2)};
        float power = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = resonanceChessmanData(1, 4, 4, power, "PenetrationAttack").toJson();
        for (int i=1; i<points.Length;i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
            startData[i].customize = defaultData(0, 4, 4).toJson();
        }

        resetBattlefield(startData);

        // === set hero's hand ====
        List<ChessmanData> leaderHand = new List<ChessmanData>();
        leaderHand.Add(castTauntLeaderData());
        resetHeroHand(null, leaderHand);

        // ===== use skill ======
        Chessman c;
        float oldSumHp = 0;
        float newSumHp = 0;
        for (int i=1; i<points.Length;i++)
        {
            c = gm.bf.unitController.getChessman(points[i]);
            oldSumHp += c.hp;
        }

        yield return useLeaderSkillOn(0, points[0]);
        
        for (int i=1; i<points.Length;i++)
        {
            c = gm.bf.unitController.getChessman(points[i]);
            newSumHp += c.hp;
        }

        test(newSumHp, oldSumHp - power, "One of the hero chessmen should be attacked");
    }
    
    /// <summary>
    /// Alternates camps along the row: the Hero resonance unit is at x = 0, Dungeon units at x = 1
    /// and x = 3, Hero units at x = 2 and x = 4. Summing c1 and c3 checks that one of the two
    /// enemies lost 1 (8 becomes 7) without deciding which, and summing c2 and c4 checks that the
    /// friendly units in between keep their combined 8.
    /// </summary>
    IEnumerator testWithPenetrationAttack4()
    {
        // === set up battlefield =====
        Vector3[] points = new Vector3[] {new Vector3(0, 2), new Vector3(1, 2), new Vector3(2, 2), new Vector3(3, 2), new Vector3(4, 2)};
        float power = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = resonanceChessmanData(1, 4, 4, power, "PenetrationAttack").toJson();
        // Each start record is written out by hand here because the camps alternate, unlike the
        // loops used in the other penetration cases.
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(0, 4, 4).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultData(0, 4, 4).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = defaultData(0, 4, 4).toJson();
        startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Hero);
        startData[4].customize = defaultData(0, 4, 4).toJson();

        resetBattlefield(startData);

        // === set hero's hand ====
        List<ChessmanData> leaderHand = new List<ChessmanData>();
        leaderHand.Add(castTauntLeaderData());
        resetHeroHand(null, leaderHand);

        // ===== use skill ======
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);
        Chessman c3 = gm.bf.unitController.getChessman(points[3]);
        Chessman c4 = gm.bf.unitController.getChessman(points[4]);

        yield return useLeaderSkillOn(0, points[0]);

        test(c1.hp+c3.hp, c1.maxHp+c3.maxHp-power, "Chessman 1 or 3 should be attacked");
        test(c2.hp+c4.hp, c2.maxHp+c4.maxHp, "Chessman 2 and 4 shouldn't be attacked");
    }

    /// <summary>
    /// Both resonance units are built by mascotChessmanData, which gives them a Resonance component
    /// but no UnitCombat component, so they have no attack scope. The skill is aimed at a plain
    /// Hero unit at (2,2) instead of at a resonance unit, and neither resonance unit is expected to
    /// lose any of its 99 hp.
    /// </summary>
    IEnumerator testWithNoScope()
    {
        // === set up battlefield =====
        Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(0, 1), new Vector3(2, 2) };
        float power = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        // Unlike resonanceChessmanData, this builder also attaches the Mascot condition and sets
        // the unit's own power to 1.
        startData[0].customize = mascotChessmanData(power).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = mascotChessmanData(power).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultData(0, 4, 4).toJson();

        resetBattlefield(startData);

        // === set hero's hand ====
        List<ChessmanData> leaderHand = new List<ChessmanData>();
        leaderHand.Add(castTauntLeaderData());
        resetHeroHand(null, leaderHand);

        // ===== use skill ======
        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);
        // The target is points[2], the unit built by defaultData, not either of the mascot-built
        // units at points[0] or points[1].
        yield return useLeaderSkillOn(0, points[2]);

        test(c1.hp, c1.maxHp, "Chessman 1 shouldn't take damage");
        test(c2.hp, c2.maxHp, "Chessman 2 shouldn't take damage");
    }

    /// <summary>
    /// Places a Dungeon and a Hero resonance unit on adjacent cells, each with 1 of 1 hp, then uses
    /// the hero's skill on the Dungeon unit. The assertion expects that unit to still have its full
    /// 1 hp afterwards, so the Hero unit at points[1] must not land its 1-point resonance hit on
    /// it. Only c1 is checked; the Hero unit's hp is not asserted.
    /// </summary>
    IEnumerator testWhenResonanceUnitIsDead()
    {
        // === set up battlefield =====
        Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(0, 1) };
        float power = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        // hp and maxHp are both 1, so a single 1-point hit would bring either unit to 0.
        startData[0].customize = resonanceChessmanData(0, 1, 1, power).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = resonanceChessmanData(0, 1, 1, power).toJson();

        resetBattlefield(startData);

        // === set hero's hand ====
        List<ChessmanData> leaderHand = new List<ChessmanData>();
        leaderHand.Add(castTauntLeaderData());
        resetHeroHand(null, leaderHand);

        // ===== use skill ======
        Chessman c1 = gm.bf.unitController.getChessman(points[0]);

        yield return useLeaderSkillOn(0, points[0]);

        test(c1.hp, c1.maxHp, "Chessman 1 shouldn't be attacked by chessman 2");
    }
    
    /// <summary>
    /// Two adjacent Hero resonance units at (0,0) and (0,1) face two Dungeon units at (1,0) and
    /// (1,1), each enemy having 1 hp. Each resonance unit deals 1, and one hit is enough to bring
    /// an enemy to 0. Both enemy cells must be empty afterwards, so the two attacks must fall on
    /// different units: if the second also went to the unit already at 0 hp, the other enemy would
    /// survive and the check would fail.
    /// </summary>
    IEnumerator testWhenDeadUnitAroundResonanceUnit()
    {
        // === set up battlefield =====
        Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(0, 1), new Vector3(1, 0), new Vector3(1, 1) };
        float power = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = resonanceChessmanData(0, 4, 4, power).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = resonanceChessmanData(0, 4, 4, power).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        startData[2].customize = defaultData(0, 1, 1).toJson();
        startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
        startData[3].customize = defaultData(0, 1, 1).toJson();

        resetBattlefield(startData);

        // === set hero's hand ====
        List<ChessmanData> leaderHand = new List<ChessmanData>();
        leaderHand.Add(castTauntLeaderData());
        resetHeroHand(null, leaderHand);

        // ===== use skill ======
        yield return useLeaderSkillOn(0, points[0]);

        // The lookups happen after the skill; a null result from getChessman is what the assertion
        // reads as the unit being gone from its cell.
        Chessman c1 = gm.bf.unitController.getChessman(points[2]);
        Chessman c2 = gm.bf.unitController.getChessman(points[3]);

        // Both cells are folded into one boolean, so the failure message does not say which of the
        // two enemies remained.
        test(c1 == null && c2 == null, true, "Shouldn't attack the unit whose HP is 0");
    }

    /// <summary>
    /// Uses a leader card whose action is ImpDispel instead of ImpCastTaunt, aimed twice at the
    /// Dungeon resonance unit adjacent to a Hero resonance unit. After the first use both units are
    /// expected at 3 of 4 hp. After the second use the Dungeon unit is expected at 2 while the Hero
    /// unit stays at 3, so the Dungeon unit no longer strikes back on the second trigger.
    /// </summary>
    IEnumerator testWhenDispelledByHero()
    {
        // === set up battlefield =====
        Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(0, 1) };
        float power = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = resonanceChessmanData(0, 4, 4, power).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = resonanceChessmanData(0, 4, 4, power).toJson();

        resetBattlefield(startData);

        // === set hero's hand ====
        List<ChessmanData> leaderHand = new List<ChessmanData>();
        // The hand holds the dispel leader here; every other case in this file uses the taunt
        // leader.
        leaderHand.Add(dispelLeaderData());
        resetHeroHand(null, leaderHand);

        // ===== use skill ======
        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);

        yield return useLeaderSkillOn(0, points[0]);

        test(c1.hp, c1.maxHp - power, "Chessman 1 should be attacked by chessman 2");
        test(c2.hp, c2.maxHp - power, "Chessman 2 should be attacked by chessman 1");

        // The second use relies on the sp still left on the leader after the first;
        // dispelLeaderData starts it at 99 with an actionSP of 1 in the action parameters.
        yield return useLeaderSkillOn(0, points[0]);

        // Worked values: c1 goes from 4 to 3 after the first use and is expected at 4 - 1 - 1 = 2
        // after the second, while c2 is expected to remain at 3.
        test(c1.hp, c1.maxHp - power - power, "Chessman 1 should be attacked by chessman 2");
        test(c2.hp, c2.maxHp - power, "Chessman 2 shouldn't be attacked by chessman 1");
    }

    /// <summary>
    /// Surrounds a Hero resonance unit using AttackNearOne with eight Dungeon units built by
    /// mascotChessmanData(0), which carry the Mascot condition and no components. Their summed hp,
    /// 8 times 99 = 792, must be the same after the skill, so the resonance reaction must not
    /// damage any unit carrying the Mascot condition.
    /// </summary>
    IEnumerator testWhenKuihAround()
    {
        // === set up battlefield =====
        Vector3[] points = new Vector3[] { new Vector3(2, 2), new Vector3(1, 3), new Vector3(2, 3), new Vector3(3, 3), 
            new Vector3(1, 2), new Vector3(3, 2), new Vector3(1, 1), new Vector3(2, 1), new Vector3(3, 1) };
        float power = 1f;

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = resonanceChessmanData(1, 4, 4, power).toJson();
        for (int i = 1; i < points.Length; i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            // Passing 0 skips the Resonance component inside mascotChessmanData, leaving each of
            // these units with only the Mascot condition.
            startData[i].customize = mascotChessmanData(0).toJson();
        }

        resetBattlefield(startData);

        // === set hero's hand ====
        List<ChessmanData> leaderHand = new List<ChessmanData>();
        leaderHand.Add(castTauntLeaderData());
        resetHeroHand(null, leaderHand);

        // ===== use skill ======
        Chessman c;
        float oldSumHp = 0;
        float newSumHp = 0;
        for (int i = 1;i < points.Length; i++)
        {
            c = gm.bf.unitController.getChessman(points[i]);
            oldSumHp += c.hp;
        }

        yield return useLeaderSkillOn(0, points[0]);

        for (int i = 1; i < points.Length; i++)
        {
            c = gm.bf.unitController.getChessman(points[i]);
            newSumHp += c.hp;
        }

        test(newSumHp, oldSumHp, "Mascot shouldn't be attacked");
    }

    /// <summary>
    /// Places a SuperResonance unit with RemoteAttack range 2 at (2,2), a Dungeon unit at (4,4) and
    /// a Hero unit at (1,1). The enemy sits two cells away on the diagonal and the ally is
    /// adjacent. The enemy is expected to drop from 2 to 1, matching the damage of 1 given to
    /// superResonanceData, while the ally keeps its 2 hp.
    /// </summary>
    IEnumerator testSuperResonanceSingle()
    {
        // === set up battlefield =====
        Vector3[] points = new Vector3[] { new Vector3(2, 2), new Vector3(4, 4), new Vector3(1, 1) };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // Arguments are the SuperResonance damage (1), the combat component name, and that
        // component's range (2); the unit's own power is fixed at 0 inside the builder.
        startData[0].customize = superResonanceData(1, "RemoteAttack", 2).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = defaultData(0, 2, 2).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
        startData[2].customize = defaultData(0, 2, 2).toJson();

        resetBattlefield(startData);

        // === set hero's hand ====
        List<ChessmanData> leaderHand = new List<ChessmanData>();
        leaderHand.Add(castTauntLeaderData());
        resetHeroHand(null, leaderHand);

        // ===== use skill ======
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        Chessman c2 = gm.bf.unitController.getChessman(points[2]);

        yield return useLeaderSkillOn(0, points[0]);

        // The expected loss is written as the literal 1 here because no power variable is declared
        // in the SuperResonance cases.
        test(c1.hp, c1.maxHp-1, "SuperResonance should attack enemies");
        test(c2.hp, c2.maxHp, "SuperResonance should not attack allies");
    }

    /// <summary>
    /// Fills all sixteen cells of the 5x5 outer ring with Dungeon units around a SuperResonance
    /// unit at the centre. Unlike plain Resonance, where summed hp may drop by only one, each enemy
    /// is checked on its own and every one is expected to lose 1, going from 4 to 3.
    /// </summary>
    IEnumerator testSuperResonanceMulti()
    {
        // === set up battlefield =====
        Vector3[] points = new Vector3[] { new Vector3(2, 2),
			new Vector3(0, 0), new Vector3(1, 0), new Vector3(2, 0), new Vector3(3, 0), new Vector3(4, 0),
            new Vector3(4, 1), new Vector3(4, 2), new Vector3(4, 3), new Vector3(4, 4), new Vector3(3, 4),
            new Vector3(2, 4), new Vector3(1, 4), new Vector3(0, 4), new Vector3(0, 3), new Vector3(0, 2), new Vector3(0, 1) };

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = superResonanceData(1, "RemoteAttack", 2).toJson();
        for (int i = 1; i < points.Length; i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i].customize = defaultData(0, 4, 4).toJson();
        }

        resetBattlefield(startData);

        // === set hero's hand ====
        List<ChessmanData> leaderHand = new List<ChessmanData>();
        leaderHand.Add(castTauntLeaderData());
        resetHeroHand(null, leaderHand);

        // ===== use skill ======
        yield return useLeaderSkillOn(0, points[0]);

		// One assertion is recorded per ring unit, so sixteen results are reported for this case.
		for(int i = 1; i < points.Length; i++)
		{
	        Chessman c = gm.bf.unitController.getChessman(points[i]);
	        test(c.hp, c.maxHp-1, "SuperResonance should attack all enemies");
		}
    }

    /// <summary>
    /// Puts a SuperResonance unit with AttackNearOne range 1 in the corner at (0,0) and four
    /// Dungeon units with 1 hp in the opposite corner, from (3,3) to (4,4), far outside that range.
    /// The damage of 99 exceeds their hp, and the count of Dungeon chessmen left on the board is
    /// expected to be 0, so SuperResonance must reach every enemy whatever its combat component's
    /// range.
    /// </summary>
    IEnumerator testRangeOfSuperResonance()
    {
        // === set up battlefield =====
        Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(4, 4), new Vector3(3, 4), 
			new Vector3(4, 3), new Vector3(3, 3)};

        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        // The SuperResonance power of 99 is more than the 1 hp each enemy has, so a single hit on
        // every enemy is enough to clear them all.
        startData[0].customize = superResonanceData(99, "AttackNearOne", 1).toJson();
        for (int i = 1; i < points.Length; i++)
        {
            startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
            startData[i].customize = defaultData(0, 1, 1).toJson();
        }

        resetBattlefield(startData);

        // === set hero's hand ====
        List<ChessmanData> leaderHand = new List<ChessmanData>();
        leaderHand.Add(castTauntLeaderData());
        resetHeroHand(null, leaderHand);

        // ===== use skill ======
        yield return useLeaderSkillOn(0, points[0]);

        // CapabilityFilterLevel.All is passed, and a count of 0 means no Dungeon chessman remains
        // under that filter.
        test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 0,
            "Should kill enemies wherever they are");
    }
    
    #region Helper. Utility functions
    /// <summary>
    /// Builds a plain Unit with the given power and hp. It always carries a MoveToBattlefield
    /// action, and it gets an AttackNearOne combat component only when power is above 0. Every call
    /// in this file passes power 0, so the units it builds have no combat component and serve only
    /// as targets.
    /// </summary>
    ChessmanData defaultData(float power, float hp, float maxHp)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        // power and originalPower receive the same value in a single chained assignment.
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;
        
        List<ChessmanComponentData> comps = new List<ChessmanComponentData>();
        comps.Add(new ChessmanComponentData());
        comps[comps.Count - 1].type = ChessmanComponent.Type.ChessmanAction;
        comps[comps.Count - 1].name = "MoveToBattlefield";
        // With power 0 or less the AttackNearOne component is left out, so comps holds only the
        // MoveToBattlefield action.
        if (power > 0)
        {
            comps.Add(new ChessmanComponentData());
            comps[comps.Count - 1].type = ChessmanComponent.Type.UnitCombat;
            comps[comps.Count - 1].name = "AttackNearOne";
        }
        if (comps.Count > 0)
        {
            data.components = comps.ToArray();
        }

        return data;
    }

    /// <summary>
    /// Builds a Unit with three components in fixed slots: MoveToBattlefield at index 0, an
    /// OnLeaderSkill Resonance component at index 1 whose power parameter is attackingPower as
    /// text, and a UnitCombat component named by combatName at index 2. Only PenetrationAttack
    /// receives a range parameter of 4; AttackNearOne and RemoteAttack get no parameters.
    /// </summary>
    ChessmanData resonanceChessmanData(float power, float hp, float maxHp, float attackingPower, string combatName = "AttackNearOne")
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        // This sets the unit's own power; attackingPower, the damage checked by the tests, goes
        // separately into the Resonance parameter below.
        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;
		data.components = new ChessmanComponentData[3];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.OnLeaderSkill;
		data.components[1].name = "Resonance";
        data.components[1].param = new Dictionary<string, string>();
        // Component parameters are stored as strings, so the float is converted with ToString; for
        // example 1f becomes "1".
        data.components[1].param["power"] = attackingPower.ToString();
		data.components[2] = new ChessmanComponentData();
		data.components[2].type = ChessmanComponent.Type.UnitCombat;
        data.components[2].name = combatName;
        // Exact, case-sensitive string comparison: the range parameter is added only for the exact
        // name PenetrationAttack.
        if (combatName == "PenetrationAttack")
        {
            data.components[2].param = new Dictionary<string, string>();
            data.components[2].param["range"] = "4";
        }

        return data;
    }

    /// <summary>
    /// Builds a Unit with power 0 and 4 of 4 hp whose OnLeaderSkill component is named
    /// SuperResonance, with damage stored as its power parameter. Unlike resonanceChessmanData, the
    /// UnitCombat component at index 2 always receives a range parameter, here taken from the range
    /// argument.
    /// </summary>
    ChessmanData superResonanceData(float damage, string combatName, int range)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 0;
        // hp and maxHp are both fixed at 4, which is why the SuperResonance cases do not pass hp
        // values.
        data.hp = data.maxHp = 4;
        data.components = new ChessmanComponentData[3];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.OnLeaderSkill;
		data.components[1].name = "SuperResonance";
        data.components[1].param = new Dictionary<string, string>();
        data.components[1].param["power"] = damage.ToString();
        data.components[2] = new ChessmanComponentData();
        data.components[2].type = ChessmanComponent.Type.UnitCombat;
        data.components[2].name = combatName;
        data.components[2].param = new Dictionary<string, string>();
        // For example, range 2 is stored as "2" and range 1 as "1".
        data.components[2].param["range"] = range.ToString();

        return data;
    }

    /// <summary>
    /// Builds a Unit with power 1 and 99 of 99 hp carrying a single condition named Mascot. The
    /// Resonance component is attached only when attackingPower is above 0; with 0 the unit has no
    /// components at all. No UnitCombat component is ever added, which gives a mascot with
    /// Resonance no attack scope.
    /// </summary>
    ChessmanData mascotChessmanData(float attackingPower)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 1;
        data.hp = 99;
        data.maxHp = 99;
        // When this branch is skipped, components keeps whatever value a new ChessmanData starts
        // with.
        if (attackingPower > 0)
        {
            data.components = new ChessmanComponentData[1];
            data.components[0] = new ChessmanComponentData();
            data.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
            data.components[0].name = "Resonance";
            data.components[0].param = new Dictionary<string, string>();
            data.components[0].param["power"] = attackingPower.ToString();
        }
        // The condition is added whether or not the Resonance component was attached, so every
        // unit from this builder carries Mascot.
        data.conditions = new ConditionData[1];
        data.conditions[0] = new ConditionData();
        data.conditions[0].name = "Mascot";

        return data;
    }

    /// <summary>
    /// Builds a Leader with 99 of 99 sp whose single ChessmanAction component is an ActionOnPoint
    /// action naming ImpCastTaunt. The nested action's own settings are passed as a JSON string in
    /// the param entry, giving it an actionSP of 1. Most cases use this leader to fire the skill
    /// that triggers resonance.
    /// </summary>
    ChessmanData castTauntLeaderData()
    {
        ChessmanData data = new ChessmanData();
        data.type = Chessman.ChessmanType.Leader;
        data.atlas = "chessman atlas 0";
        data.sprite = "head hero mage";
        data.type = Chessman.ChessmanType.Leader;
        data.sp = data.maxSp = 99;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpCastTaunt";
        // The inner parameters are kept as one JSON text value inside the string dictionary rather
        // than as separate dictionary entries.
        data.components[0].param["param"] = "{\"actionSP\": \"1\"}";

        return data;
    }

    /// <summary>
    /// Same leader shape as castTauntLeaderData, with the same 99 sp and actionSP of 1, but the
    /// ActionOnPoint names ImpDispel; only testWhenDispelledByHero uses it.
    /// </summary>
    ChessmanData dispelLeaderData()
    {
        ChessmanData data = new ChessmanData();
        data.type = Chessman.ChessmanType.Leader;
        data.atlas = "chessman atlas 0";
        data.sprite = "head hero mage";
        data.type = Chessman.ChessmanType.Leader;
        data.sp = data.maxSp = 99;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.ChessmanAction;
        data.components[0].name = "ActionOnPoint";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["name"] = "ImpDispel";
        data.components[0].param["param"] = "{\"actionSP\": \"1\"}";

        return data;
    }
    #endregion // Helper. Utility functions
}
