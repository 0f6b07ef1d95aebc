/*
 * Runs gameplay tests of the PincerAttack reaction, which pincerAttackChessmanData gives a
 * hero-side piece as a DidTakeDamage component with its own power. startTest chains the case
 * coroutines inside named groups. Each case builds a start-data array and passes it to
 * resetBattlefield. It then looks up the pieces it checks by grid point, adds any conditions,
 * yields on pass("heroIdle") and compares hit points with test. Expected values are written as
 * maxHp minus attacker power and pincer power terms, so changing a power in the setup changes the
 * expectation with it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestPincerAttack : GamePlayTestScript {
	
	public TestPincerAttack() {}

	/// <summary>
	/// Waits once for "heroIdle" before any case. Each case is started with StartCoroutine and
	/// yielded on, so it begins only after the previous case, including its pass("heroIdle"), has
	/// finished.
	/// </summary>
	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");

		startTestCaseGroup ("Test attacking enemies");
		yield return StartCoroutine(testNormalAttacking());
		yield return StartCoroutine(testAttackingWithStrikeBack());
		yield return StartCoroutine(testAttackingWithDualStrike());
		yield return StartCoroutine(testEnemyAttack());
		endTestCaseGroup ();

        startTestCaseGroup("Test attacking friends");
        yield return StartCoroutine(testAttackingWithChaos());
        endTestCaseGroup();

        startTestCaseGroup("Test attacking with diffusion");
        yield return StartCoroutine(testAttackingWithDiffusion());
        endTestCaseGroup();

        startTestCaseGroup("Test attacking with penetration attack");
        yield return StartCoroutine(testAttackingWithPenetrationAttack1());
        yield return StartCoroutine(testAttackingWithPenetrationAttack2());
        endTestCaseGroup();

        startTestCaseGroup("Test with stunned");
        yield return StartCoroutine(testWithStunned());
        endTestCaseGroup();
	}

	/// <summary>
	/// Heroes at (1,2) and (3,2) flank the dungeon piece at (2,2). Only the hero at (1,2) has power
	/// (2); the pincer hero at (3,2) has power 0 and pincer power 2.
	/// </summary>
	private IEnumerator testNormalAttacking() {
		var points = new Vector3[] { 
			new Vector3(1, 2), // (0) chessman
			new Vector3(2, 2), // (1) chessman
			new Vector3(3, 2), // (2) chessman
		};
		var power = 2f;

		var startData = new DungeonChessmanStartData[3];

		startData[0] = new DungeonChessmanStartData(
			"0", points[0], DCPlayer.Camp.Hero
			);
		startData[0].customize = defaultData(2, 10, 10, "AttackNearOne").toJson();

		startData[1] = new DungeonChessmanStartData(
			"0", points[1], DCPlayer.Camp.Dungeon
			);
		startData[1].customize = defaultData(0, 10, 10, "AttackNearOne").toJson();

		startData[2] = new DungeonChessmanStartData(
			"0", points[2], DCPlayer.Camp.Hero
			);
		// Giving the pincer piece power 0 keeps its own AttackNearOne out of the expected sum, so
		// its damage appears only as the pincer power term.
		startData[2].customize = pincerAttackChessmanData(0, 10, 10, power).toJson();

		resetBattlefield(startData);

		// In this case c1 is the attacking hero at points[0] and c2 is the dungeon piece at
		// points[1]. The other cases use c0 and c1 for these two pieces.
		var c1 = gm.bf.unitController.getChessman(points[0]);
		var c2 = gm.bf.unitController.getChessman(points[1]);

		yield return pass ("heroIdle");

		// Expected hp of the middle piece is 10 - 2 - 2 = 6: one hit from c1 plus one pincer
		// strike.
		test(c2.hp, c2.maxHp - c1.power - power, "Chessman 2 should be pincer attacked");
	}

	/// <summary>
	/// The camps are reversed here: a dungeon piece at (1,2) with power 2 faces the hero at (2,2),
	/// which stands next to the pincer hero at (3,2).
	/// </summary>
	private IEnumerator testEnemyAttack() {
		var points = new Vector3[] { 
			new Vector3(1, 2), // (0) chessman
			new Vector3(2, 2), // (1) chessman
			new Vector3(3, 2), // (2) chessman
		};
		var power = 2f;

		var startData = new DungeonChessmanStartData[3];

		startData[0] = new DungeonChessmanStartData(
			"0", points[0], DCPlayer.Camp.Dungeon
			);
		startData[0].customize = defaultData(2, 10, 10, "AttackNearOne").toJson();

		startData[1] = new DungeonChessmanStartData(
			"0", points[1], DCPlayer.Camp.Hero
			);
		startData[1].customize = defaultData(0, 10, 10, "AttackNearOne").toJson();

		startData[2] = new DungeonChessmanStartData(
			"0", points[2], DCPlayer.Camp.Hero
			);
		startData[2].customize = pincerAttackChessmanData(0, 10, 10, power).toJson();

		resetBattlefield(startData);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);

		yield return pass ("heroIdle");

		// Expected hp is 10 - 2 = 8, with no pincer term, when the damaged piece is on the pincer
		// piece's own camp and the hit comes from the dungeon side.
		test (c1.hp, c1.maxHp - c0.power, "Enemy attacking should not trigger pincer attack");
	}

	/// <summary>
	/// The order of startData differs from the order of points. Index 0 is the dungeon piece at
	/// (2,2) and index 1 is the hero at (1,2), so c0 (points[0]) is the hero and c1 the dungeon
	/// piece; both have power 2.
	/// </summary>
	private IEnumerator testAttackingWithStrikeBack() {
		var points = new Vector3[] { 
			new Vector3(1, 2), // (0) chessman
			new Vector3(2, 2), // (1) chessman
			new Vector3(3, 2), // (2) chessman
		};
		var power = 2f;

		var startData = new DungeonChessmanStartData[3];

		startData[0] = new DungeonChessmanStartData(
			"0", points[1], DCPlayer.Camp.Dungeon
			);
		startData[0].customize = defaultData(2, 10, 10, "AttackNearOne").toJson();

		startData[1] = new DungeonChessmanStartData(
			"0", points[0], DCPlayer.Camp.Hero
			);
		startData[1].customize = defaultData(2, 10, 10, "AttackNearOne").toJson();

		startData[2] = new DungeonChessmanStartData(
			"0", points[2], DCPlayer.Camp.Hero
			);
		startData[2].customize = pincerAttackChessmanData(0, 10, 10, power).toJson();

		resetBattlefield(startData);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);
		// StrikeBack and Taunt are added to the live hero after resetBattlefield, not through its
		// start data.
		c0.cm.addCondition(strikeBackData(), null);
		c0.cm.addCondition(tauntData(), null);

		yield return pass ("heroIdle");

		// Expected hp is 10 - 2 - 2 - 2 - 2 = 2: two hits of c0.power, each matched by its own
		// pincer strike.
		test(c1.hp, c1.maxHp - c0.power - c0.power - power - power, "Chessman 2 should be striked back and pincer attacked");
	}

	private IEnumerator testAttackingWithDualStrike() {
		var points = new Vector3[] { 
			new Vector3(1, 2), // (0) chessman
			new Vector3(2, 2), // (1) chessman
			new Vector3(3, 2), // (2) chessman
		};
		var power = 2f;

		var startData = new DungeonChessmanStartData[3];

		startData[0] = new DungeonChessmanStartData(
			"0", points[0], DCPlayer.Camp.Hero
			);
		startData[0].customize = defaultData(2, 10, 10, "AttackNearOne").toJson();

		startData[1] = new DungeonChessmanStartData(
			"0", points[1], DCPlayer.Camp.Dungeon
			);
		startData[1].customize = defaultData(0, 10, 10, "AttackNearOne").toJson();

		startData[2] = new DungeonChessmanStartData(
			"0", points[2], DCPlayer.Camp.Hero
			);
		startData[2].customize = pincerAttackChessmanData(0, 10, 10, power).toJson();

		resetBattlefield(startData);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);
		// DualStrike on the attacking hero is the only difference from testNormalAttacking.
		c0.cm.addCondition(dualStrikeData(), null);

		yield return pass ("heroIdle");

		// Expected hp is 10 - 2*2 - 2*2 = 2. Each of the two strikes brings its own pincer strike.
		test(c1.hp, c1.maxHp - (c0.power) * 2 - power * 2, "Chessman 2 should be dual striked and pincer attacked");
	}

    /// <summary>
    /// All three pieces are on the hero camp, and the attacker gets Chaos.
    /// </summary>
    private IEnumerator testAttackingWithChaos() {
        var points = new Vector3[] { 
			new Vector3(1, 2), // (0) chessman
			new Vector3(2, 2), // (1) chessman
			new Vector3(3, 2), // (2) chessman
		};
        var power = 2f;

        var startData = new DungeonChessmanStartData[3];

        startData[0] = new DungeonChessmanStartData(
            "0", points[0], DCPlayer.Camp.Hero
            );
        startData[0].customize = defaultData(2, 10, 10, "AttackNearOne").toJson();

        startData[1] = new DungeonChessmanStartData(
            "0", points[1], DCPlayer.Camp.Hero
            );
        startData[1].customize = defaultData(0, 10, 10, "AttackNearOne").toJson();

        startData[2] = new DungeonChessmanStartData(
            "0", points[2], DCPlayer.Camp.Hero
            );
        startData[2].customize = pincerAttackChessmanData(0, 10, 10, power).toJson();

        resetBattlefield(startData);

        var c0 = gm.bf.unitController.getChessman(points[0]);
        var c1 = gm.bf.unitController.getChessman(points[1]);
        c0.cm.addCondition(chaosData(), null);

        yield return pass ("heroIdle");

        // Expected hp is 10 - 2 - 2 = 6 for the middle hero, so the pincer strike is still
        // expected when the damaged piece is on the pincer piece's own camp and the attacker has
        // Chaos.
        test(c1.hp, c1.maxHp - c0.power - power, "Chessman 2 should be pincer attacked");
    }

    /// <summary>
    /// Two extra dungeon pieces at (3,1) and (3,3) stand next to the pincer hero at (3,2) but not
    /// next to the attacker at (1,2).
    /// </summary>
    private IEnumerator testAttackingWithDiffusion() {
        var points = new Vector3[] { 
			new Vector3(1, 2), // (0) chessman
			new Vector3(2, 2), // (1) chessman
			new Vector3(3, 2), // (2) chessman
            new Vector3(3, 1), // (3) chessman
            new Vector3(3, 3), // (4) chessman
		};
        var power = 2f;
        // Diffusion power 1 differs from the pincer power 2, so the checks can tell diffused
        // damage from pincer damage.
        var diffusionPower = 1f;

        var startData = new DungeonChessmanStartData[5];

        startData[0] = new DungeonChessmanStartData(
            "0", points[0], DCPlayer.Camp.Hero
            );
        startData[0].customize = defaultData(2, 10, 10, "AttackNearOne").toJson();

        startData[1] = new DungeonChessmanStartData(
            "0", points[1], DCPlayer.Camp.Dungeon
            );
        startData[1].customize = defaultData(0, 10, 10, "AttackNearOne").toJson();

        startData[2] = new DungeonChessmanStartData(
            "0", points[2], DCPlayer.Camp.Hero
            );
        startData[2].customize = pincerAttackChessmanData(0, 10, 10, power).toJson();

        startData[3] = new DungeonChessmanStartData(
            "0", points[3], DCPlayer.Camp.Dungeon
            );
        startData[3].customize = defaultData(0, 10, 10, "AttackNearOne").toJson();

        startData[4] = new DungeonChessmanStartData(
            "0", points[4], DCPlayer.Camp.Dungeon
            );
        startData[4].customize = defaultData(0, 10, 10, "AttackNearOne").toJson();

        resetBattlefield(startData);

        var c0 = gm.bf.unitController.getChessman(points[0]);
        var c1 = gm.bf.unitController.getChessman(points[1]);
        c0.cm.addCondition(diffusionData(diffusionPower), null);
        var c3 = gm.bf.unitController.getChessman(points[3]);
        var c4 = gm.bf.unitController.getChessman(points[4]);

        yield return pass ("heroIdle");

        // With Diffusion on c0, c1 expects 10 - 2 - 2 = 6. c3 and c4 each expect 10 - 1 = 9:
        // diffused damage with no pincer term.
        test(c1.hp, c1.maxHp - c0.power - power, "Chessman 2 should be pincer attacked");
        test(c3.hp, c3.maxHp - diffusionPower, "Chessman 3 should be diffused but not be pincer attacked");
        test(c4.hp, c4.maxHp - diffusionPower, "Chessman 4 should be diffused but not be pincer attacked");
    }

    /// <summary>
    /// The attacker uses PenetrationAttack with range "4", set in defaultData, along row 2 through
    /// the dungeon pieces at (2,2), (3,2) and (4,2). The single pincer hero stands at (3,1).
    /// </summary>
    private IEnumerator testAttackingWithPenetrationAttack1() {
        var points = new Vector3[] { 
			new Vector3(1, 2), // (0) chessman
			new Vector3(2, 2), // (1) chessman
			new Vector3(3, 2), // (2) chessman
            new Vector3(4, 2), // (3) chessman
            new Vector3(3, 1), // (4) chessman
		};
        var power = 2f;

        var startData = new DungeonChessmanStartData[5];

        startData[0] = new DungeonChessmanStartData(
            "0", points[0], DCPlayer.Camp.Hero
            );
        startData[0].customize = defaultData(2, 10, 10, "PenetrationAttack").toJson();

        startData[1] = new DungeonChessmanStartData(
            "0", points[1], DCPlayer.Camp.Dungeon
            );
        startData[1].customize = defaultData(0, 10, 10, "AttackNearOne").toJson();

        startData[2] = new DungeonChessmanStartData(
            "0", points[2], DCPlayer.Camp.Dungeon
            );
        startData[2].customize = defaultData(0, 10, 10, "AttackNearOne").toJson();

        startData[3] = new DungeonChessmanStartData(
            "0", points[3], DCPlayer.Camp.Dungeon
            );
        startData[3].customize = defaultData(0, 10, 10, "AttackNearOne").toJson();

        startData[4] = new DungeonChessmanStartData(
            "0", points[4], DCPlayer.Camp.Hero
            );
        startData[4].customize = pincerAttackChessmanData(0, 10, 10, power).toJson();

        resetBattlefield(startData);

        var c0 = gm.bf.unitController.getChessman(points[0]);
        var c1 = gm.bf.unitController.getChessman(points[1]);
        var c2 = gm.bf.unitController.getChessman(points[2]);
        var c3 = gm.bf.unitController.getChessman(points[3]);

        yield return pass ("heroIdle");

        // Each of the three pierced pieces expects 10 - 2 - 2 = 6: one penetration hit and one
        // pincer strike apiece.
        test(c1.hp, c1.maxHp - c0.power - power, "Chessman 2 should be pincer attacked");
        test(c2.hp, c2.maxHp - c0.power - power, "Chessman 3 should be pincer attacked");
        test(c3.hp, c3.maxHp - c0.power - power, "Chessman 4 should be pincer attacked");
    }

    /// <summary>
    /// Hit points are 50 here, and two pincer heroes stand at (2,1) and (4,1), below the ends of
    /// the pierced row at (2,2) and (4,2).
    /// </summary>
    private IEnumerator testAttackingWithPenetrationAttack2() {
        var points = new Vector3[] { 
			new Vector3(1, 2), // (0) chessman
			new Vector3(2, 2), // (1) chessman
			new Vector3(3, 2), // (2) chessman
            new Vector3(4, 2), // (3) chessman
            new Vector3(2, 1), // (4) chessman
            new Vector3(4, 1), // (5) chessman
		};
        var power = 2f;

        var startData = new DungeonChessmanStartData[6];

        startData[0] = new DungeonChessmanStartData(
            "0", points[0], DCPlayer.Camp.Hero
            );
        startData[0].customize = defaultData(2, 50, 50, "PenetrationAttack").toJson();

        startData[1] = new DungeonChessmanStartData(
            "0", points[1], DCPlayer.Camp.Dungeon
            );
        startData[1].customize = defaultData(0, 50, 50, "AttackNearOne").toJson();

        startData[2] = new DungeonChessmanStartData(
            "0", points[2], DCPlayer.Camp.Dungeon
            );
        startData[2].customize = defaultData(0, 50, 50, "AttackNearOne").toJson();

        startData[3] = new DungeonChessmanStartData(
            "0", points[3], DCPlayer.Camp.Dungeon
            );
        startData[3].customize = defaultData(0, 50, 50, "AttackNearOne").toJson();

        startData[4] = new DungeonChessmanStartData(
            "0", points[4], DCPlayer.Camp.Hero
            );
        startData[4].customize = pincerAttackChessmanData(0, 50, 50, power).toJson();

        startData[5] = new DungeonChessmanStartData(
            "0", points[5], DCPlayer.Camp.Hero
            );
        startData[5].customize = pincerAttackChessmanData(0, 50, 50, power).toJson();

        resetBattlefield(startData);

        var c0 = gm.bf.unitController.getChessman(points[0]);
        var c1 = gm.bf.unitController.getChessman(points[1]);
        var c2 = gm.bf.unitController.getChessman(points[2]);
        var c3 = gm.bf.unitController.getChessman(points[3]);

        yield return pass ("heroIdle");

        // c1 at (2,2) and c3 at (4,2) each expect 50 - 2 - 2 = 46. c2 at (3,2) expects 50 - 2 - 2
        // - 2 = 44, the only piece with two pincer terms.
        test(c1.hp, c1.maxHp - c0.power - power, "Chessman 2 should be pincer attacked twice");
        test(c2.hp, c2.maxHp - c0.power - power - power, "Chessman 3 should be pincer attacked twice");
        test(c3.hp, c3.maxHp - c0.power - power, "Chessman 4 should be pincer attacked twice");
    }

    /// <summary>
    /// c2 is the pincer hero at (3,2), and it is Stunned before the round runs.
    /// </summary>
    private IEnumerator testWithStunned() {
        var points = new Vector3[] { 
			new Vector3(1, 2), // (0) chessman
			new Vector3(2, 2), // (1) chessman
			new Vector3(3, 2), // (2) chessman
		};
        var power = 2f;

        var startData = new DungeonChessmanStartData[3];

        startData[0] = new DungeonChessmanStartData(
            "0", points[0], DCPlayer.Camp.Hero
            );
        startData[0].customize = defaultData(2, 10, 10, "AttackNearOne").toJson();

        startData[1] = new DungeonChessmanStartData(
            "0", points[1], DCPlayer.Camp.Dungeon
            );
        startData[1].customize = defaultData(0, 10, 10, "AttackNearOne").toJson();

        startData[2] = new DungeonChessmanStartData(
            "0", points[2], DCPlayer.Camp.Hero
            );
        startData[2].customize = pincerAttackChessmanData(0, 10, 10, power).toJson();

        resetBattlefield(startData);

        var c0 = gm.bf.unitController.getChessman(points[0]);
        var c1 = gm.bf.unitController.getChessman(points[1]);
        var c2 = gm.bf.unitController.getChessman(points[2]);

        c2.cm.addCondition(stunnedData(), null);

        yield return pass ("heroIdle");

        // Expected hp is 10 - 2 - 2 = 6, so the stun on the pincer piece leaves its pincer term in
        // the expectation.
        test(c1.hp, c1.maxHp - c0.power - power, "Chessman 2 should be pincer attacked");
    }

	/// <summary>
	/// Builds a unit whose only component is UnitCombat named combatName, with power and
	/// originalPower set to the same value. Every test passes equal hp and maxHp, so pieces start
	/// at full health.
	/// </summary>
	private ChessmanData defaultData(float power, float hp, float maxHp, string combatName) {
		var	data = new ChessmanData();

		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;

		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";

		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;

		data.components = new ChessmanComponentData[1];

		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.UnitCombat;
		data.components[0].name = combatName;

        // Only the "PenetrationAttack" name gets a param dictionary, holding range "4". Other
        // names leave param unassigned.
        if (combatName == "PenetrationAttack") {
            data.components[0].param = new Dictionary<string, string>();
            data.components[0].param["range"] = "4";
        }

		return data;
	}

    /// <summary>
    /// Builds the same base unit as defaultData with AttackNearOne as its combat component. It adds
    /// a second, DidTakeDamage component named PincerAttack whose "power" param is attackingPower
    /// as text.
    /// </summary>
    private ChessmanData pincerAttackChessmanData(float power, float hp, float maxHp, float attackingPower) {
        var data = new ChessmanData();

        data.id = "0";
        data.type = Chessman.ChessmanType.Unit;

        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";

        data.power = data.originalPower = power;
        data.hp = hp;
        data.maxHp = maxHp;

        data.components = new ChessmanComponentData[2];

        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.UnitCombat;
        data.components[0].name = "AttackNearOne";

        data.components[1] = new ChessmanComponentData();
        data.components[1].type = ChessmanComponent.Type.DidTakeDamage;
        data.components[1].name = "PincerAttack";
        data.components[1].param = new Dictionary<string, string>();
        // float.ToString uses the current culture: 2f gives "2", but a fractional power could be
        // written with a comma under some cultures.
        data.components[1].param["power"] = attackingPower.ToString();

        return data;
    }

    /// <summary>
    /// StrikeBack, Taunt, DualStrike, Chaos and Stunned are built from a name alone, with no param.
    /// </summary>
    private ConditionData strikeBackData() {
        return new ConditionData() { name = "StrikeBack" };
    }

    private ConditionData tauntData() {
        return new ConditionData() { name = "Taunt" };
    }

    private ConditionData dualStrikeData() {
        return new ConditionData() { name = "DualStrike" };
    }

    private ConditionData chaosData() {
        return new ConditionData() { name = "Chaos" };
    }

    private ConditionData stunnedData() {
        return new ConditionData() { name = "Stunned" };
    }

    /// <summary>
    /// Diffusion carries its damage as the "diffusionPower" param string, formatted with the same
    /// culture-dependent ToString as the pincer power. Dictionary.Add throws on a duplicate key,
    /// but the key goes into a fresh dictionary.
    /// </summary>
    private ConditionData diffusionData(float diffusionPower) {
        var data = new ConditionData();
        data.name = "Diffusion";
        data.param = new Dictionary<string, string>();
        data.param.Add("diffusionPower", diffusionPower.ToString());

        return data;
    }
}
