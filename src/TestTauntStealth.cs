/*
 * Checks how Taunt and Stealth conditions change which chessman a combat component attacks, by
 * building small battlefields and comparing hit points after battle turns. startTest waits for the
 * heroIdle state and then runs each case one after another. Each case builds an array of start
 * data from the builder methods at the bottom, which serialize a ChessmanData to JSON into
 * customize. It then rebuilds the board with resetBattlefield and looks up chessmen by position
 * through gm.bf.unitController. Hit points are read before advancing with pass("heroIdle") and
 * compared with values derived from power. Every case resets the shared board first, so it does
 * not depend on earlier cases, but lookups and hp snapshots must come after the reset.
 */
using UnityEngine;
using System.Collections;

public class TestTauntStealth : GamePlayTestScript {
	public override IEnumerator startTest() {
		// The first case must not start until the game has reached heroIdle, since every case
		// relies on pass("heroIdle") to count rounds from a settled state.
		yield return waitForState("heroIdle");

		startTestCaseGroup("Merge Condition");
		// Each case is yielded through StartCoroutine so it finishes before the next one resets
		// the battlefield; running them concurrently would let two cases rebuild the same board.
		yield return StartCoroutine(mergeConditionTest1());
		yield return StartCoroutine(mergeConditionTest2());
		endTestCaseGroup();

		startTestCaseGroup("1 of 8 Taunt");
		yield return StartCoroutine(oneTauntTest1());
		yield return StartCoroutine(oneTauntTest2());
		yield return StartCoroutine(oneTauntTest3());
		endTestCaseGroup();

		startTestCaseGroup("2 of 8 Taunt");
		yield return StartCoroutine(twoTauntTest1());
		yield return StartCoroutine(twoTauntTest2());
		endTestCaseGroup();

		startTestCaseGroup("All Stealth");
		yield return StartCoroutine(allStealthTest1());
		yield return StartCoroutine(allStealthTest2());
		yield return StartCoroutine(allStealthTest3());
		endTestCaseGroup();

		startTestCaseGroup("1 Taunt and 1 Stealth");
		yield return StartCoroutine(oneTauntAndOneStealthTest1());
		yield return StartCoroutine(oneTauntAndOneStealthTest2());
		yield return StartCoroutine(oneTauntAndOneStealthTest3());
		endTestCaseGroup();

		startTestCaseGroup("Stealth Condition Lifetime");
		yield return StartCoroutine(stealthAttackTest1());
		yield return StartCoroutine(stealthAttackTest2());
		yield return StartCoroutine(stealthAttackTest3());
		endTestCaseGroup();

		startTestCaseGroup("Test stealth with zero power");
		yield return StartCoroutine(testStealthWithZeroPower());
		endTestCaseGroup();
	}

