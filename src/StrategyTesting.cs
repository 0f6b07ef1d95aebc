/*
 * Checks that four dungeon-side placement strategies place no piece when every cell is already
 * taken. Each test class fills the 25 points with x and y from 0 to 4 with Hero-camp units and
 * gives the dungeon hand one card with id "0". It then registers one strategy that may use card
 * "0" and passes to "battleStart". After that it asserts that the last unit in the unit
 * controller's sorted order still belongs to the Hero camp. The four classes differ only in the
 * strategy name, and AwayEnemyByTurnStrategy also gets a "turns" parameter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs the full-board scenario against the strategy registered under "AwayButCombatStrategy".
/// </summary>
public class TestAwayButCombatStrategy : GamePlayTestScript
{
	/// <summary>
	/// Waits for "heroIdle" before opening the group. The inner routine runs through StartCoroutine
	/// and is yielded, so endTestCaseGroup runs only after it has finished.
	/// </summary>
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		startTestCaseGroup ("Test with full board");
		yield return StartCoroutine(testWithFullBoard());
		endTestCaseGroup ();
	}
	
	private IEnumerator testWithFullBoard () {
		Vector3[] points = new Vector3[25];
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[25];
		
		for (int x=0; x<5; ++x)
			for (int y=0; y<5; ++y)
			{
				// Flattens the grid into the array row by row, so x=2, y=3 gives index 13 and the
				// 25 cells fill indices 0 to 24 with no gaps.
				int index = x*5+y;
				points[index] = new Vector3(x,y);
				startData[index] = new DungeonChessmanStartData("0", points[index], DCPlayer.Camp.Hero);
				// Every occupant is customized from the same JSON: a unit with power 2, hp 4 and
				// max hp 4.
				startData[index].customize = defaultData("0", 2, 4, 4).toJson();
			}
		
		resetBattlefield (startData);
		
		List<ChessmanData> chessmanData = new List<ChessmanData>();
		chessmanData.Add(defaultData("0", 2, 4, 4));
		// The hand holds exactly one card whose id "0" matches the id listed in the strategy's
		// chesspieces, so the strategy has a card it could place.
		resetDungeonHand (chessmanData);
		
		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = new DungeonData.StrategyData();
		strategyData[0].name = "AwayButCombatStrategy";
		strategyData[0].chesspieces = new string[]{"0"};
		resetDungeonStrategy(strategyData);
		
		// Hands control to the game until the "battleStart" point, which is when the strategy gets
		// its chance to act.
		yield return pass("battleStart");
		List<Chessman> list = gm.bf.unitController.sortByOrder();
		// Reads the last entry of the sorted list. A dungeon piece there would mean the strategy
		// placed one despite the full board. An empty list would make the index -1 and throw.
		test (list[list.Count-1].camp, DCPlayer.Camp.Hero, "Should not put if the board is full");
		// Returns the game to "heroIdle" so the test ends in the same state it started in.
		yield return waitForState("heroIdle");
	}
	
	/// <summary>
	/// Builds a unit card from the given stats. power and originalPower receive the same value, and
	/// the card's only component is the "MoveToBattlefield" chessman action.
	/// </summary>
	private ChessmanData defaultData (string id, float power, float hp, float maxHp) {
		ChessmanData raw = new ChessmanData ();
		raw.id = id;
		raw.type = Chessman.ChessmanType.Unit;
		raw.atlas = "chessman atlas 0";
		raw.sprite = "chessman 0";
		raw.power = raw.originalPower = power;
		raw.hp = hp;
		raw.maxHp = maxHp;
		raw.components = new ChessmanComponentData[1];
		raw.components [0] = new ChessmanComponentData ();
		raw.components [0].type = ChessmanComponent.Type.ChessmanAction;
		raw.components [0].name = "MoveToBattlefield";
		return raw;
	}
}

/// <summary>
/// Same full-board scenario, run against "AwayEnemyByTurnStrategy".
/// </summary>
public class TestAwayEnemyByTurnStrategy : GamePlayTestScript
{
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		startTestCaseGroup ("Test with full board");
		yield return StartCoroutine(testWithFullBoard());
		endTestCaseGroup ();
	}
	
	private IEnumerator testWithFullBoard () {
		Vector3[] points = new Vector3[25];
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[25];
		
		for (int x=0; x<5; ++x)
			for (int y=0; y<5; ++y)
			{
				int index = x*5+y;
				points[index] = new Vector3(x,y);
				startData[index] = new DungeonChessmanStartData("0", points[index], DCPlayer.Camp.Hero);
				startData[index].customize = defaultData("0", 2, 4, 4).toJson();
			}
		
		resetBattlefield (startData);
		
		List<ChessmanData> chessmanData = new List<ChessmanData>();
		chessmanData.Add(defaultData("0", 2, 4, 4));
		resetDungeonHand (chessmanData);
		
		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = new DungeonData.StrategyData();
		strategyData[0].name = "AwayEnemyByTurnStrategy";
		strategyData[0].chesspieces = new string[]{"0"};
		// The param dictionary must be created before a key is written to it. "turns" is passed as
		// the string "1", not as a number.
		strategyData[0].param = new Dictionary<string, string>();
		strategyData[0].param["turns"] = "1";
		resetDungeonStrategy(strategyData);
		
		yield return pass("battleStart");
		List<Chessman> list = gm.bf.unitController.sortByOrder();
		test (list[list.Count-1].camp, DCPlayer.Camp.Hero, "Should not put if the board is full");
		yield return waitForState("heroIdle");
	}
	
	private ChessmanData defaultData (string id, float power, float hp, float maxHp) {
		ChessmanData raw = new ChessmanData ();
		raw.id = id;
		raw.type = Chessman.ChessmanType.Unit;
		raw.atlas = "chessman atlas 0";
		raw.sprite = "chessman 0";
		raw.power = raw.originalPower = power;
		raw.hp = hp;
		raw.maxHp = maxHp;
		raw.components = new ChessmanComponentData[1];
		raw.components [0] = new ChessmanComponentData ();
		raw.components [0].type = ChessmanComponent.Type.ChessmanAction;
		raw.components [0].name = "MoveToBattlefield";
		return raw;
	}
}

/// <summary>
/// Same full-board scenario, run against "AwayEnemyStrategy", with no extra parameters.
/// </summary>
public class TestAwayEnemyStrategy : GamePlayTestScript
{
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		startTestCaseGroup ("Test with full board");
		yield return StartCoroutine(testWithFullBoard());
		endTestCaseGroup ();
	}
	
	private IEnumerator testWithFullBoard () {
		Vector3[] points = new Vector3[25];
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[25];
		
		for (int x=0; x<5; ++x)
			for (int y=0; y<5; ++y)
			{
				int index = x*5+y;
				points[index] = new Vector3(x,y);
				startData[index] = new DungeonChessmanStartData("0", points[index], DCPlayer.Camp.Hero);
				startData[index].customize = defaultData("0", 2, 4, 4).toJson();
			}
		
		resetBattlefield (startData);
		
		List<ChessmanData> chessmanData = new List<ChessmanData>();
		chessmanData.Add(defaultData("0", 2, 4, 4));
		resetDungeonHand (chessmanData);
		
		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = new DungeonData.StrategyData();
		strategyData[0].name = "AwayEnemyStrategy";
		strategyData[0].chesspieces = new string[]{"0"};
		resetDungeonStrategy(strategyData);
		
		yield return pass("battleStart");
		List<Chessman> list = gm.bf.unitController.sortByOrder();
		// As in the other classes, this passes only if the most recently ordered unit is still a
		// Hero piece.
		test (list[list.Count-1].camp, DCPlayer.Camp.Hero, "Should not put if the board is full");
		yield return waitForState("heroIdle");
	}
	
	private ChessmanData defaultData (string id, float power, float hp, float maxHp) {
		ChessmanData raw = new ChessmanData ();
		raw.id = id;
		raw.type = Chessman.ChessmanType.Unit;
		raw.atlas = "chessman atlas 0";
		raw.sprite = "chessman 0";
		raw.power = raw.originalPower = power;
		raw.hp = hp;
		raw.maxHp = maxHp;
		raw.components = new ChessmanComponentData[1];
		raw.components [0] = new ChessmanComponentData ();
		raw.components [0].type = ChessmanComponent.Type.ChessmanAction;
		raw.components [0].name = "MoveToBattlefield";
		return raw;
	}
}

/// <summary>
/// Same full-board scenario, run against "GoodPositionToCombatStrategy".
/// </summary>
public class TestGoodPositionToCombatStrategy : GamePlayTestScript
{
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		startTestCaseGroup ("Test with full board");
		yield return StartCoroutine(testWithFullBoard());
		endTestCaseGroup ();
	}
	
	private IEnumerator testWithFullBoard () {
		Vector3[] points = new Vector3[25];
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[25];
		
		for (int x=0; x<5; ++x)
			for (int y=0; y<5; ++y)
			{
				int index = x*5+y;
				points[index] = new Vector3(x,y);
				startData[index] = new DungeonChessmanStartData("0", points[index], DCPlayer.Camp.Hero);
				startData[index].customize = defaultData("0", 2, 4, 4).toJson();
			}
		
		resetBattlefield (startData);
		
		List<ChessmanData> chessmanData = new List<ChessmanData>();
		chessmanData.Add(defaultData("0", 2, 4, 4));
		resetDungeonHand (chessmanData);
		
		DungeonData.StrategyData[] strategyData = new DungeonData.StrategyData[1];
		strategyData[0] = new DungeonData.StrategyData();
		strategyData[0].name = "GoodPositionToCombatStrategy";
		strategyData[0].chesspieces = new string[]{"0"};
		resetDungeonStrategy(strategyData);
		
		yield return pass("battleStart");
		List<Chessman> list = gm.bf.unitController.sortByOrder();
		// The check is identical across all four classes, so any strategy that places onto an
		// occupied cell fails it the same way.
		test (list[list.Count-1].camp, DCPlayer.Camp.Hero, "Should not put if the board is full");
		yield return waitForState("heroIdle");
	}
	
	private ChessmanData defaultData (string id, float power, float hp, float maxHp) {
		ChessmanData raw = new ChessmanData ();
		raw.id = id;
		raw.type = Chessman.ChessmanType.Unit;
		raw.atlas = "chessman atlas 0";
		raw.sprite = "chessman 0";
		raw.power = raw.originalPower = power;
		raw.hp = hp;
		raw.maxHp = maxHp;
		raw.components = new ChessmanComponentData[1];
		raw.components [0] = new ChessmanComponentData ();
		raw.components [0].type = ChessmanComponent.Type.ChessmanAction;
		raw.components [0].name = "MoveToBattlefield";
		return raw;
	}
}
