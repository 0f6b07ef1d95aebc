/*
 * Checks that a Defense condition lowers combat damage to a hero unit by building small
 * battlefields, running the game until it reaches the "heroIdle" state again, and comparing hero
 * HP with the expected value. Each case builds ChessmanData with the helper builders at the
 * bottom, serializes it into the customize field of DungeonChessmanStartData, and calls
 * resetBattlefield, so no case reuses units from an earlier one. Expected HP is usually maxHp
 * minus the attacker's power plus the reduce amounts that should apply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestDefense : GamePlayTestScript {

	/// <summary>
	/// Waits for "heroIdle" before the first reset. Each case is started with StartCoroutine and
	/// yielded on, so the cases run one after another. Each startTestCaseGroup is closed by
	/// endTestCaseGroup before the next group begins.
	/// </summary>
	public override IEnumerator startTest () {

		yield return waitForState("heroIdle");

		startTestCaseGroup("Test unit combat");
		yield return StartCoroutine(testUnitCombat1());
		yield return StartCoroutine(testUnitCombat2());
		yield return StartCoroutine(testUnitCombat3());
		endTestCaseGroup();

		startTestCaseGroup("Test with shooter");
		yield return StartCoroutine(testWithShooter());
		endTestCaseGroup();

		startTestCaseGroup("Test with other components");
		yield return StartCoroutine(testWithFireball());
		endTestCaseGroup();

		startTestCaseGroup("Test protection");
		yield return StartCoroutine (testProtection1 ());
		yield return StartCoroutine (testProtection2 ());
		endTestCaseGroup();
	}

	/// <summary>
	/// Places a hero with 10/10 HP and Defense reduceAmount 1 at (2,2), and a dungeon AttackNearOne
	/// unit with power 2 next to it at (3,2). After one pass the expected hero HP is 10 - 2 + 1 =
	/// 9.
	/// </summary>
	IEnumerator testUnitCombat1() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 2)
		};

		float amount = 1;

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData(10, 10, amount).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = combatData("AttackNearOne", 2, 4, 4).toJson();
		resetBattlefield(startData);
		yield return pass("heroIdle");

		// The chessmen are fetched after the pass, so the assertion uses their current hp, maxHp
		// and power.
		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman (points [1]);
		test (c0.hp, c0.maxHp - c1.power + amount, "Should reduce damage");
	}

	/// <summary>
	/// Same layout and numbers as testUnitCombat1, with the attacker using the PenetrationAttack
	/// component, so the expected HP is again 9.
	/// </summary>
	IEnumerator testUnitCombat2() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 2)
		};

		float amount = 1;

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData(10, 10, amount).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = combatData("PenetrationAttack", 2, 4, 4).toJson();
		resetBattlefield(startData);
		yield return pass("heroIdle");

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman (points [1]);
		test (c0.hp, c0.maxHp - c1.power + amount, "Should reduce damage");
	}

	/// <summary>
	/// Same layout and numbers with a RemoteAttack attacker, so the expected HP is 9.
	/// </summary>
	IEnumerator testUnitCombat3() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 2)
		};

		float amount = 1;

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData(10, 10, amount).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = combatData("RemoteAttack", 2, 4, 4).toJson();
		resetBattlefield(startData);
		yield return pass("heroIdle");

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman (points [1]);
		test (c0.hp, c0.maxHp - c1.power + amount, "Should reduce damage");
	}

	/// <summary>
	/// Uses the RemoteAttack setup and gives the attacker a Shooter condition with reduceAmount 1.
	/// The expected HP is 10 - 2 + 1 + 1 = 10, which adds the shooter amount to the Defense amount.
	/// </summary>
	IEnumerator testWithShooter() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 2)
		};

		float amount = 1, shooterAmount = 1;

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData(10, 10, amount).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = combatData("RemoteAttack", 2, 4, 4).toJson();
		resetBattlefield(startData);
		// The chessmen are looked up right after resetBattlefield, because the Shooter condition
		// must be added to the live attacker before the pass runs.
		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman (points [1]);
		c1.cm.addCondition (shooterData(shooterAmount), null);
		yield return pass("heroIdle");
		test (c0.hp, c0.maxHp - c1.power + amount + shooterAmount, "Should reduce damage");
	}

	/// <summary>
	/// Places a lone hero with Defense reduceAmount 1 and uses a leader fireball of power 3 on that
	/// hero's own cell. The expected HP is 10 - 3 = 7, with no reduction, because the damage comes
	/// from a leader action and not from a UnitCombat component.
	/// </summary>
	IEnumerator testWithFireball() {
		Vector3 point = new Vector3(2, 2);

		float amount = 1, power = 3;

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", point, DCPlayer.Camp.Hero);
		startData[0].customize = testData(10, 10, amount).toJson();
		resetBattlefield(startData);

		List<ChessmanData> leaderHand = new List<ChessmanData>();
		leaderHand.Add(fireballLeaderData(power));
		resetHeroHand(null, leaderHand);
		var c0 = gm.bf.unitController.getChessman(point);
		yield return useLeaderSkillOn(0, point, 0);
		test(c0.hp, c0.maxHp - power, "Defense should not work with non-combat components");
	}

	/// <summary>
	/// Places a Protection unit at (2,2) and a 0-power 10/10 hero at (3,2), with dungeon attackers
	/// at (1,2) with power 10 and at (4,2) with power 3. The first pass should leave the hero at 10
	/// - 3 + 2 = 9. The second pass should leave 9 - 3 = 6, since the reduction should no longer
	/// apply.
	/// </summary>
	IEnumerator testProtection1() {
		float reduceAmount = 2;

		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(1, 2),
			new Vector3(3, 2),
			new Vector3(4, 2)
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = protectionData(reduceAmount).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = combatData("AttackNearOne", 10, 1, 1).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(0, 10, 10).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = combatData("AttackNearOne", 3, 1, 1).toJson();
		resetBattlefield(startData);

		var c2 = gm.bf.unitController.getChessman(points[2]);
		var c3 = gm.bf.unitController.getChessman (points [3]);
		yield return pass("heroIdle");
		test(c2.hp, c2.maxHp - c3.power + reduceAmount, "Defense should work");

		// The HP is saved before the second pass so that the second assertion measures only that
		// pass's damage.
		var lastHp = c2.hp;
		yield return pass("heroIdle");
		test(c2.hp, lastHp - c3.power, "Defense should expired");
	}

	/// <summary>
	/// Runs one pass with a lone Protection unit and checks nothing. The coroutine only has to
	/// finish for the group to move on.
	/// </summary>
	IEnumerator testProtection2() {
		Vector3 point = new Vector3(2, 2);

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", point, DCPlayer.Camp.Hero);
		startData[0].customize = protectionData(1).toJson();
		resetBattlefield(startData);
		yield return pass("heroIdle");
	}

	/// <summary>
	/// Sets power and originalPower to the same value. Callers supply the HP pair, and every helper
	/// here passes hp equal to maxHp.
	/// </summary>
	ChessmanData defaultData(float power, float hp, float maxHp) {
		ChessmanData result = new ChessmanData ();
		result.id = "0";
		result.type = Chessman.ChessmanType.Unit;
		result.atlas = "chessman atlas 0";
		result.sprite = "chessman 0";
		result.power = result.originalPower = power;
		result.hp = hp;
		result.maxHp = maxHp;

		return result;
	}

	/// <summary>
	/// Adds exactly one UnitCombat component, named after the combat type, whose range parameter is
	/// the string "2". All component parameters are passed as strings.
	/// </summary>
	ChessmanData combatData(string combatName, float power, float hp, float maxHp) {
		ChessmanData result = defaultData (power, hp, maxHp);

		result.components = new ChessmanComponentData[1];
		result.components [0] = new ChessmanComponentData ();
		result.components [0].type = ChessmanComponent.Type.UnitCombat;
		result.components [0].name = combatName;
		result.components[0].param = new Dictionary<string, string>();
		result.components[0].param["range"] = "2";

		return result;
	}

	/// <summary>
	/// Builds a 0-power unit carrying one Defense condition. The amount is written with ToString,
	/// so an amount of 1 is stored as "1".
	/// </summary>
	ChessmanData testData(float hp, float maxHp, float amount) {
		ChessmanData result = defaultData (0, hp, maxHp);
		result.conditions = new ConditionData[1];
		result.conditions [0] = new ConditionData ();
		result.conditions [0].name = "Defense";
		result.conditions[0].param = new Dictionary<string, string>();
		result.conditions[0].param["reduceAmount"] = amount.ToString();

		return result;
	}

	/// <summary>
	/// Builds a 1/1, 0-power unit whose only component is a BattleStart component named Protection,
	/// which carries the reduce amount.
	/// </summary>
	ChessmanData protectionData(float reduceAmount) {
		ChessmanData result = defaultData (0, 1, 1);
		result.components = new ChessmanComponentData[1];
		result.components[0] = new ChessmanComponentData();
		result.components [0].type = ChessmanComponent.Type.BattleStart;
		result.components [0].name = "Protection";
		result.components[0].param = new Dictionary<string, string>();
		result.components[0].param["reduceAmount"] = reduceAmount.ToString();

		return result;
	}

	/// <summary>
	/// Builds a leader with 99 of 99 SP whose single ChessmanAction component runs ImpFireball
	/// through ActionOnPoint.
	/// </summary>
	ChessmanData fireballLeaderData(float power) {
		ChessmanData result = new ChessmanData();
		result.type = Chessman.ChessmanType.Leader;
		result.atlas = "chessman atlas 0";
		result.sprite = "head hero mage";
		result.type = Chessman.ChessmanType.Leader;
		result.sp = result.maxSp = 99;
		result.components = new ChessmanComponentData[1];
		result.components[0] = new ChessmanComponentData ();
		result.components[0].type = ChessmanComponent.Type.ChessmanAction;
		result.components[0].name = "ActionOnPoint";
		result.components[0].param = new Dictionary<string, string>();
		result.components[0].param["name"] = "ImpFireball";
		// The action's parameters are a JSON string nested inside a string parameter. For example,
		// power 3 gives {"actionSP": "1", "power": "3"}.
		result.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\": \"" + power.ToString() + "\"}";
		return result;
	}

	/// <summary>
	/// Returns a bare ConditionData rather than ChessmanData, because testWithShooter attaches it
	/// through addCondition on a unit that already exists.
	/// </summary>
	ConditionData shooterData(float amount) {
		ConditionData result = new ConditionData ();
		result.name = "Shooter";
		result.param = new Dictionary<string, string>();
		result.param["reduceAmount"] = amount.ToString();
		return result;
	}
}