	IEnumerator mergeConditionTest1() {
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		ConditionData tauntData = new ConditionData();
		ConditionData stealthData = new ConditionData();
		tauntData.name = "Taunt";
		stealthData.name = "Stealth";

		// add 2 taunt to 1 chessman, result is only 1 condition
		startData[0] = new DungeonChessmanStartData("0", Vector3.zero, DCPlayer.Camp.Hero);
		// The chessman already carries one Taunt from its start data, so the addCondition below is
		// the second Taunt; only conditions implementing IModifyCombatTarget are counted.
		startData[0].customize = punchingData(true, false).toJson();
		resetBattlefield(startData);
		Chessman c = gm.bf.unitController.getChessman(Vector3.zero);
		c.cm.addCondition(tauntData, null);
		test(c.cm.getConditions<IModifyCombatTarget>().Count, 1, "2 Taunt should be merged into one");

		// add 2 stealth to 1 chessman, result is only 1 condition
		startData[0] = new DungeonChessmanStartData("0", Vector3.zero, DCPlayer.Camp.Hero);
		startData[0].customize = punchingData(false, true).toJson();
		resetBattlefield(startData);
		c = gm.bf.unitController.getChessman(Vector3.zero);
		c.cm.addCondition(stealthData, null);
		test(c.cm.getConditions<IModifyCombatTarget>().Count, 1, "2 Stealth should be merged into one");

		// add 1 taunt 1 stealth to 1 chessman, result is 2 conditions
		startData[0] = new DungeonChessmanStartData("0", Vector3.zero, DCPlayer.Camp.Hero);
		startData[0].customize = punchingData(true, false).toJson();
		resetBattlefield(startData);
		c = gm.bf.unitController.getChessman(Vector3.zero);
		c.cm.addCondition(stealthData, null);
		test(c.cm.getConditions<IModifyCombatTarget>().Count, 2,
				"Taunt and Stealth should exist at the same time");
		// With both conditions present the test expects wouldBeTarget to return -1, the same
		// result it treats as Stealth winning over Taunt.
		test(c.cm.wouldBeTarget(), -1, "Stealth should override taunt");

		// add 2 taunt and 2 stealth to 1 chessman, result is 2 condition
		startData[0] = new DungeonChessmanStartData("0", Vector3.zero, DCPlayer.Camp.Hero);
		startData[0].customize = punchingData(true, true).toJson();
		resetBattlefield(startData);
		c = gm.bf.unitController.getChessman(Vector3.zero);
		c.cm.addCondition(tauntData, null);
		c.cm.addCondition(stealthData, null);
		test(c.cm.getConditions<IModifyCombatTarget>().Count, 2,
				"Taunt and Stealth should exist at the same time, and merge same condition");
		// Yielding one frame here splits the two checks of order; the next block repeats the
		// double-merge case with Stealth added before Taunt to show that insertion order does not
		// change the merged count of 2 or the -1 result.
		yield return null;

		startData[0] = new DungeonChessmanStartData("0", Vector3.zero, DCPlayer.Camp.Hero);
		startData[0].customize = punchingData(true, true).toJson();
		resetBattlefield(startData);
		c = gm.bf.unitController.getChessman(Vector3.zero);
		c.cm.addCondition(stealthData, null);
		c.cm.addCondition(tauntData, null);
		test(c.cm.getConditions<IModifyCombatTarget>().Count, 2,
				"Taunt and Stealth should exist at the same time, and merge same condition");
		test(c.cm.wouldBeTarget(), -1, "Stealth should override taunt");
		yield return null;
	}

	IEnumerator mergeConditionTest2() {
		// Index 0 is the Hero attacker and index 1 its Dungeon neighbour one step to the right;
		// the remaining seven cells surround (3,2)'s side of the board with condition-free Hero
		// chessmen.
		Vector3[] points = { new Vector3(2, 2),
			new Vector3(3, 2), new Vector3(2, 1), new Vector2(3, 1), new Vector3(4, 1),
			new Vector3(4, 2), new Vector3(4, 3), new Vector3(3, 3), new Vector3(2, 3) };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		ConditionData tauntData = new ConditionData();
		ConditionData stealthData = new ConditionData();
		tauntData.name = "Taunt";
		stealthData.name = "Stealth";
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = pitchingData("AttackNearOne").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = pitchingData("AttackNearOne").toJson();
		for(int i = 2; i < points.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
			startData[i].customize = punchingData(false, false).toJson();
		}
		resetBattlefield(startData);

		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		// hp is read before any condition is added or any round passes, so the expected drop is
		// purely c2's damage.
		float h1 = c1.hp;
		// c1 gets both Taunt and Stealth while c2 is the only Dungeon chessman; the test expects
		// c2 to hit c1 every round anyway. With the builder's power 2, five rounds give 20 - 2 * 5
		// = 10.
		c1.cm.addCondition(tauntData, null);
		c1.cm.addCondition(stealthData, null);
		int testTimes = 5;
		for(int i = 0; i < testTimes; i++) {
			yield return pass("heroIdle");
		}
		test(c1.hp, h1 - c2.power * testTimes,
				"Chessman 2 should attack chessman 1 for " + testTimes + " times");
		yield return null;
	}

