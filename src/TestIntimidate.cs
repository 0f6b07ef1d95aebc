/*
 * Gameplay test coroutine that checks what happens when a hero unit with an Intimidate component
 * enters the battlefield. Each of the five cases rebuilds the board with resetBattlefield and puts
 * one intimidate chessman into the hero hand. It then passes to heroIdle and plays that chessman
 * at a fixed point. Next it inspects the IDisableCombat conditions of the units placed beforehand.
 * Enemy dungeon units are expected to gain exactly one such condition that is gone after one more
 * pass. Hero-camp units and Mascot units are expected to get none, shown by a null list.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class TestIntimidate : GamePlayTestScript {

	/// <summary>
	/// Cases are awaited one after another through StartCoroutine, each inside its own test case
	/// group.
	/// </summary>
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test with all enemies");
		yield return StartCoroutine(testWithAllEnemies());
		endTestCaseGroup();

		startTestCaseGroup("Test with all friends");
		yield return StartCoroutine(testWithAllFriends());
		endTestCaseGroup();

		startTestCaseGroup("Test with all mascots");
		yield return StartCoroutine(testWithAllMascots());
		endTestCaseGroup();

		startTestCaseGroup("Test with already stunned");
		yield return StartCoroutine(testWithAlreadyStunned());
		endTestCaseGroup();

		startTestCaseGroup("Test with alert");
		yield return StartCoroutine(testWithAlert());
		endTestCaseGroup();
	}

	/// <summary>
	/// Two power-2 dungeon units at (0,0) and (0,4) face the intimidate unit played at (2,2). Both
	/// are expected to hold one disabling condition right after it enters and none after the next
	/// pass.
	/// </summary>
	IEnumerator testWithAllEnemies()
	{
		var points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(0, 4),
			new Vector3(2, 2),
		};
		var startData = new DungeonChessmanStartData[2] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon),
		};
		startData[0].customize = defaultData(2, 4, 4).toJson();
		startData[1].customize = defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);

		var heroHand = new List<ChessmanData>();
		heroHand.Add(intimidateChessmanData(2, 4, 4));
		resetHeroHand(heroHand);
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[2]);

		var c1 = gm.bf.unitController.getChessman(points[0]);
		var c1Conditions = c1.cm.getConditions<IDisableCombat>();
		var c2 = gm.bf.unitController.getChessman(points[1]);
		var c2Conditions = c2.cm.getConditions<IDisableCombat>();

		// getConditions<IDisableCombat> is treated as possibly null, so the null test guards the
		// Count read.
		test(c1Conditions != null && c1Conditions.Count == 1, true, "Chessman 1 should be intimidated");
		test(c2Conditions != null && c2Conditions.Count == 1, true, "Chessman 2 should be intimidated");

		yield return pass("heroIdle");

		c1Conditions = c1.cm.getConditions<IDisableCombat>();
		c2Conditions = c2.cm.getConditions<IDisableCombat>();
		test(c1Conditions.Count, 0, "Chessman 1 should remove stunned state");
		test(c2Conditions.Count, 0, "Chessman 2 should remove stunned state");
	}

	/// <summary>
	/// Same layout, but both units are in the Hero camp, like the chessman played from the hero
	/// hand. Intimidate is expected to leave them untouched, so their condition lists stay null.
	/// </summary>
	IEnumerator testWithAllFriends()
	{
		var points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(0, 4),
			new Vector3(2, 2),
		};
		var startData = new DungeonChessmanStartData[2] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero),
		};
		startData[0].customize = defaultData(2, 4, 4).toJson();
		startData[1].customize = defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);

		var heroHand = new List<ChessmanData>();
		heroHand.Add(intimidateChessmanData(2, 4, 4));
		resetHeroHand(heroHand);
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[2]);

		var c1 = gm.bf.unitController.getChessman(points[0]);
		var c1Conditions = c1.cm.getConditions<IDisableCombat>();
		var c2 = gm.bf.unitController.getChessman(points[1]);
		var c2Conditions = c2.cm.getConditions<IDisableCombat>();

		test(c1Conditions == null, true, "Chessman 1 shouldn't be intimidated");
		test(c2Conditions == null, true, "Chessman 2 shouldn't be intimidated");
	}

	/// <summary>
	/// Both dungeon units carry the Mascot condition, with power 0 and hp 99. They are expected to
	/// receive no disabling condition even though they are enemies.
	/// </summary>
	IEnumerator testWithAllMascots()
	{
		var points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(0, 4),
			new Vector3(2, 2),
		};
		var startData = new DungeonChessmanStartData[2] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon),
		};
		startData[0].customize = mascotChessmanData().toJson();
		startData[1].customize = mascotChessmanData().toJson();
		resetBattlefield(startData);

		var heroHand = new List<ChessmanData>();
		heroHand.Add(intimidateChessmanData(2, 4, 4));
		resetHeroHand(heroHand);
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[2]);

		var c1 = gm.bf.unitController.getChessman(points[0]);
		var c1Conditions = c1.cm.getConditions<IDisableCombat>();
		var c2 = gm.bf.unitController.getChessman(points[1]);
		var c2Conditions = c2.cm.getConditions<IDisableCombat>();

		test(c1Conditions == null, true, "Chessman 1 shouldn't be intimidated");
		test(c2Conditions == null, true, "Chessman 2 shouldn't be intimidated");
	}

	/// <summary>
	/// The single dungeon unit starts with a Stunned condition. After Intimidate it is expected to
	/// hold one IDisableCombat condition rather than two, and that one should clear after a single
	/// pass like a fresh intimidation.
	/// </summary>
	IEnumerator testWithAlreadyStunned()
	{
		var points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(2, 2),
		};
		var startData = new DungeonChessmanStartData[1] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
		};
		startData[0].customize = stunnedChessmanData().toJson();
		resetBattlefield(startData);

		var heroHand = new List<ChessmanData>();
		heroHand.Add(intimidateChessmanData(2, 4, 4));
		resetHeroHand(heroHand);
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[1]);

		var c = gm.bf.unitController.getChessman(points[0]);
		var cConditions = c.cm.getConditions<IDisableCombat>();

		test(cConditions.Count, 1, "Two stunned conditions should be merged into one");

		yield return pass("heroIdle");

		cConditions = c.cm.getConditions<IDisableCombat>();
		test(cConditions.Count, 0, "Chessman should remove stunned state");
	}

	/// <summary>
	/// The dungeon unit has an Alert component with percent 100 and power 1. Playing the hp-4
	/// intimidate unit is expected to intimidate the alert unit and also cost the newcomer 1 hp, so
	/// c2 goes from 4 to 4 - 1 = 3.
	/// </summary>
	IEnumerator testWithAlert()
	{
		var points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(2, 2),
		};
		var hp = 4f;
		var alertPercent = 100f;
		var alertPower = 1f;
		var startData = new DungeonChessmanStartData[1] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
		};
		startData[0].customize = alertChessmanData(alertPercent, alertPower).toJson();
		resetBattlefield(startData);

		var heroHand = new List<ChessmanData>();
		heroHand.Add(intimidateChessmanData(2, hp, hp));
		resetHeroHand(heroHand);
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[1]);

		var c1 = gm.bf.unitController.getChessman(points[0]);
		var c1Conditions = c1.cm.getConditions<IDisableCombat>();
		// c2 is the unit just played from the hand, looked up by the point it was placed on.
		var c2 = gm.bf.unitController.getChessman(points[1]);

		test(c1Conditions != null && c1Conditions.Count == 1, true, "Chessman 1 should be intimidated");
		test(c2.hp, hp - alertPower, "Chessman 2 should be shooted by alert");

		yield return pass("heroIdle");

		c1Conditions = c1.cm.getConditions<IDisableCombat>();
		test(c1Conditions.Count, 0, "Chessman 1 should remove stunned state");
	}

	/// <summary>
	/// A plain unit with only a MoveToBattlefield action, with no combat component and no
	/// conditions.
	/// </summary>
	ChessmanData defaultData(float power, float hp, float maxHp)
	{
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		return data;
	}

	/// <summary>
	/// Same as defaultData plus a second component, of type DidEnterBattlefield and named
	/// Intimidate, which the cases above depend on.
	/// </summary>
	ChessmanData intimidateChessmanData(float power, float hp, float maxHp)
	{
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
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[1].name = "Intimidate";
		return data;
	}

	/// <summary>
	/// Power is fixed at 2 and hp at 4. percent and power reach the Alert component as strings from
	/// float.ToString, so 100f and 1f become "100" and "1".
	/// </summary>
	ChessmanData alertChessmanData(float percent, float power)
	{
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 2;
		data.hp = data.maxHp = 4;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[0].name = "Alert";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["percent"] = percent.ToString();
		data.components[0].param["power"] = power.ToString();
		return data;
	}

	/// <summary>
	/// A power-0, hp-99 unit with a single Mascot condition and no components.
	/// </summary>
	ChessmanData mascotChessmanData()
	{
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 99;
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Mascot";
		return data;
	}

	/// <summary>
	/// A power-2, hp-4 unit whose only condition is Stunned, used to test merging with Intimidate's
	/// effect.
	/// </summary>
	ChessmanData stunnedChessmanData()
	{
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 2;
		data.hp = data.maxHp = 4;
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Stunned";
		return data;
	}
}
