/*
 * Checks the CleanUp enter-battlefield effect. When a hero chessman carrying it is played, Dungeon
 * units inside the area covered by its UnitCombat component are expected to lose conditions, and
 * units outside that area or in the Hero camp keep theirs. Elite, Mascot and Alert units each get
 * their own expectation. Each case builds a battlefield, puts one CleanUp chessman in the hero
 * hand, reads the targets' conditions, draws, plays onto a point and compares counts.
 * cleanUpChessmanData chooses the combat type and range; a null combat name leaves CleanUp with no
 * UnitCombat component, which the no-combat case relies on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestCleanUp : GamePlayTestScript
{
	#region implemented abstract members of TestScript
	
	public override IEnumerator startTest ()
	{
		yield return waitForState("heroIdle");
		
		startTestCaseGroup("Test with AttackNearOne");
		yield return StartCoroutine(testWithAttackNearOne());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with PenetrationAttack");
		yield return StartCoroutine(testWithPenetrationAttack());
		endTestCaseGroup();

		startTestCaseGroup("Test with RemoteAttack");
		yield return StartCoroutine(testWithRemoteAttack());
		endTestCaseGroup();

		startTestCaseGroup("Test without combat");
		yield return StartCoroutine(testWithoutCombat());
		endTestCaseGroup();

		startTestCaseGroup("Test with all friends");
		yield return StartCoroutine(testWithAllFriends());
		endTestCaseGroup();

		startTestCaseGroup("Test with elite");
		yield return StartCoroutine(testWithElite());
		endTestCaseGroup();

		startTestCaseGroup("Test with mascot");
		yield return StartCoroutine(testWithMascot());
		endTestCaseGroup();

		startTestCaseGroup("Test with alert");
		yield return StartCoroutine(testWithAlert());
		endTestCaseGroup();
	}
	
	#endregion
	
	IEnumerator testWithAttackNearOne ()
	{
		// The first three points hold Dungeon units that each start with Taunt and ExtraHp; the
		// fourth is where the CleanUp chessman lands, so startData has one entry fewer than
		// points.
		var points = new Vector3[] {new Vector3(0, 0), new Vector3(1, 1), new Vector3(2, 1), new Vector3(2, 2)};
		var startData = new DungeonChessmanStartData[3];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(2, 4, 4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);
		
		var hand = new List<ChessmanData>();
		hand.Add(cleanUpChessmanData("AttackNearOne", 1));
		resetHeroHand(hand);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		Chessman c2 = gm.bf.unitController.getChessman(points[2]);
		// Condition lists are read before the play to serve as the baseline counts.
		var c0Conditions = c0.cm.getConditions();
		var c1Conditions = c1.cm.getConditions();
		var c2Conditions = c2.cm.getConditions();
		
		// The hand is drawn before playHandChessmanOn takes hand index 0.
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[3], 0);
		// Played at (2, 2) with range 1, the units at (1, 1) and (2, 1) are expected inside the
		// combat area and the one at (0, 0) outside it.
		test(c0.cm.getConditions().Count, c0Conditions.Count, "C0 should not be clean up since it's not in combat area");
		test(c1.cm.getConditions().Count < c1Conditions.Count, true, "C1 should be clean up since it's in combat area");
		test(c2.cm.getConditions().Count < c2Conditions.Count, true, "C2 should be clean up since it's in combat area");
	}
	
	IEnumerator testWithPenetrationAttack ()
	{
		// PenetrationAttack with range 2 played at (2, 2): the unit at (3, 2) is expected to be
		// cleaned and the one at (1, 1) left alone, so being within two cells is not enough on its
		// own.
		var points = new Vector3[] {new Vector3(1, 1), new Vector3(3, 2), new Vector3(2, 2)};
		var startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);
		
		var hand = new List<ChessmanData>();
		hand.Add(cleanUpChessmanData("PenetrationAttack", 2));
		resetHeroHand(hand);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		var c0Conditions = c0.cm.getConditions();
		var c1Conditions = c1.cm.getConditions();
		
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[2], 0);
		test(c0.cm.getConditions().Count, c0Conditions.Count, "C0 should not be clean up since it's not in combat area");
		test(c1.cm.getConditions().Count < c1Conditions.Count, true, "C1 should be clean up since it's in combat area");
	}

	IEnumerator testWithRemoteAttack ()
	{
		// RemoteAttack with range 2 played at (4, 4): the unit at (2, 2) is expected to be cleaned
		// and the one at (0, 0) not.
		var points = new Vector3[] {new Vector3(0, 0), new Vector3(2, 2), new Vector3(4, 4)};
		var startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);

		var hand = new List<ChessmanData>();
		hand.Add(cleanUpChessmanData("RemoteAttack", 2));
		resetHeroHand(hand);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		var c0Conditions = c0.cm.getConditions();
		var c1Conditions = c1.cm.getConditions();
		
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[2], 0);
		test(c0.cm.getConditions().Count, c0Conditions.Count, "C0 should not be clean up since it's not in combat area");
		test(c1.cm.getConditions().Count < c1Conditions.Count, true, "C1 should be clean up since it's in combat area");
	}

	IEnumerator testWithoutCombat ()
	{
		// The Dungeon unit at (3, 2) sits right beside the play point (2, 2); without a UnitCombat
		// component there is no combat area, so its conditions should be untouched.
		var points = new Vector3[] {new Vector3(3, 2), new Vector3(2, 2)};
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);
		
		var hand = new List<ChessmanData>();
		// A null combat name makes cleanUpChessmanData build only two components.
		hand.Add(cleanUpChessmanData(null, 0));
		resetHeroHand(hand);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		var c0Conditions = c0.cm.getConditions();
		
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[1], 0);
		test(c0.cm.getConditions().Count, c0Conditions.Count, "C0 should not be clean up since it's not in combat area");
	}

	IEnumerator testWithAllFriends ()
	{
		var points = new Vector3[] {new Vector3(0, 0), new Vector3(1, 1)};
		var startData = new DungeonChessmanStartData[1];
		// The only other unit is in the Hero camp, next to the play point, and is expected to be
		// skipped because it is an ally.
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);
		
		var hand = new List<ChessmanData>();
		hand.Add(cleanUpChessmanData("AttackNearOne", 1));
		resetHeroHand(hand);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		var c0Conditions = c0.cm.getConditions();
		
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[1], 0);
		test(c0.cm.getConditions().Count, c0Conditions.Count, "Should not clean up allies");
	}

	IEnumerator testWithElite ()
	{
		var points = new Vector3[] {new Vector3(0, 0), new Vector3(1, 1)};
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		// Elite data starts with Elite and ExtraHp; exactly one condition is expected afterwards,
		// checked against a fixed 1 rather than a recorded baseline.
		startData[0].customize = eliteChessmanData().toJson();
		resetBattlefield(startData);
		
		var hand = new List<ChessmanData>();
		hand.Add(cleanUpChessmanData("AttackNearOne", 1));
		resetHeroHand(hand);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[1], 0);
		test(c0.cm.getConditions().Count, 1, "Elite shouldn't be cleaned up");
	}

	IEnumerator testWithMascot ()
	{
		var points = new Vector3[] {new Vector3(0, 0), new Vector3(1, 1)};
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		// The Mascot unit, with 99 hp, sits beside the play point; its condition count should be
		// unchanged.
		startData[0].customize = mascotChessmanData().toJson();
		resetBattlefield(startData);
		
		var hand = new List<ChessmanData>();
		hand.Add(cleanUpChessmanData("AttackNearOne", 1));
		resetHeroHand(hand);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		var c0Conditions = c0.cm.getConditions();
		
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[1], 0);
		test(c0.cm.getConditions().Count, c0Conditions.Count, "Mascot shouldn't be a target by clean up");
	}

	IEnumerator testWithAlert ()
	{
		var points = new Vector3[] {new Vector3(0, 0), new Vector3(1, 1)};
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		// Alert, with percent 100 and power 1, is a DidEnterBattlefield component on the Dungeon
		// unit next to the play point.
		startData[0].customize = alertChessmanData(100, 1).toJson();
		resetBattlefield(startData);
		
		var hand = new List<ChessmanData>();
		hand.Add(cleanUpChessmanData("AttackNearOne", 1));
		resetHeroHand(hand);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[1], 0);
		// CleanUp is expected to remove the Alert component itself, leaving no
		// IDidEnterBattlefield component.
		test(c0.getComponents<IDidEnterBattlefield>().Count, 0, "Alert should be cleaned up");

		// Fetched only after the play because the CleanUp chessman is not on the board before it;
		// full hp shows the Alert did not fire at it.
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		test(c1.hp, c1.maxHp, "Alert shouldn't shoot Chessman 1");
	}

	/// <summary>
	/// Every ordinary target starts with Taunt and ExtraHp (additionMaxHp 1), so a drop in
	/// condition count can be observed.
	/// </summary>
	private ChessmanData defaultData (float power, float hp, float maxHp)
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
		data.conditions = new ConditionData[2];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Taunt";
		data.conditions[1] = new ConditionData();
		data.conditions[1].name = "ExtraHp";
		data.conditions[1].param = new Dictionary<string, string>();
		data.conditions[1].param["additionMaxHp"] = "1";
		return data;
	}

	/// <summary>
	/// Builds the CleanUp chessman in this order: MoveToBattlefield, then CleanUp as a
	/// DidEnterBattlefield component, then a UnitCombat component of the given name, added only
	/// when combatName is non-empty. The range is stored as a string, for example 2 becomes "2".
	/// </summary>
	private ChessmanData cleanUpChessmanData (string combatName, int range)
	{
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 4;
		// The array size must match the filled slots: 2 without a combat component, 3 with one, or
		// the third slot would stay null.
		if (string.IsNullOrEmpty(combatName)) {
			data.components = new ChessmanComponentData[2];
		} else {
			data.components = new ChessmanComponentData[3];
		}
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[1].name = "CleanUp";
		if (!string.IsNullOrEmpty(combatName)) {
			data.components[2] = new ChessmanComponentData();
			data.components[2].type = ChessmanComponent.Type.UnitCombat;
			data.components[2].name = combatName;
			data.components[2].param = new Dictionary<string, string>();
			data.components[2].param.Add("range", range.ToString());
		}
		return data;
	}

	/// <summary>
	/// Unlike the other builders, this unit has no MoveToBattlefield component and no conditions;
	/// percent and power go into the Alert params as strings.
	/// </summary>
	private ChessmanData alertChessmanData (float percent, float power)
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
	/// Elite unit with no components, only the Elite and ExtraHp conditions the elite case counts.
	/// </summary>
	private ChessmanData eliteChessmanData ()
	{
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 2;
		data.hp = data.maxHp = 4;
		data.conditions = new ConditionData[2];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Elite";
		data.conditions[1] = new ConditionData();
		data.conditions[1].name = "ExtraHp";
		data.conditions[1].param = new Dictionary<string, string>();
		data.conditions[1].param["additionMaxHp"] = "1";
		return data;
	}

	/// <summary>
	/// Mascot unit with no components, 99 hp and the Mascot and ExtraHp conditions.
	/// </summary>
	private ChessmanData mascotChessmanData ()
	{
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 99;
		data.conditions = new ConditionData[2];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Mascot";
		data.conditions[1] = new ConditionData();
		data.conditions[1].name = "ExtraHp";
		data.conditions[1].param = new Dictionary<string, string>();
		data.conditions[1].param["additionMaxHp"] = "1";
		return data;
	}
}
