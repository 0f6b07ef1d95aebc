/*
 * Plays a series of battle scenarios in which one Hero-camp unit carries the "Chaos" condition,
 * and checks how that unit attacks, counter-attacks and picks targets. startTest waits for the
 * "heroIdle" state, then runs each scenario coroutine in sequence, grouped between
 * startTestCaseGroup and endTestCaseGroup. Each scenario lays out positions, builds one
 * DungeonChessmanStartData per position with stats serialized into customize, and calls
 * resetBattlefield. It then yields on pass("heroIdle") a fixed number of times and compares a unit
 * count or hp against an expected value. The private ChessmanData builders at the end supply the
 * stat sets that make this arithmetic work.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestChaos : GamePlayTestScript {
	public override IEnumerator startTest() {
		// wait for battle ready
		yield return waitForState("heroIdle");
		
		// Each scenario is awaited through StartCoroutine, so it finishes before the next one
		// calls resetBattlefield and replaces the units.
		startTestCaseGroup("Test AttackNearOne");
		yield return StartCoroutine(testAttackNearOne1());
		yield return StartCoroutine(testAttackNearOne2());
		yield return StartCoroutine(testAttackNearOne3());
		endTestCaseGroup();
		
		startTestCaseGroup("Test RemoteAttack");
		yield return StartCoroutine(testRemoteAttack1());
		yield return StartCoroutine(testRemoteAttack2());
		yield return StartCoroutine(testRemoteAttack3());
		endTestCaseGroup();
		
		startTestCaseGroup("Test PenetrationAttack");
		yield return StartCoroutine(testPenetration1());
		yield return StartCoroutine(testPenetration2());
		yield return StartCoroutine(testPenetration3());
		endTestCaseGroup();
		
		startTestCaseGroup("Test Taount and Stealth");
		yield return StartCoroutine(testTaunt1());
		yield return StartCoroutine(testStealth1());
		endTestCaseGroup();
		
		startTestCaseGroup("Test Heal");
		yield return StartCoroutine(testHeal());
		endTestCaseGroup();
	}

	/// <summary>
	/// A Chaos AttackNearOne unit at (2,2) has an enemy at (3,2) and an ally at (2,3). Both
	/// neighbours use defaultData with hp 2, and the Chaos power is 2, so a single hit can remove
	/// either one. After two passes only one unit is expected to remain.
	/// </summary>
	IEnumerator testAttackNearOne1() {
		Vector3[] points = new Vector3[] {
			new Vector3(2f, 2f),
			new Vector3(3f, 2f),
			new Vector3(2f, 3f)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chaosChessmanData("AttackNearOne").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData().toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData().toJson();
		// The start data is complete before this call; the Chessman lookups in later scenarios
		// happen only after it.
		resetBattlefield(startData);
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		test(gm.bf.unitController.getChessmanList().Count, 1, "Chaos should kill both enemy and ally");
	}
	
	/// <summary>
	/// The neighbour is an ally with StrikeBack but no Chaos. With hp 4 and a power-1 counter, any
	/// counter would show as lost hp.
	/// </summary>
	IEnumerator testAttackNearOne2() {
		Vector3[] points = new Vector3[] {
			new Vector3(2f, 2f),
			new Vector3(3f, 2f),
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chaosChessmanData("AttackNearOne").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = counterData("AttackNearOne", false).toJson();
		resetBattlefield(startData);
		// The reference is taken before the pass so that its hp can be read again after the battle
		// step.
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		yield return pass("heroIdle");
		test(c0.hp, c0.maxHp, "Counter attack should not attack allies");
	}

	/// <summary>
	/// Same layout as the previous case, but the counter-attacker also has Chaos.
	/// </summary>
	IEnumerator testAttackNearOne3() {
		Vector3[] points = new Vector3[] {
			new Vector3(2f, 2f),
			new Vector3(3f, 2f),
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chaosChessmanData("AttackNearOne").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = counterData("AttackNearOne", true).toJson();
		resetBattlefield(startData);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		yield return pass("heroIdle");
		// Expected hp is 4 - 1*2 = 2, so the test expects two hits of the counter-attacker's power
		// 1 on the Chaos unit.
		test(c0.hp, c0.maxHp - c1.power*2, "Counter attack should attack allies");
	}
	
	/// <summary>
	/// Repeats the kill-both layout of testAttackNearOne1 with the RemoteAttack combat component.
	/// </summary>
	IEnumerator testRemoteAttack1() {
		Vector3[] points = new Vector3[] {
			new Vector3(2f, 2f),
			new Vector3(3f, 2f),
			new Vector3(2f, 3f)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chaosChessmanData("RemoteAttack").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData().toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData().toJson();
		resetBattlefield(startData);
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		test(gm.bf.unitController.getChessmanList().Count, 1, "Chaos should kill both enemy and ally");
	}
	
	/// <summary>
	/// The RemoteAttack version of the check that a counter without Chaos leaves an ally untouched.
	/// </summary>
	IEnumerator testRemoteAttack2() {
		Vector3[] points = new Vector3[] {
			new Vector3(2f, 2f),
			new Vector3(3f, 2f),
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chaosChessmanData("RemoteAttack").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = counterData("RemoteAttack", false).toJson();
		resetBattlefield(startData);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		yield return pass("heroIdle");
		test(c0.hp, c0.maxHp, "Counter attack should not attack allies");
	}

	/// <summary>
	/// The RemoteAttack version of the Chaos counter case; the expected hp is again 4 - 2 = 2.
	/// </summary>
	IEnumerator testRemoteAttack3() {
		Vector3[] points = new Vector3[] {
			new Vector3(2f, 2f),
			new Vector3(3f, 2f),
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chaosChessmanData("RemoteAttack").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = counterData("RemoteAttack", true).toJson();
		resetBattlefield(startData);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		yield return pass("heroIdle");
		test(c0.hp, c0.maxHp - c1.power*2, "Counter attack should attack allies");
	}
	
	/// <summary>
	/// The Chaos PenetrationAttack unit (range "4") at (2,2) has two enemies along the row at (3,2)
	/// and (4,2) and two allies along the column at (2,3) and (2,4). Every target has hp 2 against
	/// power 2. After two passes one unit is expected to remain out of five.
	/// </summary>
	IEnumerator testPenetration1() {
		Vector3[] points = new Vector3[] {
			new Vector3(2f, 2f),
			new Vector3(3f, 2f),
			new Vector3(4f, 2f),
			new Vector3(2f, 3f),
			new Vector3(2f, 4f)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chaosChessmanData("PenetrationAttack").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData().toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData().toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
		startData[3].customize = defaultData().toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Hero);
		startData[4].customize = defaultData().toJson();
		resetBattlefield(startData);
		yield return pass("heroIdle");
		yield return pass("heroIdle");
		test(gm.bf.unitController.getChessmanList().Count, 1, "Chaos should kill both enemy and ally");
	}
	
	/// <summary>
	/// The PenetrationAttack counter case without Chaos; counterData adds the same "range"
	/// parameter for this combat name.
	/// </summary>
	IEnumerator testPenetration2() {
		Vector3[] points = new Vector3[] {
			new Vector3(2f, 2f),
			new Vector3(3f, 2f),
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chaosChessmanData("PenetrationAttack").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = counterData("PenetrationAttack", false).toJson();
		resetBattlefield(startData);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		yield return pass("heroIdle");
		test(c0.hp, c0.maxHp, "Counter attack should not attack allies");
	}
	
	/// <summary>
	/// The PenetrationAttack counter case with Chaos; the expected hp is 4 - 1*2 = 2.
	/// </summary>
	IEnumerator testPenetration3() {
		Vector3[] points = new Vector3[] {
			new Vector3(2f, 2f),
			new Vector3(3f, 2f),
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chaosChessmanData("PenetrationAttack").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = counterData("PenetrationAttack", true).toJson();
		resetBattlefield(startData);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		yield return pass("heroIdle");
		test(c0.hp, c0.maxHp - c1.power*2, "Counter attack should attack allies");
	}

	/// <summary>
	/// The nine points are the Chaos unit at (2,2) and all eight cells around it, and every one of
	/// them is an ally. Only (3,2) carries Taunt, and it has hp 99, so it survives repeated hits.
	/// </summary>
	IEnumerator testTaunt1() {
		Vector3[] points = new Vector3[] {
			new Vector3(2f, 2f),
			new Vector3(3f, 2f),
			new Vector3(3f, 3f),
			new Vector3(2f, 3f),
			new Vector3(1f, 3f),
			new Vector3(1f, 2f),
			new Vector3(1f, 1f),
			new Vector3(2f, 1f),
			new Vector3(3f, 1f)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chaosChessmanData("AttackNearOne").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = tauntData().toJson();
		// Indices 2 to 8 fill the remaining ring cells with default allies (hp 2), which any hit
		// from power 2 would remove.
		for (int i=2; i<points.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
			startData[i].customize = defaultData().toJson();
		}
		resetBattlefield(startData);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		// The pass count is also the multiplier in the assertion, so changing it keeps both sides
		// consistent.
		int testTimes = 5;
		for (int i=0; i<testTimes; i++) {
			yield return pass("heroIdle");
		}
		// With power 2 and 5 passes, the expected taunt hp is 99 - 2*5 = 89, meaning every attack
		// lands on the taunting ally.
		test(c1.hp, c1.maxHp - c0.power*testTimes, "Taunt should work with chaos");
	}
	
	/// <summary>
	/// The only other unit is an adjacent enemy with Stealth and hp 99. Its hp is expected to stay
	/// at maxHp after one pass.
	/// </summary>
	IEnumerator testStealth1() {
		Vector3[] points = new Vector3[] {
			new Vector3(2f, 2f),
			new Vector3(3f, 2f),
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chaosChessmanData("AttackNearOne").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = stealthData().toJson();
		resetBattlefield(startData);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		yield return pass("heroIdle");
		test(c1.hp, c1.maxHp, "Stealth should work with chaos");
	}
	
	/// <summary>
	/// The Chaos unit faces a taunting enemy with hp 99. A BattleEnd "Heal" component with amount 1
	/// is added to the Chaos unit after the reset, so it belongs to the live Chessman and not to
	/// the start data.
	/// </summary>
	IEnumerator testHeal() {
		Vector3[] points = new Vector3[] {
			new Vector3(2f, 2f),
			new Vector3(3f, 2f),
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chaosChessmanData("AttackNearOne").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = tauntData().toJson();
		resetBattlefield(startData);
		int healAmount = 1;
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		ChessmanComponentData healData = new ChessmanComponentData();
		healData.type = ChessmanComponent.Type.BattleEnd;
		healData.name = "Heal";
		// Component parameters are strings, so the amount is stored in text form under the
		// "amount" key.
		healData.param = new Dictionary<string, string>(); 
		healData.param.Add("amount", healAmount.ToString());
		c0.addComponent(healData);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		yield return pass("heroIdle");
		// Expected hp is 99 - 2 = 97. This is one normal hit, with no heal of 1 applied to the
		// enemy.
		test(c1.hp, c1.maxHp - c0.power, "Chaos doesn't influence Heal target");
	}
	
	/// <summary>
	/// Builds the Chaos unit with power 2 and hp 4, one UnitCombat component named by combatName,
	/// and a single "Chaos" condition. Power and originalPower are set together, and so are hp and
	/// maxHp.
	/// </summary>
	ChessmanData chaosChessmanData(string combatName) {
		ChessmanData ret = new ChessmanData();
		ret.id = "0";
		ret.atlas = "chessman atlas 0";
		ret.sprite = "chessman 0";
		ret.power = ret.originalPower = 2;
		ret.hp = ret.maxHp = 4;
		ret.components = new ChessmanComponentData[1];
		ret.components[0] = new ChessmanComponentData();
		ret.components[0].type = ChessmanComponent.Type.UnitCombat;
		ret.components[0].name = combatName;
		// Only PenetrationAttack gets a parameter dictionary; for the other combat names param is
		// left unset.
		if (combatName == "PenetrationAttack") {
			ret.components[0].param = new Dictionary<string, string>(); 
			ret.components[0].param.Add("range", "4");
		}
		ret.conditions = new ConditionData[1];
		ret.conditions[0] = new ConditionData();
		ret.conditions[0].name = "Chaos";
		return ret;
	}
	
	/// <summary>
	/// Builds an ally with power 1, hp 20 and the given combat component. "StrikeBack" is always at
	/// index 0, and "Chaos" is added at index 1 only when hasChaos is true.
	/// </summary>
	ChessmanData counterData(string combatName, bool hasChaos) {
		ChessmanData ret = new ChessmanData();
		ret.id = "0";
		ret.atlas = "chessman atlas 0";
		ret.sprite = "chessman 0";
		ret.power = ret.originalPower = 1;
		ret.hp = ret.maxHp = 20; 
		ret.components = new ChessmanComponentData[1];
		ret.components[0] = new ChessmanComponentData();
		ret.components[0].type = ChessmanComponent.Type.UnitCombat;
		ret.components[0].name = combatName;
		if (combatName == "PenetrationAttack") {
			ret.components[0].param = new Dictionary<string, string>(); 
			ret.components[0].param.Add("range", "4");
		}
		// The array is sized by the branch first, and index 0 is filled afterwards, so both sizes
		// end up with StrikeBack in that slot.
		if (hasChaos) {
			ret.conditions = new ConditionData[2];
			ret.conditions[1] = new ConditionData();
			ret.conditions[1].name = "Chaos";
		} else {
			ret.conditions = new ConditionData[1];
		}
		ret.conditions[0] = new ConditionData();
		ret.conditions[0].name = "StrikeBack";
		return ret;
	}
	
	/// <summary>
	/// Plain unit with power 4 and hp 2. It has no components or conditions, which makes it die to
	/// one hit from the Chaos unit's power 2.
	/// </summary>
	ChessmanData defaultData(){
		ChessmanData ret = new ChessmanData();
		ret.id = "0";
		ret.atlas = "chessman atlas 0";
		ret.sprite = "chessman 0";
		ret.power = ret.originalPower = 4;
		ret.hp = ret.maxHp = 2;
		return ret;
	}
	
	/// <summary>
	/// Starts from defaultData, so it keeps power 4. It raises hp to 99 so it lasts through
	/// repeated hits, and replaces the conditions with a single "Taunt".
	/// </summary>
	ChessmanData tauntData(){
		ChessmanData ret = defaultData();
		ret.hp = ret.maxHp = 99;
		ret.conditions = new ConditionData[1];
		ret.conditions[0] = new ConditionData();
		ret.conditions[0].name = "Taunt";
		return ret;
	}
	
	/// <summary>
	/// Same as tauntData but with a single "Stealth" condition; the hp of 99 keeps any hit visible
	/// as lost hp rather than a removed unit.
	/// </summary>
	ChessmanData stealthData(){
		ChessmanData ret = defaultData();
		ret.hp = ret.maxHp = 99;
		ret.conditions = new ConditionData[1];
		ret.conditions[0] = new ConditionData();
		ret.conditions[0].name = "Stealth";
		return ret;
	}
}
