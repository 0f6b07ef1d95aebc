/*
 * Exercises the FuneralSongs death trigger. Each case builds a board, passes the turn in the
 * heroIdle state, then counts the units left or reads hp afterward. startTest waits for heroIdle,
 * then runs four base cases under one test case group and three event cases under a second, in
 * sequence. Every case except testSacrifice calls resetBattlefield before passing. testSacrifice
 * resets the hand and passes first, builds the board afterward, then plays a card instead of
 * passing. Results come from getChessmanList counts at CapabilityFilterLevel.All, hp against
 * maxHp, or the dungeon's campHp.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestFuneralSongs : GamePlayTestScript {
	public override IEnumerator startTest() {
		/// 0. wait for hero idle state
		yield return waitForState("heroIdle");
		// One group holds four cases, so a failure is reported under Base test without naming
		// which case inside it failed.
		startTestCaseGroup("Base test");
		yield return StartCoroutine(baseTest());
		yield return StartCoroutine(testWhenDie());
		yield return StartCoroutine(testWhenAllyDie());
		yield return StartCoroutine(testSacrifice());
		endTestCaseGroup();
		startTestCaseGroup("Events");
		yield return StartCoroutine(testLeaveEvent());
		yield return StartCoroutine(testEventList());
		yield return StartCoroutine(testEventList2());
		endTestCaseGroup();
	}

	/// <summary>
	/// One FuneralSongs unit faces four 1-hp dungeon units. Each hit of power 1 kills one of them.
	/// </summary>
	IEnumerator baseTest() {
		float power = 1f;
		/// 2. Create battlefield
		const int count = 5;
		Vector3[] points = new Vector3[count] {
			Vector3.zero, new Vector3(2, 2), new Vector3(4, 4), new Vector3(4, 0), new Vector3(0, 4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[count];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = funeralData(power).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(1).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(1).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = defaultData(1).toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
		startData[4].customize = defaultData(1).toJson();
		resetBattlefield(startData);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);

		/// 3. Play hero card
		yield return pass("heroIdle");
		// Five units start, so a count of 1 means all four enemies are gone and only the
		// FuneralSongs unit remains.
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 1, "Funeral songs should attack and kill another one");
		// The unit starts at hp 99, so the expected result is 96: three points of self damage from
		// the self param.
		test(c0.hp, c0.maxHp - 3, "Self damage 3 times");
	}

	/// <summary>
	/// The FuneralSongs unit is given only 1 hp and placed between two 1-hp dungeon units.
	/// </summary>
	IEnumerator testWhenDie() {
		float power = 1f;
		/// 2. Create battlefield
		const int count = 3;
		Vector3[] points = new Vector3[count] {
			new Vector3(1, 1), new Vector3(2, 2), new Vector3(3, 3)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[count];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = funeralData(power, 1.0f).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(1).toJson();
		resetBattlefield(startData);

		/// 3. Play hero card
		yield return pass("heroIdle");
		// Three units start, so a count of 2 means exactly one left the field.
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 2, "Should not attack others when die");
	}

	/// <summary>
	/// An allied 1-hp unit at (2,2) stands next to a 1-hp dungeon unit, and the FuneralSongs unit
	/// at (3,3) has the default 99 hp.
	/// </summary>
	IEnumerator testWhenAllyDie() {
		float power = 1f;
		/// 2. Create battlefield
		const int count = 3;
		Vector3[] points = new Vector3[count] {
			new Vector3(1, 1), new Vector3(2, 2), new Vector3(3, 3)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[count];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData(1).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = funeralData(power).toJson();
		resetBattlefield(startData);

		/// 3. Play hero card
		yield return pass("heroIdle");
		// Three units start, so a count of 1 means two were removed.
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 1, "Should attack when ally die");
	}

	IEnumerator testSacrifice() {
		/// 2. Create battlefield
		const int count = 3;
		Vector3[] points = new Vector3[count] {
			Vector3.zero, new Vector3(2, 2), new Vector3(4, 4)
		};

		// The hand is set and the turn passed before the board exists, so the later
		// resetBattlefield is what the played card lands on.
		List<ChessmanData> heroHand = new List<ChessmanData>();
		heroHand.Add(sacrificeData());
		resetHeroHand(heroHand, null);
		yield return pass("heroIdle");

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[count];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = funeralData(1).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(1).toJson();
		resetBattlefield(startData);

		/// 3. Play hero card
		SacrificeAndMoveToBattlefield sacrifice = gm.hero.hand[0].getComponents<IChessmanAction>()[0] as SacrificeAndMoveToBattlefield;
		// The allied unit at (0,0) becomes the oblation before the sacrifice list is read.
		sacrifice.addOblation(gm.bf.unitController.getChessman(points[0]));
		yield return playHandChessmanOn(0, points[0], 0, sacrifice.getSacrificeList());
		// Three units start; one leaves as the oblation and the card is played onto its point. A
		// count of 3 therefore means the 1-hp dungeon unit at (4,4) was not killed by a
		// FuneralSongs attack.
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 3, "Sacrifice should not trigger die event");
		// Waits one frame before the next case starts.
		yield return null;
	}

	IEnumerator testEventList() {
		/// 2. Create battlefield
		const int count = 25;
		// The 5x5 grid from (0,0) to (4,4) holds exactly 25 points. With two of them taken by the
		// FuneralSongs units, the loop fills the other 23 slots, so index ends at 25.
		Vector3[] points = new Vector3[count];
		points[0] = Vector3.zero;
		points[1] = new Vector3(1, 0);
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[count];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = funeralData(1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = funeralData(1).toJson();
		int index = 2;
		for (int r = 0; r < 5; r++) {
			for (int c = 0; c < 5; c++) {
				Vector3 p = new Vector3(c, r, 0);
				// Both preset points must lie inside the grid; otherwise nothing is skipped for
				// them and index would run past the array's 25 slots.
				if (p == points[0] || p == points[1])
					continue;
				points[index] = p;
				startData[index] = new DungeonChessmanStartData("0", points[index], DCPlayer.Camp.Dungeon);
				startData[index].customize = defaultData(1).toJson();
				index++;
			}
		}
		resetBattlefield(startData);

		/// 3. Play hero card
		yield return pass("heroIdle");
		// Only the two FuneralSongs units should remain after all 23 enemies die.
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 2, "Should kill all enemies with correct event order");
	}

	/// <summary>
	/// Two FuneralSongs units: the one at (0,0) has hp 1 so it can die, and the one at (4,4) has hp
	/// 99. A 1-hp enemy is at (1,0) and a 99-hp enemy at (0,4).
	/// </summary>
	IEnumerator testEventList2() {
		/// 2. Create battlefield
		const int count = 4;
		Vector3[] points = new Vector3[count] {
			new Vector3(0, 0), new Vector3(4, 4), new Vector3(1, 0), new Vector3(0, 4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[count];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = funeralData(1, 1.0f).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = funeralData(1).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(1).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		// The 99-hp enemy survives every hit, so its hp records how many attacks reached it.
		startData[3].customize = defaultData(99).toJson();
		resetBattlefield(startData);

		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		Chessman c3 = gm.bf.unitController.getChessman(points[3]);

		/// 3. Play hero card
		yield return pass("heroIdle");
		// With self set to 1, each trigger costs the unit one hp, so 99 - 2 = 97 means two
		// triggers.
		test(c1.hp, c1.maxHp - 2, "Should trigger funeral song twice");
		// 99 - 1 - 2 = 96: one hit counted against C0 and two against C1, as the message states.
		test(c3.hp, c3.maxHp - 1 - 2, "C0 trigger funeral once, C1 trigger funeral twice");
	}

	/// <summary>
	/// Kills a unit that carries a LeaveBattlefield component and checks that the dungeon camp
	/// loses loseScore.
	/// </summary>
	IEnumerator testLeaveEvent() {
		float loseScore = 10f;
		// Both camp hp values are set before the board is built; the assertion compares against
		// maxCampHp.
		gm.dungeon.campHp = 200f;
		gm.hero.campHp = 200f;
		/// 2. Create battlefield
		const int count = 3;
		Vector3[] points = new Vector3[count] {
			Vector3.zero, new Vector3(1, 1), new Vector3(4, 4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[count];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = funeralData(1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(1).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		// The LoseMoraleOnLeave unit has 1 hp, so one hit of power 1 removes it and triggers its
		// leave component.
		startData[2].customize = loseMoraleData(loseScore).toJson();
		resetBattlefield(startData);

		/// 3. Play hero card
		yield return pass("heroIdle");
		// With loseScore 10, the dungeon camp should end at maxCampHp - 10.
		test(gm.dungeon.campHp, gm.dungeon.maxCampHp - loseScore, "Should trigger leave event");
	}

	/// <summary>
	/// A 1-power unit with full hp that moves onto the field and attacks with AttackNearOne; hp
	/// sets both hp and maxHp.
	/// </summary>
	ChessmanData defaultData(float hp) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 1;
		data.hp = data.maxHp = hp;
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.UnitCombat;
		data.components[1].name = "AttackNearOne";
		return data;
	}
	
	/// <summary>
	/// The power argument goes only into the FuneralSongs param; the unit's own power is always 1.
	/// The default hp of 99 lets it absorb self damage, while cases that must let it die pass 1.
	/// </summary>
	ChessmanData funeralData(float power, float hp = 99) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 1;
		data.hp = data.maxHp = hp;
		data.components = new ChessmanComponentData[3];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.UnitCombat;
		// RemoteAttack is this unit's normal combat, separate from the FuneralSongs attacks made
		// on a death.
		data.components[1].name = "RemoteAttack";
		data.components[2] = new ChessmanComponentData();
		data.components[2].type = ChessmanComponent.Type.DidDie;
		data.components[2].name = "FuneralSongs";
		data.components[2].param = new Dictionary<string, string>();
		data.components[2].param.Add("power", power.ToString());
		// self is 1, which matches the self damage the cases assert on this unit's hp.
		data.components[2].param.Add("self", "1");
		return data;
	}

	/// <summary>
	/// A 1-hp card whose only component is SacrificeAndMoveToBattlefield.
	/// </summary>
	ChessmanData sacrificeData() {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 1;
		data.hp = data.maxHp = 1;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "SacrificeAndMoveToBattlefield";
		return data;
	}

	/// <summary>
	/// A 1-hp unit whose LeaveBattlefield component LoseMoraleOnLeave carries loseScore as a
	/// string.
	/// </summary>
	ChessmanData loseMoraleData(float loseScore) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 1;
		data.hp = data.maxHp = 1;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.LeaveBattlefield;
		data.components[0].name = "LoseMoraleOnLeave";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param.Add("loseScore", loseScore.ToString());
		return data;
	}
}