	IEnumerator oneTauntTest1() {
		// The attacker sits at (2,2) and all eight neighbours are filled; p[1] at (3,2) becomes
		// the taunting chessman through oneTauntTestData.
		Vector3[] p = { new Vector3(2, 2), 
			new Vector3(3, 2), new Vector3(3, 3), new Vector3(2, 3), new Vector3(1, 3),
			new Vector3(1, 2), new Vector3(1, 1), new Vector3(2, 1), new Vector3(3, 1) };
		resetBattlefield(oneTauntTestData("AttackNearOne", p));
		Chessman pitchingChessman = gm.bf.unitController.getChessman(p[0]);
		Chessman tauntChessman = gm.bf.unitController.getChessman(p[1]);
		float hp = tauntChessman.hp;
		int hitTimes = 5;
		for(int i = 0; i < hitTimes; i++) {
			yield return pass("heroIdle");
		}
		// An exact equality holds only if every one of the five rounds went to the taunting
		// neighbour: 20 - 2 * 5 = 10.
		test(tauntChessman.hp == hp - pitchingChessman.power * hitTimes, true,
				"Taunt should be hit " + hitTimes + " times");
		yield return null;
	}

	IEnumerator oneTauntTest2() {
		// The neighbours are laid out as four straight lines of two from (2,2); the taunting
		// chessman at (3,2) has another chessman directly behind it at (4,2).
		Vector3[] p = { new Vector3(2, 2), 
			new Vector3(3, 2), new Vector3(4, 2), new Vector3(2, 3), new Vector3(2, 4),
			new Vector3(1, 2), new Vector3(0, 2), new Vector3(2, 1), new Vector3(2, 0) };
		// PenetrationAttack gets range "4" from pitchingData, which lets one hit reach past the
		// first chessman in a line.
		resetBattlefield(oneTauntTestData("PenetrationAttack", p));
		Chessman pitchingChessman = gm.bf.unitController.getChessman(p[0]);
		Chessman tauntChessman = gm.bf.unitController.getChessman(p[1]);
		Chessman otherChessman = gm.bf.unitController.getChessman(p[2]);
		float c1Hp = tauntChessman.hp;
		float c2Hp = otherChessman.hp;
		int hitTimes = 5;
		for(int i = 0; i < hitTimes; i++) {
			yield return pass("heroIdle");
		}
		test(tauntChessman.hp == c1Hp - pitchingChessman.power * hitTimes, true,
				"Taunt should be hit " + hitTimes + " times");
		// Both the taunting chessman and the one behind it are expected to lose the same 2 * 5 =
		// 10, showing the hit passes through the taunting target.
		test(otherChessman.hp == c2Hp - pitchingChessman.power * hitTimes, true,
				"Other chessman should be hit " + hitTimes + " times");
		yield return null;
	}

	IEnumerator oneTauntTest3() {
		// The taunting chessman at (0,0) is two diagonal steps away, while the plain chessman at
		// (1,1) is adjacent, so taunt is tested when its owner is not reachable.
		Vector3[] p = { new Vector3(2, 2), 
			new Vector3(0, 0), new Vector3(1, 1),};
		resetBattlefield(oneTauntTestData("AttackNearOne", p));
		Chessman pitching = gm.bf.unitController.getChessman(p[0]);
		Chessman taunt = gm.bf.unitController.getChessman(p[1]);
		Chessman other = gm.bf.unitController.getChessman(p[2]);
		float tHp = taunt.hp;
		float oHP = other.hp;
		int hitTimes = 5;
		for(int i = 0; i < hitTimes; i++) {
			yield return pass("heroIdle");
		}
		// Taunt must not pull an attack it cannot reach; all five hits are expected on the
		// adjacent plain chessman instead.
		test(taunt.hp == tHp, true, "Taunt shouldn't be attacked since it's outof range");
		test(other.hp == oHP - pitching.power * hitTimes, true,
				"Other should be attacked " + hitTimes + " times");
		yield return null;
	}

