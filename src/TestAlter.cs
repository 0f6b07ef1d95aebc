/*
 * Tests the Alter ability in gameplay. Each coroutine gives the hero a one-card hand holding an
 * Alter chessman and rebuilds the battlefield from DungeonChessmanStartData entries, whose
 * customize field holds a ChessmanData serialized with toJson. It then plays hand card 0 onto a
 * cell and asserts ids, camps, orders, power or camp HP through test(actual, expected, message).
 * startTest runs the cases one after another in three named groups, awaiting each with yield
 * return StartCoroutine so no case starts before the previous one has finished. The builder
 * methods at the end supply every unit definition and all use id "0", so a unit still reporting
 * "0" afterwards was left as built, while the cases expect "51" on altered units.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
/**
 A test case for alter ability.
 **/
public class TestAlter : GamePlayTestScript
{
	/// <summary>
	/// Waits once for the heroIdle state before any case runs; after that, each case reaches
	/// heroIdle again through its own pass call after replacing the hand.
	/// </summary>
	public override IEnumerator startTest()
	{
		yield return waitForState ("heroIdle");

		startTestCaseGroup ("Base test");
		yield return StartCoroutine (testNoEnemy ());
		yield return StartCoroutine (testAlter ());
		yield return StartCoroutine (testLine ());
		yield return StartCoroutine (testLineNoEnemy ());
		yield return StartCoroutine (testLineOneEnemy ());
		yield return StartCoroutine (testElite ());
		yield return StartCoroutine (testEliteLine ());
		endTestCaseGroup ();

		startTestCaseGroup ("Event test");
		yield return StartCoroutine (testDidEnterBattlefieldEvent ());
		yield return StartCoroutine (testDidDieEvent ());
		yield return StartCoroutine (testLeaveEvent ());
		endTestCaseGroup ();

		startTestCaseGroup ("Aura test");
		yield return StartCoroutine (testAura ());
		yield return StartCoroutine (testAuraEffect ());
		yield return StartCoroutine (testAuraEffect2 ());
		endTestCaseGroup ();
	}

	/// <summary>
	/// Plays the Alter card onto (2,2) of a battlefield rebuilt with no start data, so the ability
	/// has nothing to act on; nothing is asserted afterwards, and the case only needs the play
	/// coroutine to run to its end.
	/// </summary>
	IEnumerator testNoEnemy()
	{
		var cards = new List<ChessmanData> ();
		cards.Add (alterData());
		// Every case repeats this order: replace the hand with the single Alter card, then pass
		// until heroIdle, so hand index 0 used by playHandChessmanOn refers to that card.
		resetHeroHand (cards);
		yield return pass ("heroIdle");

		resetBattlefield ();
		yield return playHandChessmanOn (0, new Vector3 (2f, 2f));
	}

	/// <summary>
	/// Alter goes on (2,2) while two enemies stand at (3,4) and (4,4), cells that share neither row
	/// nor column with (2,2); both are still expected to take id "51", switch to the hero camp and
	/// get a higher order than the played unit.
	/// </summary>
	IEnumerator testAlter()
	{
		var points = new Vector3[] {
			new Vector3(3f, 4f),
			new Vector3(4f, 4f),
			new Vector3(2f, 2f)
		};

		var cards = new List<ChessmanData> ();
		cards.Add (alterData());
		resetHeroHand (cards);
		yield return pass ("heroIdle");

		// Both enemies use defaultData(1f): 1 HP, 0 power and no ability components of their own.
		var startData = new DungeonChessmanStartData[2];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = defaultData (1f).toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
		startData [1].customize = defaultData (1f).toJson ();
		resetBattlefield (startData);
		yield return playHandChessmanOn (0, points[2]);
		// The played unit's order is read only after the play has resolved, and the altered units
		// must compare greater than this value.
		int order = gm.bf.unitController.getChessman (points [2]).order;

		var c0 = gm.bf.unitController.getChessman (points [0]);
		var c1 = gm.bf.unitController.getChessman (points [1]);
		test (c0.id, "51", "Enemy should change to jellyfish");
		test (c1.id, "51", "Enemy should change to jellyfish");

		test (c0.order > order, true, "Order change be changed");
		test (c1.order > order, true, "Order change be changed");

		test (c0.camp, DCPlayer.Camp.Hero, "Enemy's camp should be changed");
		test (c1.camp, DCPlayer.Camp.Hero, "Enemy's camp should be changed");
		// Expects exactly two children under gm.outside, one for each of the two altered units, so
		// this count must follow the number of units that Alter affects.
		test (gm.outside.transform.childCount, 2, "Force leaved chessman should go to outside");
	}

