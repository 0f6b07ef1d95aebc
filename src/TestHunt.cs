/*
 * Coroutine test cases for a chessman whose DidEnterBattlefield component is named "Hunt", each
 * run inside the startTest flow. Each case does the same things in order: it places dungeon or
 * hero chessmen on the battlefield with resetBattlefield, gives the hero a one-card hand with
 * resetHeroHand, yields pass("heroIdle"), and plays hand card 0 onto a chosen square. It then
 * counts the chessmen left in one camp through gm.bf.unitController and compares that count with
 * an expected value. The data factories at the bottom build the ChessmanData each case needs, and
 * every factory sets id "0" and the same atlas and sprite.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestHunt: GamePlayTestScript {
	
	/// <summary>
	/// Entry point for the run. It first waits for the "heroIdle" state, then runs the cases one
	/// after another. Each case is wrapped in its own named test case group and yielded through
	/// StartCoroutine, so a case finishes before the next group starts. Every case sets up its own
	/// battlefield and hand, so the cases do not rely on the board that the previous case left
	/// behind.
	/// </summary>
	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");
		
		startTestCaseGroup("Test with all higher-power enemies");
		yield return StartCoroutine(testWithAllHigherPowerEnemies());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with all lower-power enemies");
		yield return StartCoroutine(testWithAllLowerPowerEnemies());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with all identical-power enemies");
		yield return StartCoroutine(testWithAllIdenticalPowerEnemies());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with all higher-power friends");
		yield return StartCoroutine(testWithAllHigherPowerFriends());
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
	/// Places eight enemies of power 4 on the ring around (2,2) and plays a hunter of power 1 onto
	/// (2,2) itself. The expected count is 8 - 1 = 7, meaning exactly one enemy is removed even
	/// though all eight are stronger.
	/// </summary>
	IEnumerator testWithAllHigherPowerEnemies() {
		var points = new [] {
			new Vector3(1, 1),
			new Vector3(2, 1),
			new Vector3(3, 1),
			new Vector3(1, 2),
			new Vector3(3, 2),
			new Vector3(1, 3),
			new Vector3(2, 3),
			new Vector3(3, 3),
			new Vector3(2, 2)			
		};
		// The array has eight entries, so only points[0..7] are placed. points[8], the centre
		// (2,2), stays empty for the hunter to land on.
		var startData = new DungeonChessmanStartData[8];
		for (int i = 0; i < startData.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = defaultData(4, 4, 4).toJson();
		}
		resetBattlefield(startData);
		var hand = new List<ChessmanData>();
		hand.Add(huntChessmanData(1, 4, 4));
		resetHeroHand(hand);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[8]);
		
		// Counts the Dungeon camp under the ImmuneLeaderSkill filter level, which is also what
		// most of the other cases use.
		var cList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		test(cList.Count, startData.Length - 1, "Should destroy enemies with higher power");
	}
	
	/// <summary>
	/// This is the previous case with the powers swapped: the enemies have power 1 and the hunter
	/// has power 4. The case expects all eight enemies to remain.
	/// </summary>
	IEnumerator testWithAllLowerPowerEnemies() {
		var points = new [] {
			new Vector3(1, 1),
			new Vector3(2, 1),
			new Vector3(3, 1),
			new Vector3(1, 2),
			new Vector3(3, 2),
			new Vector3(1, 3),
			new Vector3(2, 3),
			new Vector3(3, 3),
			new Vector3(2, 2)			
		};
		var startData = new DungeonChessmanStartData[8];
		for (int i = 0; i < startData.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = defaultData(1, 4, 4).toJson();
		}
		resetBattlefield(startData);
		var hand = new List<ChessmanData>();
		hand.Add(huntChessmanData(4, 4, 4));
		resetHeroHand(hand);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[8]);
		
		var cList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		test(cList.Count, startData.Length, "Shouldn't destroy one enemy with lower power");
	}
	
	/// <summary>
	/// Enemies and hunter both have power 4. A tie is expected to leave all eight enemies in place.
	/// </summary>
	IEnumerator testWithAllIdenticalPowerEnemies() {
		var points = new [] {
			new Vector3(1, 1),
			new Vector3(2, 1),
			new Vector3(3, 1),
			new Vector3(1, 2),
			new Vector3(3, 2),
			new Vector3(1, 3),
			new Vector3(2, 3),
			new Vector3(3, 3),
			new Vector3(2, 2)			
		};
		var startData = new DungeonChessmanStartData[8];
		for (int i = 0; i < startData.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = defaultData(4, 4, 4).toJson();
		}
		resetBattlefield(startData);
		var hand = new List<ChessmanData>();
		hand.Add(huntChessmanData(4, 4, 4));
		resetHeroHand(hand);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[8]);
		
		var cList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		test(cList.Count, startData.Length, "Shouldn't destroy enemies with identical power");
	}
	
	/// <summary>
	/// The same 4-versus-1 layout as the first case, but the eight chessmen belong to the Hero
	/// camp, so they are on the hunter's side.
	/// </summary>
	IEnumerator testWithAllHigherPowerFriends() {
		var points = new [] {
			new Vector3(1, 1),
			new Vector3(2, 1),
			new Vector3(3, 1),
			new Vector3(1, 2),
			new Vector3(3, 2),
			new Vector3(1, 3),
			new Vector3(2, 3),
			new Vector3(3, 3),
			new Vector3(2, 2)			
		};
		var startData = new DungeonChessmanStartData[8];
		for (int i = 0; i < startData.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
			startData[i].customize = defaultData(4, 4, 4).toJson();
		}
		resetBattlefield(startData);
		var hand = new List<ChessmanData>();
		hand.Add(huntChessmanData(1, 4, 4));
		resetHeroHand(hand);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[8]);
		
		// The Hero count includes the played hunter, so the expected value is 8 + 1 = 9.
		var cList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		test(cList.Count, startData.Length + 1, "Shouldn't destroy friends");
	}
	
	/// <summary>
	/// Five enemies are placed on row y=0, at x from 0 to 4, and the hunter is played at points[5],
	/// which is (2,2). The closest enemy, at (2,0), is two rows away. All five enemies are expected
	/// to survive.
	/// </summary>
	IEnumerator testWithNoEnemyAround() {
		var points = new [] {
			new Vector3(0, 0),
			new Vector3(1, 0),
			new Vector3(2, 0),
			new Vector3(3, 0),
			new Vector3(4, 0),
			new Vector3(2, 2)			
		};
		// An array length of 5 places points[0..4]. points[5] is kept for the hunter.
		var startData = new DungeonChessmanStartData[5];
		for (int i = 0; i < startData.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = defaultData(4, 4, 4).toJson();
		}
		resetBattlefield(startData);
		var hand = new List<ChessmanData>();
		hand.Add(huntChessmanData(1, 4, 4));
		resetHeroHand(hand);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[5]);
		
		var cList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		test(cList.Count, startData.Length, "Shouldn't destroy remote enemies");
	}
	
	/// <summary>
	/// The eight ring squares hold mascot chessmen of power 5, which is above the hunter's power of
	/// 1. None of them is expected to be removed.
	/// </summary>
	IEnumerator testWithAllMascots() {
		var points = new [] {
			new Vector3(1, 1),
			new Vector3(2, 1),
			new Vector3(3, 1),
			new Vector3(1, 2),
			new Vector3(3, 2),
			new Vector3(1, 3),
			new Vector3(2, 3),
			new Vector3(3, 3),
			new Vector3(2, 2)			
		};
		var startData = new DungeonChessmanStartData[8];
		for (int i = 0; i < startData.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = mascotChessmanData().toJson();
		}
		resetBattlefield(startData);
		var hand = new List<ChessmanData>();
		hand.Add(huntChessmanData(1, 4, 4));
		resetHeroHand(hand);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[8]);
		
		// This count uses the CapabilityFilterLevel.All filter level, unlike the ImmuneLeaderSkill
		// level used in the other cases.
		var cList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All);
		test(cList.Count, startData.Length, "Shouldn't destroy mascot");
	}
	
	/// <summary>
	/// Sets up an enemy of power 2 at (1,2), a friendly PowerAura chessman at (3,2) with
	/// additionPower 2, and the hunter of power 1 at (2,2) between them. The case expects no
	/// Dungeon chessmen to be left afterwards.
	/// </summary>
	IEnumerator testWithPowerAura() {
		var points = new [] {
			new Vector3(1, 2),
			new Vector3(3, 2),
			new Vector3(2, 2)			
		};
		// This case builds the two start entries by hand, because the two chessmen belong to
		// different camps and use different data.
		var startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = powerAuraChessmanData(2).toJson();
		resetBattlefield(startData);
		var hand = new List<ChessmanData>();
		hand.Add(huntChessmanData(1, 4, 4));
		resetHeroHand(hand);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[2]);
		
		var cList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		test(cList.Count, 0, "Should destroy enemies");
	}
	
	/// <summary>
	/// A single enemy with power 4 and an Enrage component (amount 2) stands at (1,2), and the
	/// hunter of power 1 is played next to it at (2,2). The expected count of 1 - 1 = 0 means the
	/// enemy is removed.
	/// </summary>
	IEnumerator testWithEnrage() {
		var points = new [] {
			new Vector3(1, 2),
			new Vector3(2, 2)			
		};
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = enrageChessmanData(2).toJson();
		resetBattlefield(startData);
		var hand = new List<ChessmanData>();
		hand.Add(huntChessmanData(1, 4, 4));
		resetHeroHand(hand);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[1]);
		
		var cList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		test(cList.Count, startData.Length - 1, "Should destroy one enemy");
	}
	
	/// <summary>
	/// A single Elite enemy with power 4 stands next to the hunter of power 1. This matches the
	/// first case's power gap, but the enemy is expected to remain.
	/// </summary>
	IEnumerator testWithElite() {
		var points = new [] {
			new Vector3(1, 2),
			new Vector3(2, 2)			
		};
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = eliteChessmanData(4, 4, 4).toJson();
		resetBattlefield(startData);
		var hand = new List<ChessmanData>();
		hand.Add(huntChessmanData(1, 4, 4));
		resetHeroHand(hand);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[1]);
		
		var cList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill);
		test(cList.Count, startData.Length, "Shouldn't destroy elite");
	}
	
	/// <summary>
	/// Builds a plain unit chessman. Its only component is a MoveToBattlefield ChessmanAction.
	/// power and originalPower are set to the same value, while hp and maxHp are passed in
	/// separately.
	/// </summary>
	private ChessmanData defaultData(float power, float hp, float maxHp) {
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
	/// Builds the same unit as defaultData, with a second component: a DidEnterBattlefield
	/// component named "Hunt". The hunter's power is taken from the argument, so the cases can put
	/// it above, below or equal to the enemies' power.
	/// </summary>
	private ChessmanData huntChessmanData(float power, float hp, float maxHp) {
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
		data.components[1].name = "Hunt";
		return data;
	}
	
	/// <summary>
	/// Builds a unit with fixed power 4 and hp 4. The argument does not set the unit's own power.
	/// Instead it becomes the Aura component's "additionPower" parameter.
	/// </summary>
	private ChessmanData powerAuraChessmanData(float power) {
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 4;
		data.hp = data.maxHp = 4;
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		// This is the only factory that gives MoveToBattlefield a parameter dictionary, with "id"
		// set to "0".
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["id"] = "0";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.Aura;
		data.components[1].name = "PowerAura";
		data.components[1].param = new Dictionary<string, string>();
		// Component parameters are stored as strings, so the float is converted with ToString. For
		// whole numbers such as 2 this gives "2".
		data.components[1].param["additionPower"] = power.ToString();
		return data;
	}
	
	/// <summary>
	/// Builds a unit with power 4 and hp 4 whose only component is a DidTakeDamage component named
	/// "Enrage". The argument goes into its "amount" parameter, stored as text. This unit has no
	/// MoveToBattlefield component.
	/// </summary>
	private ChessmanData enrageChessmanData(float amount) {
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 4;
		data.hp = data.maxHp = 4;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.DidTakeDamage;
		data.components[0].name = "Enrage";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["amount"] = amount.ToString();
		return data;
	}
	
	/// <summary>
	/// Builds a unit with power 5 and hp 99 that has no components, only a condition named
	/// "Mascot".
	/// </summary>
	private ChessmanData mascotChessmanData() {
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 5;
		data.hp = data.maxHp = 99;
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Mascot";
		return data;
	}
		
	/// <summary>
	/// Builds the same unit as defaultData and adds a condition named "Elite". It carries both the
	/// MoveToBattlefield component and the condition.
	/// </summary>
	private ChessmanData eliteChessmanData(float power, float hp, float maxHp) {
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
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Elite";
		return data;
	}
}
