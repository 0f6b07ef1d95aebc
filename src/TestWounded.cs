/*
 * Gameplay tests for the Wounded entry component, which is expected to deal its damage param to
 * its own piece when that piece is played. Cases play a Wounded card on (2,2) alone and check that
 * a Wounded piece already placed by resetBattlefield is left alone when a plain ally or a
 * dungeon-hand piece enters beside it. They also combine the self-damage with a Dungeon Alert
 * piece at (0,0). Every case uses damage 2.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestWounded : GamePlayTestScript
{
	public override IEnumerator startTest()
	{
		// Setup waits for the first heroIdle, and each case is awaited before the next resets the
		// board.
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test when enter battle field");
		yield return StartCoroutine(testWhenWoundedEnter());
		yield return StartCoroutine(testWhenNoWoundedAllyEnter());
		yield return StartCoroutine(testWhenNoWoundedEnemyEnter());
		endTestCaseGroup();

		startTestCaseGroup("Test with alert");
		yield return StartCoroutine(testWithAlert1());
		yield return StartCoroutine(testWithAlert2());
		endTestCaseGroup();
	}

	private IEnumerator testWhenWoundedEnter()
	{
		Vector3[] points = new Vector3[]{ new Vector3(2, 2) };
		float damage = 2;

		resetBattlefield(null);
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(woundedChessmanData(0, 4, 4, damage));

		resetHeroHand(hand);
		yield return pass("heroIdle");
		
		yield return playHandChessmanOn(0, points[0], 0);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		// With hp 4 of maxHp 4 and damage 2 the expected hp is 4 - 2 = 2.
		test(c0.hp, c0.maxHp - damage, "Chessman should take damage");
	}

	private IEnumerator testWhenNoWoundedAllyEnter()
	{
		Vector3[] points = new Vector3[]{ new Vector3(2, 2), new Vector3(2, 3) };
		float damage = 2;

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// This Wounded piece enters through resetBattlefield, not from the hand, and the test
		// expects it to stay at its full hp of 4.
		startData[0].customize = woundedChessmanData(0, 4, 4, damage).toJson();
		resetBattlefield(startData);
		
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(defaultData(0, 4, 4));

		resetHeroHand(hand);
		yield return pass("heroIdle");
		
		// A plain ally enters at (2,3); both pieces staying at max hp shows Wounded reacts to
		// neither the start placement nor another piece entering.
		yield return playHandChessmanOn(0, points[1], 0);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		test(c0.hp, c0.maxHp, "Chessman 0 shouldn't take damage");
		test(c1.hp, c1.maxHp, "Chessman 1 shouldn't take damage");
	}

	private IEnumerator testWhenNoWoundedEnemyEnter()
	{
		Vector3[] points = new Vector3[]{ new Vector3(2, 2), new Vector3(2, 3) };
		float damage = 2;

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = woundedChessmanData(0, 4, 4, damage).toJson();
		resetBattlefield(startData);
		
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(defaultData(0, 4, 4));
		
		// The newcomer comes from the dungeon side's hand and is played with playDungeonHandOn
		// instead of the hero's hand.
		resetDungeonHand(hand, null);
		yield return pass("heroIdle");
		
		yield return playDungeonHandOn(0, points[1], 0);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		test(c0.hp, c0.maxHp, "Chessman 0 shouldn't take damage");
		test(c1.hp, c1.maxHp, "Chessman 1 shouldn't take damage");
	}

	private IEnumerator testWithAlert1()
	{
		Vector3[] points = new Vector3[]{ new Vector3(2, 2), new Vector3(0, 0) };
		float damage = 2;
		float alertPower = 2;
		float percent = 100;

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		// The Alert piece sits in the Dungeon camp at (0,0) with power 2 and percent 100.
		startData[0].customize = alertChessmanData(0, 4, 4, alertPower, percent).toJson();
		resetBattlefield(startData);
		
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(woundedChessmanData(0, 10, 10, damage));
		
		// The cast picks the overload whose second parameter is a List<ChessmanData>; a bare null
		// would not say which overload is meant.
		resetHeroHand(hand, (List<ChessmanData>)null);
		yield return pass("heroIdle");
		
		yield return playHandChessmanOn(0, points[0], 0);
		Chessman c = gm.bf.unitController.getChessman(points[0]);
		// From hp 10 of 10, minus 2 from Wounded and 2 from the alert, 6 is left, so both hits
		// must land.
		test(c.hp, c.maxHp - damage - alertPower, "Chessman 0 should wound and be shooted");
	}

	private IEnumerator testWithAlert2()
	{
		Vector3[] points = new Vector3[]{ new Vector3(2, 2), new Vector3(0, 0) };
		float damage = 2;
		float alertPower = 2;
		float percent = 100;
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[0].customize = alertChessmanData(0, 4, 4, alertPower, percent).toJson();
		resetBattlefield(startData);
		
		List<ChessmanData> hand = new List<ChessmanData>();
		// hp 1 of maxHp 10: the Wounded damage of 2 alone takes it to -1.
		hand.Add(woundedChessmanData(0, 1, 10, damage));
		
		resetHeroHand(hand, (List<ChessmanData>)null);
		yield return pass("heroIdle");
		
		yield return playHandChessmanOn(0, points[0], 0);
		Chessman c = gm.bf.unitController.getChessman(points[0]);
		// A null lookup means no chessman is left at (2,2), i.e. the piece died and was removed.
		test(c, null, "Chessman 0 should wound self to die");
	}

	/// <summary>
	/// Plain unit whose only component is MoveToBattlefield; originalPower is copied from power.
	/// </summary>
	private ChessmanData defaultData(float power, float hp, float maxHp)
	{
		ChessmanData ret = new ChessmanData();
		ret.id = "0";
		ret.type = Chessman.ChessmanType.Unit;
		ret.atlas = "chessman atlas 0";
		ret.sprite = "chessman 0";
		ret.power = power;
		ret.originalPower = power;
		ret.hp = hp;
		ret.maxHp = maxHp;
		ret.components = new ChessmanComponentData[1];
		ret.components[0] = new ChessmanComponentData();
		ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
		ret.components[0].name = "MoveToBattlefield";
		return ret;
	}

	/// <summary>
	/// damage is stored as the Wounded component's damage param string, e.g. 2 becomes "2".
	/// </summary>
	private ChessmanData woundedChessmanData(float power, float hp, float maxHp, float damage)
	{
		ChessmanData ret = new ChessmanData();
		ret.id = "0";
		ret.type = Chessman.ChessmanType.Unit;
		ret.atlas = "chessman atlas 0";
		ret.sprite = "chessman 0";
		ret.power = power;
		ret.originalPower = power;
		ret.hp = hp;
		ret.maxHp = maxHp;
		ret.components = new ChessmanComponentData[2];
		ret.components[0] = new ChessmanComponentData();
		ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
		ret.components[0].name = "MoveToBattlefield";
		ret.components[1] = new ChessmanComponentData();
		ret.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		ret.components[1].name = "Wounded";
		ret.components[1].param = new Dictionary<string, string>();
		ret.components[1].param["damage"] = damage.ToString();
		return ret;
	}

	/// <summary>
	/// Holds only the Alert component, so unlike the other builders this piece has no
	/// MoveToBattlefield action; power and percent are both passed as strings.
	/// </summary>
	private ChessmanData alertChessmanData(float power, float hp, float maxHp, float alertPower, float percent)
	{
		ChessmanData ret = new ChessmanData();
		ret.id = "0";
		ret.type = Chessman.ChessmanType.Unit;
		ret.atlas = "chessman atlas 0";
		ret.sprite = "chessman 0";
		ret.power = power;
		ret.originalPower = power;
		ret.hp = hp;
		ret.maxHp = maxHp;
		ret.components = new ChessmanComponentData[1];
		ret.components[0] = new ChessmanComponentData();
		ret.components[0].type = ChessmanComponent.Type.DidEnterBattlefield;
		ret.components[0].name = "Alert";
		ret.components[0].param = new Dictionary<string, string>();
		ret.components[0].param["power"] = alertPower.ToString();
		ret.components[0].param["percent"] = percent.ToString();
		return ret;
	}
}