	IEnumerator twoTauntTest1() {
		Vector3[] p = { new Vector3(2, 2), 
			new Vector3(3, 2), new Vector3(3, 3), new Vector3(2, 3), new Vector3(1, 3),
			new Vector3(1, 2), new Vector3(1, 1), new Vector3(2, 1), new Vector3(3, 1) };
		// p[1] and p[2] both taunt; the other six neighbours are plain punching chessmen.
		resetBattlefield(twoTauntTestData("AttackNearOne", p));

		Chessman pitchingChessman = gm.bf.unitController.getChessman(p[0]);
		Chessman t1 = gm.bf.unitController.getChessman(p[1]);
		Chessman t2 = gm.bf.unitController.getChessman(p[2]);
		float t1Hp = t1.hp;
		float t2Hp = t2.hp;
		// Which of two taunting chessmen is hit each round is not fixed by the test, so it keeps
		// passing rounds until both have lost hp, up to ten rounds.
		int maxHitTimes = 10;
		int hitTimes = 0;
		bool bothTauntHit = false;
		for(int i = 0; i < maxHitTimes; i++) {
			// hitTimes is incremented before the pass, so it equals the number of rounds played
			// when the loop breaks; for example, both hit after three rounds gives hitTimes 3.
			hitTimes++;
			yield return pass("heroIdle");
			if(t1.hp < t1Hp && t2.hp < t2Hp) {
				bothTauntHit = true;
				break;
			}
		}

		test(bothTauntHit, true, "WARNING, both taunt 1 and 2 should be attacked");
		// The combined hp check proves no round went to a plain neighbour: after three rounds the
		// two sum to 40 - 2 * 3 = 34.
		test(t1.hp + t2.hp == t1Hp + t2Hp - pitchingChessman.power * hitTimes, true,
				"2 taunt should be attack " + hitTimes + " times");
		yield return null;
	}

	IEnumerator twoTauntTest2() {
		// t1 at (3,2) has o1 at (4,2) behind it on the same row, and t2 at (2,3) has o2 at (2,4)
		// behind it on the same column.
		Vector3[] p = { new Vector3(2, 2), 
			new Vector3(3, 2), new Vector3(2, 3), new Vector3(2, 4), new Vector3(4, 2),
			new Vector3(1, 2), new Vector3(0, 2), new Vector3(2, 1), new Vector3(2, 0) };
		resetBattlefield(twoTauntTestData("PenetrationAttack", p));

		Chessman pitchingChessman = gm.bf.unitController.getChessman(p[0]);
		Chessman t1 = gm.bf.unitController.getChessman(p[1]);
		Chessman t2 = gm.bf.unitController.getChessman(p[2]);
		// o1 is taken from p[4] and o2 from p[3] so each one pairs with the taunting chessman in
		// front of it in its line.
		Chessman o1 = gm.bf.unitController.getChessman(p[4]);
		Chessman o2 = gm.bf.unitController.getChessman(p[3]);
		float t1Hp = t1.hp;
		float t2Hp = t2.hp;
		int maxHitTimes = 10;
		int hitTimes = 0;
		bool bothTauntHit = false;
		for(int i = 0; i < maxHitTimes; i++) {
			hitTimes++;
			yield return pass("heroIdle");
			if(t1.hp < t1Hp && t2.hp < t2Hp) {
				bothTauntHit = true;
				break;
			}
		}

		test(bothTauntHit, true, "WARNING, both of taunt 1 and 2 should be attacked");
		// Every penetrating hit on a taunting chessman also reaches the one behind it, so each
		// pair is expected to end with equal hp.
		test(t1.hp == o1.hp, true,
				"HP of other chessman 1 should be same as taunt 1 since they are in the same line");
		test(t2.hp == o2.hp, true,
				"HP of other chessman 2 should be same as taunt 2 since they are in the same line");
		test(t1.hp + t2.hp == t1Hp + t2Hp - pitchingChessman.power * hitTimes, true,
				"2 taunt should be attack " + hitTimes + " times");
		yield return null;
	}

	IEnumerator allStealthTest1() {
		// The attacker is in the corner at (0,0), and its only two neighbours both carry Stealth.
		Vector3[] p = { new Vector3(0, 0),
			new Vector3(1, 0), new Vector3(0, 1) };
		resetBattlefield(allStealthTestData("AttackNearOne", p));

		Chessman c1 = gm.bf.unitController.getChessman(p[1]);
		Chessman c2 = gm.bf.unitController.getChessman(p[2]);
		float c1Hp = c1.hp;
		float c2Hp = c2.hp;

		yield return pass("heroIdle");

		// With no visible target in reach, neither stealth chessman may lose hp after one round.
		test(c1.hp == c1Hp, true, "Stealth chessman 1 cannot be attacking target");
		test(c2.hp == c2Hp, true, "Stealth chessman 2 cannot be attacking target");
		yield return null;
	}

