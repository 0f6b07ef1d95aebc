/*
 * Tests a ProductionLine BattleStart component, which takes a range name and a summonData JSON
 * array with one entry per summon. Each case places a single Hero unit built by productionLineData
 * and yields to a later state. It then checks either the total chessman count after heroIdle or
 * the conditions on the placed unit after endOfBattleStart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestProductionLine : GamePlayTestScript 	
{
	public override IEnumerator startTest() 
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Base test");
		yield return StartCoroutine(testSummonData());
		yield return StartCoroutine(testSummonRange());
		yield return StartCoroutine(testEventListener());
		endTestCaseGroup();
	}

	/// <summary>
	/// Two entries with range Near around (2,2) are expected to give three chessmen: the producer
	/// plus two summoned.
	/// </summary>
	private IEnumerator testSummonData()
	{
		string summonData = "[[\"1\"], [\"1\"]]";
		Vector3 point = new Vector3(2, 2);
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", point, DCPlayer.Camp.Hero);
		startData[0].customize = productionLineData("Near", summonData).toJson();
		resetBattlefield(startData);

		yield return pass("heroIdle");
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 3, "should summon 2 units");
	}

	/// <summary>
	/// From the corner (0,0) with range All, four entries are expected to give five chessmen in
	/// total.
	/// </summary>
	private IEnumerator testSummonRange()
	{
		string summonData = "[[\"1\"], [\"1\"], [\"1\"], [\"1\"]]";
		Vector3 point = new Vector3(0, 0);
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", point, DCPlayer.Camp.Hero);
		startData[0].customize = productionLineData("All", summonData).toJson();
		resetBattlefield(startData);

		yield return pass("heroIdle");
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 5, "should summon 4 units");
	}

	/// <summary>
	/// Summons one unit with id "8" and expects the chessman at the producer's point to hold
	/// exactly one ILateModifyDamage condition at endOfBattleStart.
	/// </summary>
	private IEnumerator testEventListener()
	{
		string summonData = "[[\"8\"]]";
		Vector3 point = new Vector3(2, 2);
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", point, DCPlayer.Camp.Hero);
		startData[0].customize = productionLineData("Near", summonData).toJson();
		resetBattlefield(startData);

		yield return pass("endOfBattleStart");
		Chessman c0 = gm.bf.unitController.getChessman(point);
		int count = c0.cm.getConditions<ILateModifyDamage>().Count;
		test(count, 1, "Protection should receive battle start event");

		yield return waitForState("heroIdle");
	}

	/// <summary>
	/// Power is 0 and hp is 1. components[0] (MoveToBattlefield) gets no param dictionary, while
	/// components[1] (ProductionLine) carries range and summonData as plain strings.
	/// </summary>
	private ChessmanData productionLineData(string range, string summonData)
	{
		ChessmanData cd = new ChessmanData();
		cd.id = "0";
		cd.type = Chessman.ChessmanType.Unit;
		cd.atlas = "chessman atlas 0";
		cd.sprite = "chessman 0";
		cd.power = cd.originalPower = 0f;
		cd.hp = cd.maxHp = 1f;
		cd.components = new ChessmanComponentData[2];
		cd.components[0] = new ChessmanComponentData();
		cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
		cd.components[0].name = "MoveToBattlefield";
		cd.components[1] = new ChessmanComponentData();
		cd.components[1].type = ChessmanComponent.Type.BattleStart;
		cd.components[1].name = "ProductionLine";
		cd.components[1].param = new Dictionary<string, string>();
		cd.components[1].param["range"] = range;
		cd.components[1].param["summonData"] = summonData;
		return cd;
	}
}