	/// <summary>
	/// Surrounds the placement cell (2,2) with eight enemies, one on every other cell of column x=2
	/// and row y=2 from 0 to 4. Each must end with id "51", in the hero camp, and with an order
	/// above the played unit.
	/// </summary>
	IEnumerator testLine()
	{
		var points = new Vector3[] {
			new Vector3(2f, 0f),
			new Vector3(2f, 1f),
			new Vector3(0f, 2f),
			new Vector3(1f, 2f),
			new Vector3(3f, 2f),
			new Vector3(4f, 2f),
			new Vector3(2f, 3f),
			new Vector3(2f, 4f)
		};

		var cards = new List<ChessmanData> ();
		cards.Add (alterData());
		resetHeroHand (cards);
		yield return pass ("heroIdle");

		var startData = new DungeonChessmanStartData[points.Length];
		for (int i = 0; i < startData.Length; ++i) {
			startData [i] = new DungeonChessmanStartData ("0", points [i], DCPlayer.Camp.Dungeon);
			startData [i].customize = defaultData (1f).toJson ();
		}
		resetBattlefield (startData);

		var placeOn = new Vector3 (2f, 2f);
		yield return playHandChessmanOn (0, placeOn);
		int order = gm.bf.unitController.getChessman (placeOn).order;

		// getChessman is called afresh for every assertion instead of being cached, so each check
		// reads whatever stands on that cell after the play.
		for (int i = 0; i < points.Length; ++i) {
			test (gm.bf.unitController.getChessman (points [i]).id, "51", "Enemy should change to jellyfish");
			test (gm.bf.unitController.getChessman (points [i]).order > order, true, "Order change be changed");
			test (gm.bf.unitController.getChessman (points [i]).camp, DCPlayer.Camp.Hero, "Enemy's camp should be changed");
		}
	}

	/// <summary>
	/// Uses the same eight cells as testLine, but every unit starts in the hero camp, so none is an
	/// enemy of the played card.
	/// </summary>
	IEnumerator testLineNoEnemy()
	{
		var points = new Vector3[] {
			new Vector3(2f, 0f),
			new Vector3(2f, 1f),
			new Vector3(0f, 2f),
			new Vector3(1f, 2f),
			new Vector3(3f, 2f),
			new Vector3(4f, 2f),
			new Vector3(2f, 3f),
			new Vector3(2f, 4f)
		};

		var cards = new List<ChessmanData> ();
		cards.Add (alterData());
		resetHeroHand (cards);
		yield return pass ("heroIdle");

		var startData = new DungeonChessmanStartData[points.Length];
		for (int i = 0; i < startData.Length; ++i) {
			startData [i] = new DungeonChessmanStartData ("0", points [i], DCPlayer.Camp.Hero);
			startData [i].customize = defaultData (1f).toJson ();
		}
		resetBattlefield (startData);

		var placeOn = new Vector3 (2f, 2f);
		yield return playHandChessmanOn (0, placeOn);
		int order = gm.bf.unitController.getChessman (placeOn).order;

		for (int i = 0; i < points.Length; ++i) {
			// Each ally must keep id "0", and the false expectation on the next check means its
			// order must not rise above the played unit's.
			test (gm.bf.unitController.getChessman (points [i]).id, "0", "Should not alter ally");
			test (gm.bf.unitController.getChessman (points [i]).order > order, false, "Should not change order");
		}
	}