	IEnumerator allStealthTest2() {
		Vector3[] p = { new Vector3(0, 0),
			new Vector3(1, 0), new Vector3(0, 1) };
		resetBattlefield(allStealthTestData("PenetrationAttack", p));

		Chessman c1 = gm.bf.unitController.getChessman(p[1]);
		Chessman c2 = gm.bf.unitController.getChessman(p[2]);
		float c1Hp = c1.hp;
		float c2Hp = c2.hp;

		yield return pass("heroIdle");

		test(c1.hp == c1Hp, true, "Stealth chessman 1 cannot be attacking target");
		test(c2.hp == c2Hp, true, "Stealth chessman 2 cannot be attacking target");
		yield return null;
	}

	IEnumerator allStealthTest3() {
		// Both stealth chessmen sit in one row from the attacker, so a penetrating hit along that
		// line is expected to touch neither.
		Vector3[] p = { new Vector3(0, 0),
			new Vector3(1, 0), new Vector3(2, 0) };
		resetBattlefield(allStealthTestData("PenetrationAttack", p));

		Chessman c1 = gm.bf.unitController.getChessman(p[1]);
		Chessman c2 = gm.bf.unitController.getChessman(p[2]);
		float c1Hp = c1.hp;
		float c2Hp = c2.hp;

		yield return pass("heroIdle");

		test(c1.hp == c1Hp, true, "Stealth chessman 1 cannot be attacking target");
		test(c2.hp == c2Hp, true, "Stealth chessman 2 cannot be attacking target");
		yield return null;
	}

	IEnumerator oneTauntAndOneStealthTest1() {
		// Around the attacker at (2,2) are a taunting chessman at (3,2), a stealth chessman at
		// (2,3) and a plain one at (1,2).
		Vector3[] p = { new Vector3(2, 2), 
			new Vector3(3, 2), new Vector3(2, 3), new Vector3(1, 2) };
		resetBattlefield(oneTauntAndOneStealthData("AttackNearOne", p));

		float power = gm.bf.unitController.getChessman(p[0]).power;
		Chessman taunt = gm.bf.unitController.getChessman(p[1]);
		float tHp = taunt.hp;

		yield return pass("heroIdle");

		// A single round with power 2 should take the taunting chessman from 20 to 18, so Taunt is
		// preferred over both the stealth and the plain neighbour.
		test(taunt.hp == tHp - power, true, "Pitching should hit taunt");
		yield return null;
	}

	IEnumerator oneTauntAndOneStealthTest2() {
		Vector3[] p = { new Vector3(2, 2), 
			new Vector3(3, 2), new Vector3(2, 3), new Vector3(1, 2) };
		resetBattlefield(oneTauntAndOneStealthData("PenetrationAttack", p));

		float power = gm.bf.unitController.getChessman(p[0]).power;
		Chessman taunt = gm.bf.unitController.getChessman(p[1]);
		float tHp = taunt.hp;

		yield return pass("heroIdle");

		test(taunt.hp == tHp - power, true, "Pitching should hit taunt");
		yield return null;
	}

	IEnumerator oneTauntAndOneStealthTest3() {
		// Here the stealth chessman at (4,2) stands directly behind the taunting one at (3,2).
		Vector3[] p = { new Vector3(2, 2), 
			new Vector3(3, 2), new Vector3(4, 2) };
		resetBattlefield(oneTauntAndOneStealthData("PenetrationAttack", p));

		float power = gm.bf.unitController.getChessman(p[0]).power;
		Chessman taunt = gm.bf.unitController.getChessman(p[1]);
		Chessman stealth = gm.bf.unitController.getChessman(p[2]);
		float tHp = taunt.hp;
		float sHp = stealth.hp;

		yield return pass("heroIdle");

		test(taunt.hp == tHp - power, true, "Pitching should hit taunt");
		// Stealth only blocks being picked as a target; a penetrating hit aimed at the taunting
		// chessman is still expected to damage the stealth chessman behind it.
		test(stealth.hp == sHp - power, true, "Pitching should hit stealth");
		yield return null;
	}

