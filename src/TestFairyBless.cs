/*
 * Runs a scripted gameplay check of the fairy bless leader skill as a chain of coroutines.
 * startTest waits for the heroIdle state, then runs five scenarios in three named groups. Each
 * scenario first rebuilds the board with resetBattlefield and the hero hand with resetHeroHand. It
 * then records the HP and power of the units it placed, casts the leader skill at the first point,
 * and compares the new values with expected ones through test. The helpers at the end build unit
 * and leader data, and each scenario's amount and additionPower reach the skill only through the
 * JSON string built in fairyBlessLeaderData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestFairyBless: GamePlayTestScript {

	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test with friends");
		// Each scenario is awaited through StartCoroutine, so the next one cannot rebuild the
		// board until the previous one has finished its final pass.
		yield return StartCoroutine(testWithFriends1());
		yield return StartCoroutine(testWithFriends2());
		yield return StartCoroutine(testWithFriends3());
		endTestCaseGroup();

		startTestCaseGroup("Test with enemies");
		yield return StartCoroutine(testWithEnemies());
		endTestCaseGroup();

		startTestCaseGroup("Test with mascots");
		yield return StartCoroutine(testWithMascots());
		endTestCaseGroup();
	}

	/// <summary>
	/// Three hero units stand in a column with HP 1, 2 and 3 out of a maximum of 4. With amount 1
	/// none of them reaches the cap, so each is expected to gain exactly 1 HP and 1 power. For
	/// example, the unit at (0, 1) should go from 2 to 3 HP and from 1 to 2 power. Only points[0]
	/// is targeted, yet all three units are checked, so the skill is expected to reach every allied
	/// unit.
	/// </summary>
	IEnumerator testWithFriends1() {
		Vector3[] points = {
			new Vector3(0f, 0f),
			new Vector3(0f, 1f),
			new Vector3(0f, 2f)
		};
		float amount = 1f;
		float additionPower = 1f;
		var startData = new DungeonChessmanStartData[3];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(
			0f, // Power
			1f, // HP
			4f // Max HP
		).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData(
			1f, // Power
			2f, // HP
			4f // Max HP
		).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(
			3f, // Power
			3f, // HP
			4f // Max HP
		).toJson();
		resetBattlefield(startData);

		var heroHand = new List<ChessmanData>();
		heroHand.Add(fairyBlessLeaderData(amount, additionPower));
		resetHeroHand(null, heroHand);

		// The assertions read c0, c1 and c2 again after the cast, so their starting HP and power
		// are kept in locals here for comparison.
		var c0 = gm.bf.unitController.getChessman(points[0]);
		var oldHp0 = c0.hp;
		var oldPower0 = c0.power;
		var c1 = gm.bf.unitController.getChessman(points[1]);
		var oldHp1 = c1.hp;
		var oldPower1 = c1.power;
		var c2 = gm.bf.unitController.getChessman(points[2]);
		var oldHp2 = c2.hp;
		var oldPower2 = c2.power;

		yield return pass("heroIdle");

		// The leader data is the only entry put into the hero hand above, and the skill is aimed
		// at the unit on points[0].
		yield return useLeaderSkillOn(0, points[0], 0);
		test(c0.hp, oldHp0 + amount, "Chessman 1 should be added HP");
		test(c0.power, oldPower0 + additionPower, "Chessman 1 should be added power");
		test(c1.hp, oldHp1 + amount, "Chessman 2 should be added HP");
		test(c1.power, oldPower1 + additionPower, "Chessman 2 should be added power");
		test(c2.hp, oldHp2 + amount, "Chessman 3 should be added HP");
		test(c2.power, oldPower2 + additionPower, "Chessman 3 should be added power");

		yield return pass("heroIdle");
	}

	/// <summary>
	/// A single hero unit has HP 1 out of 4 and receives amount 5. Since 1 + 5 = 6 would exceed the
	/// maximum, HP is expected to stop at maxHp 4, while power still rises from 2 to 3.
	/// </summary>
	IEnumerator testWithFriends2() {
		Vector3[] points = {
			new Vector3(0f, 0f),
		};

		float amount = 5f;
		float additionPower = 1f;
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(
			2f, // Power
			1f, // HP
			4f // Max HP
		).toJson();
		resetBattlefield(startData);

		var heroHand = new List<ChessmanData>();
		heroHand.Add(fairyBlessLeaderData(amount, additionPower));
		resetHeroHand(null, heroHand);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var oldPower0 = c0.power;
		
		yield return pass("heroIdle");

		yield return useLeaderSkillOn(0, points[0], 0);
		// The expected value is compared against maxHp itself rather than oldHp + amount, so it
		// expresses the cap.
		test(c0.hp, c0.maxHp, "Chessman should be added HP and HP is equal to max HP");
		test(c0.power, oldPower0 + additionPower, "Chessman should be added power");

		yield return pass("heroIdle");
	}

	/// <summary>
	/// The unit is already at full HP (4 of 4). Adding amount 1 would give 5, so HP is expected to
	/// stay at 4. Power is still expected to go from 2 to 3, so a full-HP target must not block the
	/// power bonus.
	/// </summary>
	IEnumerator testWithFriends3() {
		Vector3[] points = {
			new Vector3(0f, 0f),
		};

		float amount = 1f;
		float additionPower = 1f;
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(
			2f, // Power
			4f, // HP
			4f // Max HP
		).toJson();
		resetBattlefield(startData);

		var heroHand = new List<ChessmanData>();
		heroHand.Add(fairyBlessLeaderData(amount, additionPower));
		resetHeroHand(null, heroHand);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var oldPower0 = c0.power;
		
		yield return pass("heroIdle");
		
		yield return useLeaderSkillOn(0, points[0], 0);
		test(c0.hp, c0.maxHp, "Chessman's HP shouldn't be larger than max HP");
		test(c0.power, oldPower0 + additionPower, "Chessman should be added power");
		
		yield return pass("heroIdle");
	}

	/// <summary>
	/// This uses the same layout and numbers as testWithFriends1, but every unit belongs to
	/// Camp.Dungeon. All six values are expected to be unchanged after the cast, including those of
	/// the targeted unit.
	/// </summary>
	IEnumerator testWithEnemies() {
		Vector3[] points = {
			new Vector3(0f, 0f),
			new Vector3(0f, 1f),
			new Vector3(0f, 2f)
		};
		float amount = 1f;
		float additionPower = 1f;
		var startData = new DungeonChessmanStartData[3];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(
			0f, // Power
			1f, // HP
			4f // Max HP
			).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(
			1f, // Power
			2f, // HP
			4f // Max HP
			).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(
			3f, // Power
			3f, // HP
			4f // Max HP
			).toJson();
		resetBattlefield(startData);

		var heroHand = new List<ChessmanData>();
		heroHand.Add(fairyBlessLeaderData(amount, additionPower));
		resetHeroHand(null, heroHand);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var oldHp0 = c0.hp;
		var oldPower0 = c0.power;
		var c1 = gm.bf.unitController.getChessman(points[1]);
		var oldHp1 = c1.hp;
		var oldPower1 = c1.power;
		var c2 = gm.bf.unitController.getChessman(points[2]);
		var oldHp2 = c2.hp;
		var oldPower2 = c2.power;

		yield return pass("heroIdle");

		yield return useLeaderSkillOn(0, points[0], 0);
		test(c0.hp, oldHp0, "Chessman 1 shouldn't be added HP");
		test(c0.power, oldPower0, "Chessman 1 shouldn't be added power");
		test(c1.hp, oldHp1, "Chessman 2 shouldn't be added HP");
		test(c1.power, oldPower1, "Chessman 2 shouldn't be added power");
		test(c2.hp, oldHp2, "Chessman 3 shouldn't be added HP");
		test(c2.power, oldPower2, "Chessman 3 shouldn't be added power");

		yield return pass("heroIdle");
	}

	/// <summary>
	/// Each unit has HP 10 out of 99, far below the cap, so any heal would show. Each also carries
	/// a Mascot condition. None of the HP or power values is expected to change.
	/// </summary>
	IEnumerator testWithMascots() {
		Vector3[] points = {
			new Vector3(0f, 0f),
			new Vector3(0f, 1f),
			new Vector3(0f, 2f)
		};
		float amount = 1f;
		float additionPower = 1f;
		var startData = new DungeonChessmanStartData[3];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = mascotChessmanData(
			0f, // Power
			10f, // HP
			99f // Max HP
			).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = mascotChessmanData(
			0f, // Power
			10f, // HP
			99f // Max HP
			).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = mascotChessmanData(
			0f, // Power
			10f, // HP
			99f // Max HP
			).toJson();
		resetBattlefield(startData);

		var heroHand = new List<ChessmanData>();
		heroHand.Add(fairyBlessLeaderData(amount, additionPower));
		resetHeroHand(null, heroHand);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		var oldHp0 = c0.hp;
		var oldPower0 = c0.power;
		var c1 = gm.bf.unitController.getChessman(points[1]);
		var oldHp1 = c1.hp;
		var oldPower1 = c1.power;
		var c2 = gm.bf.unitController.getChessman(points[2]);
		var oldHp2 = c2.hp;
		var oldPower2 = c2.power;

		yield return pass("heroIdle");

		yield return useLeaderSkillOn(0, points[0], 0);
		test(c0.hp, oldHp0, "Chessman 1 shouldn't be added HP");
		test(c0.power, oldPower0, "Chessman 1 shouldn't be added power");
		test(c1.hp, oldHp1, "Chessman 2 shouldn't be added HP");
		test(c1.power, oldPower1, "Chessman 2 shouldn't be added power");
		test(c2.hp, oldHp2, "Chessman 3 shouldn't be added HP");
		test(c2.power, oldPower2, "Chessman 3 shouldn't be added power");

		yield return pass("heroIdle");
	}

	/// <summary>
	/// Sets power and originalPower to the same value, so every unit starts with no power bonus.
	/// </summary>
	ChessmanData defaultData(float power, float hp, float maxHp) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		
		return data;
	}

	/// <summary>
	/// Builds the same data as defaultData, plus a single condition named Mascot.
	/// </summary>
	ChessmanData mascotChessmanData(float power, float hp, float maxHp) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";

		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;

		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Mascot";
		
		return data;
	}

	/// <summary>
	/// Both sp and maxSp are set to 99, which leaves ample SP for a skill whose actionSP is 1.
	/// </summary>
	ChessmanData fairyBlessLeaderData(float amount, float additionPower) {
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.sp = data.maxSp = 99;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnBattlefield";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["name"] = "ImpFairyBless";
		// All values are passed as strings inside a hand-built JSON text, and each float is
		// formatted by string concatenation. For example, amount 5 and additionPower 1 give
		// {"actionSP": "1", "amount": "5", "additionPower": "1"}.
		data.components[0].param["param"] = "{\"actionSP\": \"1\", \"amount\": \"" + amount + "\", \"additionPower\": \"" + additionPower + "\"}";
		
		return data;
	}
}
