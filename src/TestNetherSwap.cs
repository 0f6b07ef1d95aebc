/*
 * Coroutine gameplay tests for a unit whose DidEnterBattlefield component is "NetherSwap". The
 * tests expect it, when played beside an enemy, to trade cells with that enemy and stun it, and to
 * leave an ally in place. Each case rebuilds the battlefield with resetBattlefield, replaces the
 * hero hand with a single card, draws it, and plays hand index 0 onto a target cell. It then
 * asserts on whatever chessmen the unit controller reports at the relevant cells.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestNetherSwap : GamePlayTestScript {
	public override IEnumerator startTest() {
		// Every case starts from the hero's idle state, and each case resets its own battlefield
		// and hand instead of reusing what the previous case left.
		yield return waitForState("heroIdle");

		startTestCaseGroup("Base test");
		yield return StartCoroutine(testEnemy());
		yield return StartCoroutine(testAlly());
		endTestCaseGroup();

		startTestCaseGroup("Test battlefield");
		yield return StartCoroutine(testChest());
		yield return StartCoroutine(testCastle());
		yield return StartCoroutine(testAuraState());
		endTestCaseGroup();
	}

	/// <summary>
	/// An enemy stands at (2,2) and the card lands on (3,2). Afterwards the chessman at (2,2) must
	/// be hero camp and the one at (3,2) dungeon camp, which shows the two swapped. The enemy must
	/// also carry exactly one IDisableCombat condition.
	/// </summary>
	IEnumerator testEnemy() {
		Vector3 point0 = new Vector3(2f, 2f);
		Vector3 point1 = new Vector3(3f, 2f);

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", point0, DCPlayer.Camp.Dungeon);
		// The placed chessman's full definition is passed as JSON through customize. The same
		// pattern is used for every chessman placed in these tests.
		startData[0].customize = defaultData().toJson();
		resetBattlefield(startData);

		List<ChessmanData> handM = new List<ChessmanData>();
		handM.Add(netherSwapData());
		resetHeroHand(handM);

		yield return heroDrawFullHand();

		yield return playHandChessmanOn(0, point1);

		Chessman c0 = gm.bf.unitController.getChessman(point0);
		Chessman c1 = gm.bf.unitController.getChessman(point1);

		test(c0.camp, DCPlayer.Camp.Hero, "Should move to enemy's position");
		test(c1.camp, DCPlayer.Camp.Dungeon, "Position should be swapped");
		test(c1.cm.getConditions<IDisableCombat>().Count, 1, "Should add stunned to enemy");
	}

	/// <summary>
	/// The layout matches testEnemy, but the unit at (2,2) is hero camp. c0 is read before the play
	/// and compared afterwards, so the check passes only if the same chessman object still occupies
	/// (2,2).
	/// </summary>
	IEnumerator testAlly() {
		Vector3 point0 = new Vector3(2f, 2f);
		Vector3 point1 = new Vector3(3f, 2f);

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", point0, DCPlayer.Camp.Hero);
		startData[0].customize = defaultData().toJson();
		resetBattlefield(startData);

		List<ChessmanData> handM = new List<ChessmanData>();
		handM.Add(netherSwapData());
		resetHeroHand(handM);

		yield return heroDrawFullHand();
		Chessman c0 = gm.bf.unitController.getChessman(point0);

		yield return playHandChessmanOn(0, point1);

		Chessman c00 = gm.bf.unitController.getChessman(point0);
		test(c0, c00, "Shouldn't swap position with an ally");
	}

	/// <summary>
	/// An enemy stands at (2,2) and a chest is registered at (3,2). The card is played onto the
	/// chest's cell, so the swap runs with a chest on the landing cell.
	/// </summary>
	IEnumerator testChest() {
		Vector3[] chestPoints = new Vector3[] {
			new Vector3 (3, 2),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", new Vector3(2, 2), DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData().toJson();
		resetBattlefield(startData);
		resetChestMap(chestPoints);

		List<ChessmanData> handM = new List<ChessmanData>();
		handM.Add(netherSwapData());
		resetHeroHand(handM);

		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, chestPoints[0]);
	}

	/// <summary>
	/// Castles worth 10 at (2,2) and 30 at (3,2). The enemy starts on the 10 castle and the card
	/// lands on the 30 one. After the swap the enemy holds the 30 castle and the hero unit holds
	/// the 10 one, so hero campHp must be max minus 30 and dungeon campHp max minus 10.
	/// </summary>
	IEnumerator testCastle() {
		float castleScore0 = 10;
		float castleScore1 = 30;

		Vector3[] points = new Vector3[] {
			new Vector3 (2, 2),
			new Vector3 (3, 2),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData().toJson();
		resetBattlefield(startData);

		createCastle(points[0], castleScore0, castleScore0);
		createCastle(points[1], castleScore1, castleScore1);

		List<ChessmanData> handM = new List<ChessmanData>();
		handM.Add(netherSwapData());
		resetHeroHand(handM);

		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[1]);
		// The campHp checks expect castle scores to have been charged by the time play returns to
		// heroIdle.
		yield return pass("heroIdle");

		test(gm.hero.campHp, gm.hero.maxCampHp - castleScore1, "Dungeon's chessman should take castle 1");
		test(gm.dungeon.campHp, gm.dungeon.maxCampHp - castleScore0, "Player's chessman should take castle 0");
	}

	/// <summary>
	/// An enemy stands at (2,2), with PowerAura units of additionPower 1 at (1,1) on the dungeon
	/// side and at (1,3) on the hero side. The enemy must be boosted before the swap. After the
	/// card lands on (3,2), the chessman at (2,2) must be a different object that is boosted, and
	/// the moved c0 must be back at originalPower. This checks that auras are reapplied for both
	/// chessmen when they change cells.
	/// </summary>
	IEnumerator testAuraState() {
		Vector3[] points = new Vector3[] {
			new Vector3(2f, 2f),
			new Vector3(1f, 1f),
			new Vector3(1f, 3f),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = powerAuraChessmanData().toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = powerAuraChessmanData().toJson();
		resetBattlefield(startData);

		List<ChessmanData> handM = new List<ChessmanData>();
		handM.Add(netherSwapData());
		resetHeroHand(handM);

		yield return heroDrawFullHand();
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		test(c0.power > c0.originalPower, true, "C0 should have power aura effect before nether swap enter battlefield");

		yield return playHandChessmanOn(0, new Vector3(3f, 2f));
		Chessman newChessman = gm.bf.unitController.getChessman(points[0]);
		test(c0 != newChessman, true, "Position should be swapped");
		test(c0.power, c0.originalPower, "C0 should lose power aura effect");
		test(newChessman.power > newChessman.originalPower, true, "New chessman should get power aura effect");
	}

	/// <summary>
	/// A plain unit with power 0, hp 1 and only a MoveToBattlefield action, with no trigger or aura
	/// component.
	/// </summary>
	ChessmanData defaultData() {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 1;

		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";

		return data;
	}

	/// <summary>
	/// Has the same stats as defaultData plus a DidEnterBattlefield component named "NetherSwap",
	/// which is the behaviour every case in this class exercises.
	/// </summary>
	ChessmanData netherSwapData() {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 1;

		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[1].name = "NetherSwap";

		return data;
	}

	/// <summary>
	/// A base unit plus a "PowerAura" Aura component. Its additionPower param is the string "1".
	/// Because base power is 0, any boost makes power exceed originalPower, which is what
	/// testAuraState compares.
	/// </summary>
	ChessmanData powerAuraChessmanData() {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 1;

		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.Aura;
		data.components[1].name = "PowerAura";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param.Add("additionPower", "1");

		return data;
	}
}