	IEnumerator stealthAttackTest1() {
		// stealthAttackData puts a Dungeon attacker at (2,2) and a Hero with Stealth and its own
		// AttackNearOne at (3,2).
		Vector3[] p = { new Vector3(2, 2), new Vector3(3, 2) };

		resetBattlefield(stealthAttackData("AttackNearOne", "AttackNearOne", p));
		Chessman pitching = gm.bf.unitController.getChessman(p[0]);
		Chessman stealth = gm.bf.unitController.getChessman(p[1]);
		float pHp = pitching.hp;
		float sHp = stealth.hp;
		yield return pass("heroIdle");
		// The stealth chessman keeps full hp while the other side loses 2 per round: 20 - 2 = 18
		// after the first round.
		test(sHp == stealth.hp, true, "Stealth should not be attacked before it attack anyone");
		test(pitching.hp == pHp - stealth.power, true, "Stealth should be able to attack pitching");
		yield return pass("heroIdle");
		test(sHp == stealth.hp, true, "Stealth should not be attacked before it attack anyone");
		// After a second round the expectation is 20 - 2 * 2 = 16 on the pitching side and still
		// no damage on the stealth side.
		test(pitching.hp == pHp - stealth.power * 2, true, "Stealth should be able to attack pitching");
		yield return null;
	}

