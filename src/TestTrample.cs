/*
 * Exercises a Trample enter-battlefield component across nine test case groups that startTest runs
 * one after another. Every case follows the same sequence: build the battlefield from start data,
 * replace the hero hand with one chessman carrying Trample, pass to heroIdle, play that chessman
 * onto a target cell, then compare a count of chessmen left in a camp with an expected number.
 * Private builder methods produce the ChessmanData for each unit variant. Board units receive it
 * as JSON in their start data's customize field, while the hand receives it as objects directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestTrample : GamePlayTestScript {

	/// <summary>
	/// Waits for heroIdle once before the first group. Each group runs between its own start and
	/// end calls so its results fall under that label, and the next group begins only after the
	/// previous coroutine has finished.
	/// </summary>
	public override IEnumerator startTest () {
		yield return waitForState("heroIdle");
		
		startTestCaseGroup("Test with all lower-power enemies");
		yield return StartCoroutine(testWithAllLowerPowerEnemies());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with all higher-power enemies");
		yield return StartCoroutine(testWithAllHigherPowerEnemies());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with all identical-power enemies");
		yield return StartCoroutine(testWithAllIdenticalPowerEnemies());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with all lower-power friends");
		yield return StartCoroutine(testWithAllLowerPowerFriends());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with no enemy around");
		yield return StartCoroutine(testWithNoEnemyAround());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with all mascots");
		yield return StartCoroutine(testWithAllMascots());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with power aura");
		yield return StartCoroutine(testWithPowerAura());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with enrage");
		yield return StartCoroutine(testWithEnrage());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with elite");
		yield return StartCoroutine(testWithElite());
		endTestCaseGroup();
	}
	
	/// <summary>
	/// Eight enemies of power 1 fill every cell around (2,2), and a power 4 Trample unit is played
	/// on (2,2). The check expects 8 - 1 = 7 Dungeon-camp chessmen left, so exactly one neighbour
	/// is removed.
	/// </summary>
	private IEnumerator testWithAllLowerPowerEnemies () {
		// The first eight points form the ring around the centre, and index 8 is the centre
		// itself. Because startData has only eight entries, points[8] is used only as the play
		// target.
		Vector3[] points = new Vector3[]{
			new Vector3(1f, 1f),
			new Vector3(2f, 1f),
			new Vector3(3f, 1f),
			new Vector3(1f, 2f),
			new Vector3(3f, 2f),
			new Vector3(1f, 3f),
			new Vector3(2f, 3f),
			new Vector3(3f, 3f),
			new Vector3(2f, 2f)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[8];
		for (int i = 0; i < startData.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			// Each enemy's data travels as JSON in customize. Here its power of 1 is below the
			// Trample unit's 4.
			startData[i].customize = defaultData(1f, 4f, 4f).toJson();
		}
		resetBattlefield(startData);
		
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(trampleChessmanData(4f, 4f, 4f));
		resetHeroHand(hand);
		
		// Both calls are yielded, so the board is only counted after the play coroutine has
		// completed.
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[8], 0);
		
		// Counts the Dungeon camp at the ImmuneLeaderSkill filter level, the level every group
		// uses except the mascot one.
		List<Chessman> list = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		test(list.Count, startData.Length - 1, "Should destroy one enemy with lower power");
	}
	
	/// <summary>
	/// Power is reversed from the first group: enemies have 4 and the Trample unit has 1. The
	/// expected count is all 8, so nothing is removed.
	/// </summary>
	private IEnumerator testWithAllHigherPowerEnemies () {
		Vector3[] points = new Vector3[]{
			new Vector3(1f, 1f),
			new Vector3(2f, 1f),
			new Vector3(3f, 1f),
			new Vector3(1f, 2f),
			new Vector3(3f, 2f),
			new Vector3(1f, 3f),
			new Vector3(2f, 3f),
			new Vector3(3f, 3f),
			new Vector3(2f, 2f)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[8];
		for (int i = 0; i < startData.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = defaultData(4f, 4f, 4f).toJson();
		}
		resetBattlefield(startData);
		
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(trampleChessmanData(1f, 4f, 4f));
		resetHeroHand(hand);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[8], 0);
		
		List<Chessman> list = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		test(list.Count, startData.Length, "Shouldn't destroy enemies with higher power");
	}
	
	/// <summary>
	/// Enemies and the Trample unit both have power 4. Expecting all 8 to remain means equal power
	/// is not treated as lower.
	/// </summary>
	private IEnumerator testWithAllIdenticalPowerEnemies () {
		Vector3[] points = new Vector3[]{
			new Vector3(1f, 1f),
			new Vector3(2f, 1f),
			new Vector3(3f, 1f),
			new Vector3(1f, 2f),
			new Vector3(3f, 2f),
			new Vector3(1f, 3f),
			new Vector3(2f, 3f),
			new Vector3(3f, 3f),
			new Vector3(2f, 2f)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[8];
		for (int i = 0; i < startData.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = defaultData(4f, 4f, 4f).toJson();
		}
		resetBattlefield(startData);
		
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(trampleChessmanData(4f, 4f, 4f));
		resetHeroHand(hand);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[8], 0);
		
		List<Chessman> list = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		test(list.Count, startData.Length, "Shouldn't destroy enemies with identical power");
	}
	
	/// <summary>
	/// The same ring of power 1 units is placed in the Hero camp instead. The Hero count is
	/// expected to be 8 + 1: the eight ring units plus the played Trample unit, with nothing
	/// removed.
	/// </summary>
	private IEnumerator testWithAllLowerPowerFriends () {
		Vector3[] points = new Vector3[]{
			new Vector3(1f, 1f),
			new Vector3(2f, 1f),
			new Vector3(3f, 1f),
			new Vector3(1f, 2f),
			new Vector3(3f, 2f),
			new Vector3(1f, 3f),
			new Vector3(2f, 3f),
			new Vector3(3f, 3f),
			new Vector3(2f, 2f)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[8];
		for (int i = 0; i < startData.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
			startData[i].customize = defaultData(1f, 4f, 4f).toJson();
		}
		resetBattlefield(startData);
		
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(trampleChessmanData(4f, 4f, 4f));
		resetHeroHand(hand);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[8], 0);
		
		List<Chessman> list = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		test(list.Count, startData.Length + 1, "Shouldn't destroy friends");
	}
	
	/// <summary>
	/// Five enemies sit on row y = 0 while the play cell (2,2) is two rows away, so none of them is
	/// adjacent. All 5 are expected to remain.
	/// </summary>
	private IEnumerator testWithNoEnemyAround () {
		Vector3[] points = new Vector3[]{
			new Vector3(0f, 0f),
			new Vector3(1f, 0f),
			new Vector3(2f, 0f),
			new Vector3(3f, 0f),
			new Vector3(4f, 0f),
			new Vector3(2f, 2f)
		};
		// startData has five entries, so points[5] serves only as the play target.
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[5];
		for (int i = 0; i < startData.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = defaultData(1f, 4f, 4f).toJson();
		}
		resetBattlefield(startData);
		
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(trampleChessmanData(4f, 4f, 4f));
		resetHeroHand(hand);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[5], 0);
		
		List<Chessman> list = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		test(list.Count, startData.Length, "Shouldn't destroy remote enemies");
	}
	
	/// <summary>
	/// Mascot units have power 0, below the Trample unit's 4, yet all 8 are expected to remain.
	/// </summary>
	private IEnumerator testWithAllMascots () {
		Vector3[] points = new Vector3[]{
			new Vector3(1f, 1f),
			new Vector3(2f, 1f),
			new Vector3(3f, 1f),
			new Vector3(1f, 2f),
			new Vector3(3f, 2f),
			new Vector3(1f, 3f),
			new Vector3(2f, 3f),
			new Vector3(3f, 3f),
			new Vector3(2f, 2f)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[8];
		for (int i = 0; i < startData.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = mascotChessmanData().toJson();
		}
		resetBattlefield(startData);
		
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(trampleChessmanData(4f, 4f, 4f));
		resetHeroHand(hand);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[8], 0);
		
		// Unlike the other groups, this one counts with the All filter level rather than
		// ImmuneLeaderSkill.
		List<Chessman> list = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All);
		test(list.Count, startData.Length, "Shouldn't destroy mascot");
	}
	
	/// <summary>
	/// One power 2 enemy sits at (1,2) and one Hero-camp PowerAura unit with additionPower 2 sits
	/// at (3,2). The power 1 Trample unit is played between them at (2,2).
	/// </summary>
	private IEnumerator testWithPowerAura () {
		Vector3[] points = new Vector3[]{
			new Vector3(1f, 2f),
			new Vector3(3f, 2f),
			new Vector3(2f, 2f)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2f, 4f, 4f).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = powerAuraChessmanData(2f).toJson();
		resetBattlefield(startData);
		
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(trampleChessmanData(1f, 4f, 4f));
		resetHeroHand(hand);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[2], 0);
		
		// startData holds two units but only one is in the Dungeon camp. The expected 2 - 1 = 1
		// therefore means the enemy is not removed.
		List<Chessman> list = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		test(list.Count, startData.Length - 1, "Shouldn't destroy enemies");
	}
	
	/// <summary>
	/// A single Enrage enemy with power 1 and hp 10 sits next to the power 4 Trample unit. The
	/// expected 1 - 1 = 0 Dungeon-camp chessmen means it is removed.
	/// </summary>
	private IEnumerator testWithEnrage () {
		Vector3[] points = new Vector3[]{
			new Vector3(1f, 2f),
			new Vector3(2f, 2f)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = enrageChessmanData(2f).toJson();
		resetBattlefield(startData);
		
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(trampleChessmanData(4f, 4f, 4f));
		resetHeroHand(hand);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[1], 0);
		
		List<Chessman> list = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		test(list.Count, startData.Length - 1, "Should destroy one enemy");
	}
	
	/// <summary>
	/// A power 1 Elite enemy faces the power 4 Trample unit, and the expected count of 1 means it
	/// survives.
	/// </summary>
	private IEnumerator testWithElite () {
		Vector3[] points = new Vector3[]{
			new Vector3(1f, 2f),
			new Vector3(2f, 2f)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = eliteChessmanData(1f, 4f, 4f).toJson();
		resetBattlefield(startData);
		
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(trampleChessmanData(4f, 4f, 4f));
		resetHeroHand(hand);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[1], 0);
		
		List<Chessman> list = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		test(list.Count, startData.Length, "Shouldn't destroy elite");
	}
	
	/// <summary>
	/// Baseline unit: power and originalPower get the same value, and the only component is the
	/// MoveToBattlefield action.
	/// </summary>
	private ChessmanData defaultData (float power, float hp, float maxHp) {
		ChessmanData data = new ChessmanData();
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
	/// Same fields as defaultData plus a DidEnterBattlefield component named Trample, which is the
	/// only difference from a plain unit.
	/// </summary>
	private ChessmanData trampleChessmanData (float power, float hp, float maxHp) {
		ChessmanData data = new ChessmanData();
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
		data.components[1].name = "Trample";
		return data;
	}
	
	/// <summary>
	/// The argument sets the aura's additionPower, not the unit's own power. The unit itself is
	/// fixed at power 1 with hp and maxHp 4.
	/// </summary>
	private ChessmanData powerAuraChessmanData (float power) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 1f;
		data.hp = data.maxHp = 4f;
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["id"] = "0";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.Aura;
		data.components[1].name = "PowerAura";
		data.components[1].param = new Dictionary<string, string>();
		// Component params are string dictionaries, so the float is stored as text through
		// ToString.
		data.components[1].param["additionPower"] = power.ToString();
		return data;
	}
	
	/// <summary>
	/// Unlike the other unit builders, this one adds no MoveToBattlefield component. Its only
	/// component reacts to DidTakeDamage and carries an amount parameter.
	/// </summary>
	private ChessmanData enrageChessmanData (float amount) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 1f;
		data.hp = data.maxHp = 10f;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.DidTakeDamage;
		data.components[0].name = "Enrage";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["amount"] = amount.ToString();
		return data;
	}
	
	/// <summary>
	/// Power 0 and hp 99 with only a Mascot condition; components are left unset.
	/// </summary>
	private ChessmanData mascotChessmanData () {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0f;
		data.hp = data.maxHp = 99f;
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Mascot";
		return data;
	}
	
	/// <summary>
	/// Gives defaultData's fields and component, plus an Elite condition.
	/// </summary>
	private ChessmanData eliteChessmanData (float power, float hp, float maxHp) {
		ChessmanData data = new ChessmanData();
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
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Elite";
		return data;
	}
}
