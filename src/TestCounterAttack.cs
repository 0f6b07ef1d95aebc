/*
 * Tests the StrikeBack family of conditions. Units are placed in a row, conditions are added
 * through cm.addCondition, the turn is passed, and hp is compared with values built from each
 * unit's power. startTest waits for "heroIdle" once and runs five groups: merging, stun, plain
 * counter attacks, stealth and the one-turn variant. ConditionData objects come from three lazily
 * built fields, so repeated calls hand out the same instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestCounterAttack : GamePlayTestScript {

    public TestCounterAttack() {
		
	}

    /// <summary>
    /// Cached condition entries, created on first use and then shared by every test in this script.
    /// </summary>
    private ConditionData _counterData;
    private ConditionData _counterOneTurnData;
    private ConditionData _stunnedData;

	public override IEnumerator startTest () {
		yield return waitForState("heroIdle");
        startTestCaseGroup("Test Merge Counter Attack");
        yield return StartCoroutine(testMergeCounter1());
        endTestCaseGroup();
        startTestCaseGroup("CanCounterAttack and Stunned");
        yield return StartCoroutine(testCounterAttackAndStun());
        endTestCaseGroup();
		startTestCaseGroup("Test Counter Attack");
		yield return StartCoroutine(testCounterAttack1());
		yield return StartCoroutine(testCounterAttack2());
		endTestCaseGroup();
        startTestCaseGroup("Test stealth");
        yield return StartCoroutine(testStealth());
        endTestCaseGroup();
        startTestCaseGroup("Test strike back one turn");
        yield return StartCoroutine(testStrikeBackOneTurn());
        endTestCaseGroup();
	}

    /// <summary>
    /// The same StrikeBack instance is added three times, yet
    /// getConditions&lt;ICanCounterAttack&gt; must still report a single entry.
    /// </summary>
    private IEnumerator testMergeCounter1() {
        Vector3 p = new Vector3(2, 2);
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", p, DCPlayer.Camp.Hero);
        startData[0].customize = chessmanData("AttackNearOne", 2, 6).toJson();
        resetBattlefield(startData);
        Chessman c = gm.bf.unitController.getChessman(p);
        c.cm.addCondition(getCounterData(), null);
        c.cm.addCondition(getCounterData(), null);
        c.cm.addCondition(getCounterData(), null);
        test(c.cm.getConditions<ICanCounterAttack>().Count, 1, "Can counter attack condition should be merged into one");
        yield return null;
    }

    /// <summary>
    /// Both units have power 2 and 6 HP; the Hero unit has StrikeBack and Stunned. After the pass,
    /// the Hero is expected to drop from 6 to 4 from one enemy hit while the enemy stays at 6, so
    /// the stun must stop both its attack and its counter.
    /// </summary>
    private IEnumerator testCounterAttackAndStun() {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chessmanData("AttackNearOne", 2, 6).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = chessmanData("AttackNearOne", 2, 6).toJson();
        resetBattlefield(startData);
        Chessman c1 = gm.bf.unitController.getChessman(points[0]);
        Chessman c2 = gm.bf.unitController.getChessman(points[1]);
        float h1 = c1.hp;
        float h2 = c2.hp;
        c1.cm.addCondition(getCounterData(), null);
        c1.cm.addCondition(getStunnedData(), null);
        yield return pass("heroIdle");
        test(c1.hp, h1 - c2.power, "Chessman 1 should be attacked by Chessman 2 once");
        test(c2.hp, h2, "Chessman 2 should have full hp since Chessman 1 cannot attack nor counter attack");
    }

	/// <summary>
	/// Power 2 and 6 HP each, with StrikeBack on the Hero unit only. After the pass, the Hero
	/// should be at 6 - 2 = 4 and the Dungeon unit at 6 - 2 * 2 = 2: one normal hit plus one
	/// counter.
	/// </summary>
	private IEnumerator testCounterAttack1() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chessmanData("AttackNearOne", 2, 6).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = chessmanData("AttackNearOne", 2, 6).toJson();
		resetBattlefield(startData);
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		float h1 = c1.hp;
		float h2 = c2.hp;
		c1.cm.addCondition(getCounterData(), null);
		yield return pass("heroIdle");
		test(c1.hp, h1 - c2.power, "Chessman 1 should be attacked only once");
		test(c2.hp, h2 - c1.power * 2, "Chessman 2 should be attacked twice: normal attack and counter attack");
		yield return null;
	}

	/// <summary>
	/// Four PenetrationAttack units in a row, all power 1 and all with StrikeBack: Hero units at x
	/// 0 and 1 with 6 HP, Dungeon units at x 3 and 4 with 10 HP. Each unit is expected to take 3
	/// hits from each of the two enemies, so Hero units go to 6 - (3 + 3) = 0 and Dungeon units to
	/// 10 - 6 = 4.
	/// </summary>
	private IEnumerator testCounterAttack2() {
		Vector3[] points = new Vector3[] {
			new Vector3(0, 2),
			new Vector3(1, 2),
			new Vector3(3, 2),
			new Vector3(4, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[4];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chessmanData("PenetrationAttack", 1, 6).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = chessmanData("PenetrationAttack", 1, 6).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = chessmanData("PenetrationAttack", 1, 10).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = chessmanData("PenetrationAttack", 1, 10).toJson();
		resetBattlefield(startData);
		Chessman[] c = new Chessman[4];
		float[] h = new float[4];
		// Starting hp is saved before the pass, so each check measures only the damage dealt
		// during it.
		for (int i = 0; i < points.Length; i++) {
			c[i] = gm.bf.unitController.getChessman(points[i]);
			c[i].cm.addCondition(getCounterData(), null);
			h[i] = c[i].hp;
		}
		yield return pass("heroIdle");
		test(c[0].hp, h[0] - (c[2].power * 3 + c[3].power * 3), "Chessman 1 should attack by Chessman 3 and 4 three times");
		test(c[1].hp, h[1] - (c[2].power * 3 + c[3].power * 3), "Chessman 2 should attack by Chessman 3 and 4 three times");
		test(c[2].hp, h[2] - (c[0].power * 3 + c[1].power * 3), "Chessman 3 should attack by Chessman 1 and 2 three times");
		test(c[3].hp, h[3] - (c[0].power * 3 + c[1].power * 3), "Chessman 4 should attack by Chessman 1 and 2 three times");
		yield return null;
	}

    /// <summary>
    /// The Hero unit has Stealth and the Dungeon unit has StrikeBack. The Hero is expected to end
    /// at 6 - 2 * 2 = 2, so Stealth must not stop the counter. maxHp serves as the start value
    /// because both units begin at full HP.
    /// </summary>
    private IEnumerator testStealth() {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        startData[0].customize = chessmanData("AttackNearOne", 2, 6).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        startData[1].customize = chessmanData("AttackNearOne", 2, 6).toJson();
        resetBattlefield(startData);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        ConditionData stealthData = new ConditionData();
        stealthData.name = "Stealth";
        c0.cm.addCondition(stealthData, null);
        c1.cm.addCondition(getCounterData(), null);
        yield return pass("heroIdle");
        test(c0.hp, c0.maxHp - c1.power * 2, "Should strike back to stealth");
    }

    /// <summary>
    /// The Dungeon unit at (2,2) and the Hero unit at (3,2) both have 20 HP and power 2, and the
    /// Hero gets StrikeBackOneTurn. After the first pass, the Dungeon unit should lose 4 (one hit
    /// plus one counter) and the condition should be gone; a null list and an empty list are both
    /// accepted.
    /// </summary>
    private IEnumerator testStrikeBackOneTurn() {
        Vector3[] points = new Vector3[] {
            new Vector3(2, 2),
            new Vector3(3, 2)
        };
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
        startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
        startData[0].customize = chessmanData("AttackNearOne", 2, 20).toJson();
        startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
        startData[1].customize = chessmanData("AttackNearOne", 2, 20).toJson();
        resetBattlefield(startData);
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        float oldHp = c0.hp;
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
        c1.cm.addCondition(getCounterOneTurnData(), null);
        test(c1.cm.getConditions<ICanCounterAttack>() != null && c1.cm.getConditions<ICanCounterAttack>().Count == 1, true, "Chessman 1 should be added StrikeBackOneTurn");
        yield return pass("heroIdle");
        test(c0.hp, oldHp - c1.power - c1.power, "Chessman 0 should be striked back by Chessman 1");
        test(c1.cm.getConditions<ICanCounterAttack>() == null || c1.cm.getConditions<ICanCounterAttack>().Count == 0, true, "Chessman 1 should be removed StrikeBackOneTurn");
        // Re-reading hp here makes the second check measure only the next pass, which should cost
        // exactly one hit of 2.
        oldHp = c0.hp;
        yield return pass("heroIdle");
        test(c0.hp, oldHp - c1.power, "Chessman 0 shouldn't be striked back by Chessman 1");
    }

	/// <summary>
	/// A unit gets a combat component only when power &gt; 0; with power 0, components stays unset.
	/// sp and maxSp are always 0. A PenetrationAttack unit also gets range "4" and effect
	/// "lightning" as params.
	/// </summary>
	private ChessmanData chessmanData(string combat = "AttackNearOne", float power = 2, float hp = 6) {
		ChessmanData r = new ChessmanData();
		r.id = "0";
		r.atlas = "chessman atlas 0";
		r.sprite = "chessman 0";
		r.power = r.originalPower = power;
		r.hp = r.maxHp = hp;
		r.sp = r.maxSp = 0;
		r.type = Chessman.ChessmanType.Unit;
		if (power > 0) {
			r.components = new ChessmanComponentData[1];
			r.components[0] = new ChessmanComponentData();
			r.components[0].type = ChessmanComponent.Type.UnitCombat;
			r.components[0].name = combat;
			if (r.components[0].name == "PenetrationAttack") {
				r.components[0].param = new Dictionary<string, string>();
				r.components[0].param["range"] = "4";
				r.components[0].param["effect"] = "lightning";
			}
		}
		return r;
	}

	/// <summary>
	/// Returns the shared StrikeBack entry, creating it only once; testMergeCounter1 adds this same
	/// object repeatedly.
	/// </summary>
	private ConditionData getCounterData() {
		if (_counterData == null) {
			_counterData = new ConditionData();
			_counterData.name = "StrikeBack";
		}
		return _counterData;
	}

    /// <summary>
    /// Shared StrikeBackOneTurn entry, built on first request.
    /// </summary>
    private ConditionData getCounterOneTurnData() {
        if (_counterOneTurnData == null) {
            _counterOneTurnData = new ConditionData();
            _counterOneTurnData.name = "StrikeBackOneTurn";
        }
        return _counterOneTurnData;
    }

    /// <summary>
    /// Shared Stunned entry, built on first request and reused by testCounterAttackAndStun.
    /// </summary>
    private ConditionData getStunnedData() {
        if (_stunnedData == null) {
            _stunnedData = new ConditionData();
            _stunnedData.name = "Stunned";
        }
        return _stunnedData;
    }
}