	IEnumerator stealthAttackTest2() {
		Vector3[] points = { new Vector3(2, 2), new Vector3(3, 2) };
		DungeonChessmanStartData[] data = new DungeonChessmanStartData[2];
		data[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		data[0].customize = pitchingData("AttackNearOne").toJson();
		data[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		data[1].customize = pitchingData("AttackNearOne").toJson();
		this.resetBattlefield(data);

		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		float h2 = c2.hp;

		ConditionData stealthData = new ConditionData();
		stealthData.name = "Stealth";
		// Stealth is added at runtime to the Dungeon chessman rather than through start data,
		// checking that addCondition alone makes it untargetable.
		c2.cm.addCondition(stealthData, null);
		yield return pass("heroIdle");
		test(c2.hp == h2, true,
				"Stealth is seems not active, Chessman 2 with stealth shouldn't be attacked");
		// One round must not consume the condition; the count of IModifyCombatTarget conditions
		// stays 1.
		test(c2.cm.getConditions<IModifyCombatTarget>().Count, 1, "Stealth should not be removed");
		yield return null;
	}

	IEnumerator stealthAttackTest3() {
		Vector3[] points = { new Vector3(2, 2), new Vector3(3, 2) };
		DungeonChessmanStartData[] data = new DungeonChessmanStartData[2];
		data[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		data[0].customize = pitchingData("AttackNearOne").toJson();
		data[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		data[1].customize = pitchingData("AttackNearOne").toJson();
		this.resetBattlefield(data);

		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		float h1 = c1.hp;

		ConditionData stealthData = new ConditionData();
		stealthData.name = "Stealth";
		// Stealth goes on the Hero side this time, and the Dungeon chessman c2 is expected to hit
		// it once: 20 - 2 = 18.
		c1.cm.addCondition(stealthData, null);
		yield return pass("heroIdle");
		test(c1.hp, h1 - c2.power, "Stealth chessman should be attacked after it attacks any one");
		// The condition is still expected to be present after the round even though its owner was
		// hit.
		test(c1.cm.getConditions<IModifyCombatTarget>().Count, 1, "Stealth should not be removed");
		yield return null;
	}

	IEnumerator testStealthWithZeroPower() {
		Vector3[] points = {
			new Vector3(2, 2),
			new Vector3(3, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// stealthData(0) gives the Hero chessman power 0, maxHp 1 and Stealth, plus
		// MoveToBattlefield and AttackNearOne components.
		startData[0].customize = stealthData(0).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = pitchingData("AttackNearOne").toJson();
		this.resetBattlefield(startData);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);

		yield return pass("heroIdle");
		// After one round the zero-power stealth chessman must keep hp equal to maxHp, which here
		// is 1, so any damage would show.
		test(c0.hp, c0.maxHp, "Chessman 0 should not show up");
	}
	
	/**
	 * Usage: one chessman use pitching combat, one chessman with taunt, other chessman are punching
	 */
	DungeonChessmanStartData[] oneTauntTestData(string combatName, Vector3[] points) {
		// points must hold at least two positions, since index 0 is the Hero attacker and index 1
		// the Dungeon taunting chessman.
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = pitchingData(combatName).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = punchingData(true).toJson();
		// The plain punching JSON is built once and the same string is assigned to every remaining
		// chessman.
		string data = punchingData(false).toJson();
		for(int i = 2; i < points.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = data;
		}
		return startData;
	}

	/**
	 * Usage: one chessman use pitching combat, two chessman with taunt, other chessman are punching
	 */
	DungeonChessmanStartData[] twoTauntTestData(string combatName, Vector3[] points) {
		// points must hold at least three positions; indices 1 and 2 both get Taunt, and every
		// later one is a plain Dungeon chessman.
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = pitchingData(combatName).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = punchingData(true).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = punchingData(true).toJson();
		string data = punchingData(false).toJson();
		for(int i = 3; i < points.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = data;
		}
		return startData;
	}

	/// <summary>
	/// Only index 0 is the Hero attacker; every later position becomes a Dungeon chessman with
	/// Stealth and no Taunt.
	/// </summary>
	DungeonChessmanStartData[] allStealthTestData(string combatName, Vector3[] points) {
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = pitchingData(combatName).toJson();
		for(int i = 1; i < points.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = punchingData(false, true).toJson();
		}
		return startData;
	}

	/// <summary>
	/// Index 1 gets Taunt and index 2 gets Stealth, so at least three points are required; with
	/// exactly three the loop for plain chessmen does not run.
	/// </summary>
	DungeonChessmanStartData[] oneTauntAndOneStealthData(string combatName, Vector3[] points) {
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = pitchingData(combatName).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = punchingData(true, false).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = punchingData(false, true).toJson();
		for(int i = 3; i < points.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = punchingData(false).toJson();
		}
		return startData;
	}
	
	/// <summary>
	/// The camps are swapped relative to the other builders: index 0 is the Dungeon attacker and
	/// index 1 is the Hero chessman that gets Stealth.
	/// </summary>
	DungeonChessmanStartData[] stealthAttackData(string enemyCombatName, string combatName,
			Vector3[] points) {
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = pitchingData(enemyCombatName).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		ChessmanData data = pitchingData(combatName);
		// The condition array is replaced rather than appended to, so Stealth becomes the Hero
		// chessman's only condition.
		data.conditions = new ConditionData[]{ new ConditionData() };
		data.conditions[0].name = "Stealth";
		startData[1].customize = data.toJson();
		return startData;
	}

	ChessmanData pitchingData(string combatName) {
		// Stats come from the punching template without conditions (power 2, hp 20), and the
		// components are replaced by one UnitCombat entry named after combatName.
		ChessmanData data = punchingData(false);
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.UnitCombat;
		data.components[0].name = combatName;
		// Only PenetrationAttack receives parameters; any other combat name gets a component with
		// no param dictionary set.
		if(combatName == "PenetrationAttack") {
			data.components[0].param = new System.Collections.Generic.Dictionary<string, string>();
			data.components[0].param["effect"] = "hit";
			data.components[0].param["range"] = "4";
		}
		return data;
	}
	ChessmanData punchingData(bool withTaunt, bool withStealth = false) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		// Power 2 and hp 20 are the numbers every expectation above is computed from; 20 hp
		// outlasts the ten-round maximum of the two-taunt loops.
		data.power = data.originalPower = 2;
		data.hp = data.maxHp = 20;
		data.sp = data.maxSp = 0;
		System.Collections.Generic.List< ConditionData > conditions = new
				System.Collections.Generic.List<ConditionData>();
		// Taunt is added before Stealth, so a chessman with both has them in that order in its
		// start data.
		if(withTaunt) {
			conditions.Add(new ConditionData());
			conditions[conditions.Count - 1].name = "Taunt";
		}
		if(withStealth) {
			conditions.Add(new ConditionData());
			conditions[conditions.Count - 1].name = "Stealth";
		}
		// conditions is only assigned when at least one flag was set; otherwise the field keeps
		// whatever value ChessmanData gives it by default.
		if(conditions.Count > 0) {
			data.conditions = conditions.ToArray();
		}
		return data;
	}
	ChessmanData stealthData(float power) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		// Power is taken from the argument, which testStealthWithZeroPower sets to 0, and maxHp is
		// 1 so a single point of damage would be visible.
		data.power = data.originalPower = power;
		data.hp = data.maxHp = 1;
		// Unlike the punching template, this one sets the chessman type and both an action
		// component and a combat component itself, along with its own Stealth condition.
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.UnitCombat;
		data.components[1].name = "AttackNearOne";
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Stealth";
		return data;
	}
}
