/*
 * Exercises the hero leader skill ImpEncourage, cast on a point, which is expected to move the
 * target to order 0 and heal it by the skill's power. Six groups run in sequence after heroIdle:
 * allied pairs, enemy pairs, mascots, a unit with LastAttack, a unit with FirstAttack, and a lone
 * unit already at full HP. Each case builds a fresh battlefield from start data and gives the hero
 * a leader with the skill and no hand. It records orders and HP, casts once on the target, and
 * compares the results. The builders at the end produce plain, conditioned and leader chessman
 * data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TestEncourage : GamePlayTestScript
{
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		//	Test encourage with friends
		startTestCaseGroup("Test with fiends");
		yield return StartCoroutine(testWithFriends());
		endTestCaseGroup();

		//	Test encourage with enemies
		startTestCaseGroup("Test with enemies");
		yield return StartCoroutine(testWithEnemies());
		endTestCaseGroup();

		//	Test encourage with mascots
		startTestCaseGroup("Test with mascots");
		yield return StartCoroutine(testWithMascots());
		endTestCaseGroup();

		//	Test encourage with a last attack chessman
		startTestCaseGroup("Test with last attack");
		yield return StartCoroutine(testWithLastAttack());
		endTestCaseGroup();

		//	Test encourage with a first attack chessman
		startTestCaseGroup("Test with first attack");
		yield return StartCoroutine(testWithFirstAttack());
		endTestCaseGroup();

		//	Test encourage while target has full HP
		startTestCaseGroup("Test when target full-HP");
		yield return StartCoroutine(testWhenTargetFullHp());
		endTestCaseGroup();
	}

	/// <summary>
	/// Two hero units sit on x = 0, and the one at (0,1) starts at 2 of 4 HP. With amount 1 it
	/// should end at 3 HP and take order 0, which pushes (0,0) from order 0 to order 1.
	/// </summary>
	IEnumerator testWithFriends()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(0, 1),
		};
		float amount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = this.defaultData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = this.defaultData(2, 2, 4).toJson();
		resetBattlefield(startData);
		List<ChessmanData> leaderData = new List<ChessmanData>() {
			this.encourageLeaderData(amount)
		};
		// The cast gives the null a type, which picks the list overload of resetHeroHand.
		resetHeroHand((List<ChessmanData>)null, leaderData);

		Chessman cm1 = gm.bf.unitController.getChessman(points[0]);
		// Orders are read before the cast so the asserts can check both where each unit started
		// and where it ended.
		int oldOrder1 = cm1.order;
		Chessman cm2 = gm.bf.unitController.getChessman(points[1]);
		int oldOrder2 = cm2.order;
		float oldHp2 = cm2.hp;

		yield return useLeaderSkillOn(0, points[1], 0);
		test((cm1.order == 1 && oldOrder1 == 0), true, "Chessman 1 should change order");
		test((cm2.order == 0 && oldOrder2 == 1), true, "Chessman 2 should be first attack");
		test(cm2.hp, oldHp2 + amount, "Chessman 2 should recover HP");
	}

	/// <summary>
	/// This case has the same layout and numbers as testWithFriends, but both units are on the
	/// dungeon camp. The expected reorder and heal are identical, so the skill is expected to work
	/// on either side.
	/// </summary>
	IEnumerator testWithEnemies()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(0, 1),
		};
		float amount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = this.defaultData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = this.defaultData(2, 2, 4).toJson();
		resetBattlefield(startData);
		List<ChessmanData> leaderData = new List<ChessmanData>() {
			this.encourageLeaderData(amount)
		};
		resetHeroHand((List<ChessmanData>)null, leaderData);

		Chessman cm1 = gm.bf.unitController.getChessman(points[0]);
		int oldOrder1 = cm1.order;
		Chessman cm2 = gm.bf.unitController.getChessman(points[1]);
		int oldOrder2 = cm2.order;
		float oldHp2 = cm2.hp;

		yield return useLeaderSkillOn(0, points[1], 0);
		test((cm1.order == 1 && oldOrder1 == 0), true, "Chessman 1 should change order");
		test((cm2.order == 0 && oldOrder2 == 1), true, "Chessman 2 should be first attack");
		test(cm2.hp, oldHp2 + amount, "Chessman 2 should recover HP");
	}

	/// <summary>
	/// Both units are mascots with maxHp 99, and the target at (0,1) has 90 HP, so a heal of 1
	/// would show. The asserts expect orders 0 and 1 to stay and the target's HP to stay at 90.
	/// </summary>
	IEnumerator testWithMascots()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(0, 1),
		};
		float amount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = this.mascotChessmanData(99).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = this.mascotChessmanData(90).toJson();
		resetBattlefield(startData);
		List<ChessmanData> leaderData = new List<ChessmanData>() {
			this.encourageLeaderData(amount)
		};
		resetHeroHand((List<ChessmanData>)null, leaderData);

		Chessman cm1 = gm.bf.unitController.getChessman(points[0]);
		int oldOrder1 = cm1.order;
		Chessman cm2 = gm.bf.unitController.getChessman(points[1]);
		int oldOrder2 = cm2.order;
		float oldHp2 = cm2.hp;

		yield return useLeaderSkillOn(0, points[1], 0);
		test((cm1.order == 0 && oldOrder1 == 0), true, "Chessman 1 shouldn't change order");
		test((cm2.order == 1 && oldOrder2 == 1), true, "Chessman 2 shouldn't change order");
		test(cm2.hp, oldHp2, "Chessman 2 shouldn't recover HP");
	}

	/// <summary>
	/// Three hero units stand in a column, and the middle one carries LastAttack. The asserts
	/// expect it to start at order 2 while (0,0) and (0,2) hold 0 and 1. After the cast the target
	/// should be at 0, (0,0) at 1 and (0,2) at 2, and its HP should go from 2 to 3.
	/// </summary>
	IEnumerator testWithLastAttack()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(0, 1),
			new Vector3(0, 2),
		};
		float amount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = this.defaultData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = this.lastAttackChessmanData(2, 2, 4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = this.defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);
		List<ChessmanData> leaderData = new List<ChessmanData>() {
			this.encourageLeaderData(amount)
		};
		resetHeroHand((List<ChessmanData>)null, leaderData);

		Chessman cm1 = gm.bf.unitController.getChessman(points[0]);
		int oldOrder1 = cm1.order;
		Chessman cm2 = gm.bf.unitController.getChessman(points[1]);
		int oldOrder2 = cm2.order;
		float oldHp2 = cm2.hp;
		Chessman cm3 = gm.bf.unitController.getChessman(points[2]);
		int oldOrder3 = cm3.order;

		yield return useLeaderSkillOn(0, points[1], 0);
		test((cm1.order == 1 && oldOrder1 == 0), true, "Chessman 1 should change order");
		test((cm2.order == 0 && oldOrder2 == 2), true, "Chessman 2 should be first attack");
		test((cm3.order == 2 && oldOrder3 == 1), true, "Chessman 3 should change order");
		test(cm2.hp, oldHp2 + amount, "Chessman 2 should revert HP");
	}

	/// <summary>
	/// This case is like testWithLastAttack, but the middle unit has FirstAttack. The asserts
	/// expect it to already hold order 0 with the others at 1 and 2. All three orders should stay
	/// put while the target's HP still rises from 2 to 3.
	/// </summary>
	IEnumerator testWithFirstAttack()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(0, 1),
			new Vector3(0, 2),
		};
		float amount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = this.defaultData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = this.firstAttackChessmanData(2, 2, 4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = this.defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);
		List<ChessmanData> leaderData = new List<ChessmanData>() {
			this.encourageLeaderData(amount)
		};
		resetHeroHand((List<ChessmanData>)null, leaderData);

		Chessman cm1 = gm.bf.unitController.getChessman(points[0]);
		int oldOrder1 = cm1.order;
		Chessman cm2 = gm.bf.unitController.getChessman(points[1]);
		int oldOrder2 = cm2.order;
		float oldHp2 = cm2.hp;
		Chessman cm3 = gm.bf.unitController.getChessman(points[2]);
		int oldOrder3 = cm3.order;

		yield return useLeaderSkillOn(0, points[1], 0);
		test((cm1.order == 1 && oldOrder1 == 1), true, "Chessman 1 should change order");
		test((cm2.order == 0 && oldOrder2 == 0), true, "Chessman 2 should be first attack");
		test((cm3.order == 2 && oldOrder3 == 2), true, "Chessman 3 should change order");
		test(cm2.hp, oldHp2 + amount, "Chessman 2 should revert HP");
	}

	/// <summary>
	/// A single unit at full HP, 4 of 4, stands at the centre point. The cast must leave its HP
	/// unchanged, yet the unit must still gain a condition implementing IModifyBattleOrder. This
	/// shows the ordering part applies even when the heal does nothing.
	/// </summary>
	IEnumerator testWhenTargetFullHp()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
		};
		float amount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = this.defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);
		List<ChessmanData> leaderData = new List<ChessmanData>() {
			this.encourageLeaderData(amount)
		};
		resetHeroHand((List<ChessmanData>)null, leaderData);

		Chessman cm1 = gm.bf.unitController.getChessman(points[0]);
		float oldHp = cm1.hp;

		yield return useLeaderSkillOn(0, points[0], 0);
		// The null check keeps the assert from throwing if getConditions returns null.
		List<IModifyBattleOrder> cList = cm1.cm.getConditions<IModifyBattleOrder>();
		test(cm1.hp, oldHp, "Chessman 2 shouldn't add HP when HP is full");
		test(cList != null && cList.Count > 0, true, "Chessman should have charge");
	}

	/// <summary>
	/// Builds a plain unit with no components or conditions, and writes power into originalPower as
	/// well.
	/// </summary>
	ChessmanData defaultData(float power, float hp, float maxHp)
	{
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
	/// Builds the same unit as defaultData plus one condition given only by the name FirstAttack.
	/// </summary>
	ChessmanData firstAttackChessmanData(float power, float hp, float maxHp)
	{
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
		data.conditions[0].name = "FirstAttack";

		return data;
	}

	/// <summary>
	/// Builds the same unit as defaultData plus one condition given only by the name LastAttack.
	/// </summary>
	ChessmanData lastAttackChessmanData(float power, float hp, float maxHp)
	{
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
		data.conditions[0].name = "LastAttack";

		return data;
	}

	/// <summary>
	/// Builds a zero-power unit at the given HP out of 99 that carries a Mascot condition.
	/// </summary>
	ChessmanData mascotChessmanData(float currentHp)
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = currentHp;
		data.maxHp = 99;
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Mascot";

		return data;
	}

	/// <summary>
	/// The inner JSON is built by concatenation, so an amount of 1 yields {"actionSP": "1",
	/// "power": "1"}. An actionSP of 1 is well under the leader's 99 SP.
	/// </summary>
	ChessmanData encourageLeaderData(float amount)
	{
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.sp = 99;
		data.maxSp = 99;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnPoint";
		data.components[0].param = new Dictionary<string, string>() {
			{"name", "ImpEncourage"},
			{"param", "{\"actionSP\": \"1\", \"power\": \"" + amount + "\"}"},
		};

		return data;
	}
}