	/// <summary>
	/// Builds a mixed column, with an enemy at (2,0) behind an ally at (2,1) and Alter placed at
	/// (2,2); only the enemy is checked, and it must be altered even though the ally stands between
	/// it and the placement cell.
	/// </summary>
	IEnumerator testLineOneEnemy()
	{
		var points = new Vector3[] {
			new Vector3(2f, 0f),
			new Vector3(2f, 1f),
		};

		var cards = new List<ChessmanData> ();
		cards.Add (alterData());
		resetHeroHand (cards);
		yield return pass ("heroIdle");

		var startData = new DungeonChessmanStartData[2];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = defaultData (1f).toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Hero);
		startData [1].customize = defaultData (1f).toJson ();
		resetBattlefield (startData);

		var placeOn = new Vector3 (2f, 2f);
		yield return playHandChessmanOn (0, placeOn);
		int order = gm.bf.unitController.getChessman (placeOn).order;

		test (gm.bf.unitController.getChessman (points [0]).id, "51", "Enemy should change to jellyfish");
		test (gm.bf.unitController.getChessman (points [0]).order > order, true, "Order change be changed");
		test (gm.bf.unitController.getChessman (points [0]).camp, DCPlayer.Camp.Hero, "Enemy's camp should be changed");
	}

	/// <summary>
	/// A single enemy built by eliteData carries the Elite condition; after Alter is played at
	/// (2,2), the unit must still report id "0".
	/// </summary>
	IEnumerator testElite()
	{
		var points = new Vector3[] {
			new Vector3(4f, 4f)
		};

		var cards = new List<ChessmanData> ();
		cards.Add (alterData());
		resetHeroHand (cards);
		yield return pass ("heroIdle");

		var startData = new DungeonChessmanStartData[1];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = eliteData ().toJson ();
		resetBattlefield (startData);

		var placeOn = new Vector3 (2f, 2f);
		yield return playHandChessmanOn (0, placeOn);
		test (gm.bf.unitController.getChessman (points [0]).id, "0", "Should not alter an elite");
	}

	/// <summary>
	/// Places two elites at (3,2) and (4,2), on the placement cell's row; neither may be altered,
	/// so standing on that line does not outweigh the Elite condition.
	/// </summary>
	IEnumerator testEliteLine()
	{
		var points = new Vector3[] {
			new Vector3(3f, 2f),
			new Vector3(4f, 2f)
		};

		var cards = new List<ChessmanData> ();
		cards.Add (alterData());
		resetHeroHand (cards);
		yield return pass ("heroIdle");

		var startData = new DungeonChessmanStartData[2];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = eliteData ().toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
		startData [1].customize = eliteData ().toJson ();
		resetBattlefield (startData);

		var placeOn = new Vector3 (2f, 2f);
		yield return playHandChessmanOn (0, placeOn);
		test (gm.bf.unitController.getChessman (points [0]).id, "0", "Should not alter an elite");
		test (gm.bf.unitController.getChessman (points [1]).id, "0", "Should not alter an elite");
	}

	/// <summary>
	/// Two plain enemies sit on row 2 and an enemy with an Alert ability on DidEnterBattlefield
	/// (power 99, percent 100) stands at (0,0).
	/// </summary>
	IEnumerator testDidEnterBattlefieldEvent()
	{
		var points = new Vector3[] {
			new Vector3(3f, 2f),
			new Vector3(4f, 2f),
			new Vector3(0f, 0f)
		};

		var cards = new List<ChessmanData> ();
		cards.Add (alterData());
		resetHeroHand (cards);
		yield return pass ("heroIdle");

		var startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = defaultData (1f).toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
		startData [1].customize = defaultData (1f).toJson ();
		startData [2] = new DungeonChessmanStartData ("0", points [2], DCPlayer.Camp.Dungeon);
		startData [2].customize = alertData ().toJson ();
		resetBattlefield (startData);

		var placeOn = new Vector3 (2f, 2f);
		yield return playHandChessmanOn (0, placeOn);
		// Expects the hero camp to be empty after the play, the Alter unit included, in line with
		// altered units being expected to set off the did-enter-battlefield event.
		test (gm.bf.unitController.getChessmanList (DCPlayer.Camp.Hero).Count, 0, "Jellyfish should be killed since it trigger did enter battlefield event");
	}

	/// <summary>
	/// Places three plain enemies on row 4 and a FuneralSongs enemy (DidDie, power 99) at (0,0),
	/// with Alter played at (1,4) at the start of that row.
	/// </summary>
	IEnumerator testDidDieEvent()
	{
		var points = new Vector3[] {
			new Vector3(2f, 4f),
			new Vector3(3f, 4f),
			new Vector3(4f, 4f),
			new Vector3(0f, 0f)
		};

		var cards = new List<ChessmanData> ();
		cards.Add (alterData());
		resetHeroHand (cards);
		yield return pass ("heroIdle");

		var startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = defaultData (1f).toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
		startData [1].customize = defaultData (1f).toJson ();
		startData [2] = new DungeonChessmanStartData ("0", points [2], DCPlayer.Camp.Dungeon);
		startData [2].customize = defaultData (1f).toJson ();
		startData [3] = new DungeonChessmanStartData ("0", points [3], DCPlayer.Camp.Dungeon);
		startData [3].customize = funeralSongsData ().toJson ();
		resetBattlefield (startData);

		var placeOn = new Vector3 (1f, 4f);
		yield return playHandChessmanOn (0, placeOn);

		// Five chessmen are on the board after the play (four enemies plus the played card), and
		// four of them must be in the hero camp, so the did-die trigger must not remove altered
		// units.
		test (gm.bf.unitController.getChessmanList (DCPlayer.Camp.Hero).Count, 4, "Jellyfish should not be killed by funeral songs");
	}

	/// <summary>
	/// A single enemy at (4,4) has a LeaveBattlefield ability, LoseMoraleOnLeave, with loseScore
	/// 10; after Alter, dungeon camp HP must still equal its maximum, so altering that unit must
	/// not fire its leave ability.
	/// </summary>
	IEnumerator testLeaveEvent()
	{
		var points = new Vector3[] {
			new Vector3(4f, 4f),
		};

		var cards = new List<ChessmanData> ();
		cards.Add (alterData());
		resetHeroHand (cards);
		yield return pass ("heroIdle");

		var startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = loseCampHpData ().toJson ();
		resetBattlefield (startData);

		var placeOn = new Vector3 (2f, 2f);
		yield return playHandChessmanOn (0, placeOn);

		test (gm.dungeon.campHp, gm.dungeon.maxCampHp, "Should not trigger leave event");
	}

	/// <summary>
	/// An ally sits at (2,3), an enemy PowerAura source at (2,4) and a plain enemy c2 at (3,4).
	/// Before the play c2 must have power above originalPower, and afterwards its power must be
	/// back at originalPower, so the aura must no longer reach it.
	/// </summary>
	IEnumerator testAura()
	{
		var points = new Vector3[] {
			new Vector3(2f, 3f),
			new Vector3(2f, 4f),
			new Vector3(3f, 4f)
		};

		var cards = new List<ChessmanData> ();
		cards.Add (alterData());
		resetHeroHand (cards);
		yield return pass ("heroIdle");

		var startData = new DungeonChessmanStartData[3];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
		startData [0].customize = defaultData (1f).toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
		startData [1].customize = auraData ().toJson ();
		startData [2] = new DungeonChessmanStartData ("0", points [2], DCPlayer.Camp.Dungeon);
		startData [2].customize = defaultData (1f).toJson ();
		resetBattlefield (startData);
		// Called before the first power check, so aura effects reflect the units that
		// resetBattlefield has just placed.
		gm.bf.unitController.postUnitPositionChange ();

		// This reference is kept across the play rather than fetched again, unlike the lookups in
		// testAuraEffect.
		var c2 = gm.bf.unitController.getChessman (points [2], UnitController.CapabilityFilterLevel.All);
		test (c2.power > c2.originalPower, true, "C2 should get power aura effect");

		var placeOn = new Vector3 (2f, 2f);
		yield return playHandChessmanOn (0, placeOn);

		test (c2.power, c2.originalPower, "C2's power should return since aura was removed");
	}

	/// <summary>
	/// The plain enemy c1 at (2,4) starts boosted by a dungeon-camp PowerAura at (3,4). Once Alter
	/// moves c1 to the hero camp, its power must fall back to originalPower.
	/// </summary>
	IEnumerator testAuraEffect()
	{
		var points = new Vector3[] {
			new Vector3(2f, 3f),
			new Vector3(2f, 4f),
			new Vector3(3f, 4f)
		};

		var cards = new List<ChessmanData> ();
		cards.Add (alterData());
		resetHeroHand (cards);
		yield return pass ("heroIdle");

		var startData = new DungeonChessmanStartData[3];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
		startData [0].customize = defaultData (1f).toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
		startData [1].customize = defaultData (1f).toJson ();
		startData [2] = new DungeonChessmanStartData ("0", points [2], DCPlayer.Camp.Dungeon);
		startData [2].customize = auraData ().toJson ();
		resetBattlefield (startData);
		gm.bf.unitController.postUnitPositionChange ();

		var c1 = gm.bf.unitController.getChessman (points [1], UnitController.CapabilityFilterLevel.All);
		test (c1.power > c1.originalPower, true, "C1 should get power aura effect");

		var placeOn = new Vector3 (2f, 2f);
		yield return playHandChessmanOn (0, placeOn);

		// Fetched again after the play, so the check reads the chessman standing on (2,4) after
		// alteration rather than the earlier reference.
		c1 = gm.bf.unitController.getChessman (points [1], UnitController.CapabilityFilterLevel.All);
		test (c1.power, c1.originalPower, "C1 should remove power aura effect after its camp was changed");
	}

	/// <summary>
	/// Mirrors testAuraEffect with the PowerAura source at (3,4) in the hero camp. Enemy c1 at
	/// (2,4) therefore starts unboosted and must gain power above originalPower once Alter moves it
	/// into the aura's camp.
	/// </summary>
	IEnumerator testAuraEffect2()
	{
		var points = new Vector3[] {
			new Vector3(2f, 3f),
			new Vector3(2f, 4f),
			new Vector3(3f, 4f)
		};

		var cards = new List<ChessmanData> ();
		cards.Add (alterData());
		resetHeroHand (cards);
		yield return pass ("heroIdle");

		var startData = new DungeonChessmanStartData[3];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
		startData [0].customize = defaultData (1f).toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
		startData [1].customize = defaultData (1f).toJson ();
		startData [2] = new DungeonChessmanStartData ("0", points [2], DCPlayer.Camp.Hero);
		startData [2].customize = auraData ().toJson ();
		resetBattlefield (startData);
		gm.bf.unitController.postUnitPositionChange ();

		var c1 = gm.bf.unitController.getChessman (points [1], UnitController.CapabilityFilterLevel.All);
		test (c1.power, c1.originalPower, "C1 should not get power aura effect");

		var placeOn = new Vector3 (2f, 2f);
		yield return playHandChessmanOn (0, placeOn);

		c1 = gm.bf.unitController.getChessman (points [1], UnitController.CapabilityFilterLevel.All);
		test (c1.power > c1.originalPower, true, "C1 should get power aura effect after its camp was changed");
	}

	/// <summary>
	/// Template for plain units: power and originalPower 0, HP and maxHp both set to hp, and only
	/// the MoveToBattlefield action and AttackNearOne combat components. Every call in this class
	/// passes 1f, giving 1 HP units.
	/// </summary>
	ChessmanData defaultData(float hp)
	{
		var cardData = new ChessmanData ();

		cardData.id = "0";
		cardData.type = Chessman.ChessmanType.Unit;
		cardData.atlas = "chessman atlas 0";
		cardData.sprite = "chessman 0";
		cardData.power = cardData.originalPower = 0f;
		cardData.hp = cardData.maxHp = hp;
		cardData.components = new ChessmanComponentData[2];

		cardData.components [0] = new ChessmanComponentData ();
		cardData.components [0].type = ChessmanComponent.Type.ChessmanAction;
		cardData.components [0].name = "MoveToBattlefield";

		cardData.components [1] = new ChessmanComponentData ();
		cardData.components [1].type = ChessmanComponent.Type.UnitCombat;
		cardData.components [1].name = "AttackNearOne";

		return cardData;
	}

	/// <summary>
	/// Template for the card placed in the hero's hand. It shares defaultData's base but has a
	/// fixed 4 HP and a third component, Alter, registered under the DidEnterBattlefield type.
	/// </summary>
	ChessmanData alterData()
	{
		var cardData = new ChessmanData ();

		cardData.id = "0";
		cardData.type = Chessman.ChessmanType.Unit;
		cardData.atlas = "chessman atlas 0";
		cardData.sprite = "chessman 0";
		cardData.power = cardData.originalPower = 0f;
		cardData.hp = cardData.maxHp = 4f;
		cardData.components = new ChessmanComponentData[3];

		cardData.components [0] = new ChessmanComponentData ();
		cardData.components [0].type = ChessmanComponent.Type.ChessmanAction;
		cardData.components [0].name = "MoveToBattlefield";

		cardData.components [1] = new ChessmanComponentData ();
		cardData.components [1].type = ChessmanComponent.Type.UnitCombat;
		cardData.components [1].name = "AttackNearOne";

		cardData.components [2] = new ChessmanComponentData ();
		cardData.components [2].type = ChessmanComponent.Type.DidEnterBattlefield;
		cardData.components [2].name = "Alter";

		return cardData;
	}

	/// <summary>
	/// Template for a 4 HP unit with no ability components; its single condition named Elite is
	/// what testElite and testEliteLine expect to prevent alteration.
	/// </summary>
	ChessmanData eliteData()
	{
		var cardData = new ChessmanData ();

		cardData.id = "0";
		cardData.type = Chessman.ChessmanType.Unit;
		cardData.atlas = "chessman atlas 0";
		cardData.sprite = "chessman 0";
		cardData.power = cardData.originalPower = 0f;
		cardData.hp = cardData.maxHp = 4f;
		cardData.components = new ChessmanComponentData[2];

		cardData.components [0] = new ChessmanComponentData ();
		cardData.components [0].type = ChessmanComponent.Type.ChessmanAction;
		cardData.components [0].name = "MoveToBattlefield";

		cardData.components [1] = new ChessmanComponentData ();
		cardData.components [1].type = ChessmanComponent.Type.UnitCombat;
		cardData.components [1].name = "AttackNearOne";

		cardData.conditions = new ConditionData[1];
		cardData.conditions [0] = new ConditionData ();
		cardData.conditions [0].name = "Elite";

		return cardData;
	}

	/// <summary>
	/// Template for a 4 HP unit with an Alert component under DidEnterBattlefield. Like every
	/// component parameter in this class, its power "99" and percent "100" are stored as strings in
	/// a dictionary keyed by name.
	/// </summary>
	ChessmanData alertData()
	{
		var cardData = new ChessmanData ();

		cardData.id = "0";
		cardData.type = Chessman.ChessmanType.Unit;
		cardData.atlas = "chessman atlas 0";
		cardData.sprite = "chessman 0";
		cardData.power = cardData.originalPower = 0f;
		cardData.hp = cardData.maxHp = 4f;
		cardData.components = new ChessmanComponentData[3];

		cardData.components [0] = new ChessmanComponentData ();
		cardData.components [0].type = ChessmanComponent.Type.ChessmanAction;
		cardData.components [0].name = "MoveToBattlefield";

		cardData.components [1] = new ChessmanComponentData ();
		cardData.components [1].type = ChessmanComponent.Type.UnitCombat;
		cardData.components [1].name = "AttackNearOne";

		cardData.components [2] = new ChessmanComponentData ();
		cardData.components [2].type = ChessmanComponent.Type.DidEnterBattlefield;
		cardData.components [2].name = "Alert";
		cardData.components[2].param = new Dictionary<string, string>();
		cardData.components[2].param["power"] = "99";
		cardData.components[2].param["percent"] = "100";

		return cardData;
	}

	/// <summary>
	/// Template for a 4 HP unit whose FuneralSongs component is registered under DidDie with power
	/// "99"; testDidDieEvent places one at (0,0).
	/// </summary>
	ChessmanData funeralSongsData()
	{
		var cardData = new ChessmanData ();

		cardData.id = "0";
		cardData.type = Chessman.ChessmanType.Unit;
		cardData.atlas = "chessman atlas 0";
		cardData.sprite = "chessman 0";
		cardData.power = cardData.originalPower = 0f;
		cardData.hp = cardData.maxHp = 4f;
		cardData.components = new ChessmanComponentData[3];

		cardData.components [0] = new ChessmanComponentData ();
		cardData.components [0].type = ChessmanComponent.Type.ChessmanAction;
		cardData.components [0].name = "MoveToBattlefield";

		cardData.components [1] = new ChessmanComponentData ();
		cardData.components [1].type = ChessmanComponent.Type.UnitCombat;
		cardData.components [1].name = "AttackNearOne";

		cardData.components [2] = new ChessmanComponentData ();
		cardData.components [2].type = ChessmanComponent.Type.DidDie;
		cardData.components [2].name = "FuneralSongs";
		cardData.components[2].param = new Dictionary<string, string>();
		cardData.components[2].param["power"] = "99";

		return cardData;
	}

	/// <summary>
	/// Template for a 4 HP unit whose LoseMoraleOnLeave component is registered under
	/// LeaveBattlefield with loseScore "10"; testLeaveEvent compares campHp with maxCampHp to check
	/// that the component was not triggered.
	/// </summary>
	ChessmanData loseCampHpData()
	{
		var cardData = new ChessmanData ();

		cardData.id = "0";
		cardData.type = Chessman.ChessmanType.Unit;
		cardData.atlas = "chessman atlas 0";
		cardData.sprite = "chessman 0";
		cardData.power = cardData.originalPower = 0f;
		cardData.hp = cardData.maxHp = 4f;
		cardData.components = new ChessmanComponentData[3];

		cardData.components [0] = new ChessmanComponentData ();
		cardData.components [0].type = ChessmanComponent.Type.ChessmanAction;
		cardData.components [0].name = "MoveToBattlefield";

		cardData.components [1] = new ChessmanComponentData ();
		cardData.components [1].type = ChessmanComponent.Type.UnitCombat;
		cardData.components [1].name = "AttackNearOne";

		cardData.components [2] = new ChessmanComponentData ();
		cardData.components [2].type = ChessmanComponent.Type.LeaveBattlefield;
		cardData.components [2].name = "LoseMoraleOnLeave";
		cardData.components[2].param = new Dictionary<string, string>();
		cardData.components[2].param["loseScore"] = "10";

		return cardData;
	}

	/// <summary>
	/// Template for the aura source. It starts at power 1 rather than 0 and carries a PowerAura
	/// component with additionPower "9". It is also the only template that gives its
	/// MoveToBattlefield component a parameter, an id of "0".
	/// </summary>
	ChessmanData auraData()
	{
		var cardData = new ChessmanData ();

		cardData.id = "0";
		cardData.type = Chessman.ChessmanType.Unit;
		cardData.atlas = "chessman atlas 0";
		cardData.sprite = "chessman 0";
		cardData.power = cardData.originalPower = 1f;
		cardData.hp = cardData.maxHp = 4f;
		cardData.components = new ChessmanComponentData[2];

		cardData.components [0] = new ChessmanComponentData ();
		cardData.components [0].type = ChessmanComponent.Type.ChessmanAction;
		cardData.components [0].name = "MoveToBattlefield";
		cardData.components [0].param = new Dictionary<string, string> ();
		cardData.components [0].param ["id"] = "0";

		cardData.components [1] = new ChessmanComponentData ();
		cardData.components [1].type = ChessmanComponent.Type.Aura;
		cardData.components [1].name = "PowerAura";
		cardData.components [1].param = new Dictionary<string, string>();
		// Add is used on a dictionary created on the line above, so the key cannot already be
		// present and the call will not throw.
		cardData.components[1].param.Add("additionPower", "9");

		return cardData;
	}
}
