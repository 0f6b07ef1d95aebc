/*
 * Play-tests the Justice chessman, a unit whose DidEnterBattlefield component carries a
 * globalPower and a linePower value. startTest waits for hero idle and then runs three groups of
 * coroutines in order: four animation cases that only play Justice and check nothing, two cases
 * where no unit shares Justice's row, and two where units do. Each case builds a board from
 * DungeonChessmanStartData, gives the hero a one-card hand holding Justice, passes to hero idle
 * and plays that card at a chosen point. The checked cases then compare each unit's hp with its
 * maxHp. The private builders at the end produce the ChessmanData that toJson writes into each
 * start slot's customize field.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using JsonFx.Json;

public class TestJustice : GamePlayTestScript
{
	/// <summary>
	/// Each case is started with StartCoroutine and awaited, so the next case starts only after the
	/// previous one has finished its last yield.
	/// </summary>
	public override System.Collections.IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		startTestCaseGroup("Test animation");
		yield return StartCoroutine(testAnimation1());
		yield return StartCoroutine(testAnimation2());
		yield return StartCoroutine(testAnimation3());
		yield return StartCoroutine(testAnimation4());
		endTestCaseGroup();

		startTestCaseGroup("Test no line");
		yield return StartCoroutine(testGlobal1());
		yield return StartCoroutine(testGlobal2());
		endTestCaseGroup();

		startTestCaseGroup("Test line");
		yield return StartCoroutine(testLine1());
		yield return StartCoroutine(testLine2());
		endTestCaseGroup();
	}

	/// <summary>
	/// Play Justice's animation
	/// </summary>
	IEnumerator testAnimation1()
	{
		float globalPower = 1;
		float linePower = 3;
		resetBattlefield(null);
		List<ChessmanData> handData = new List<ChessmanData>();
		handData.Add(justiceData(globalPower, linePower));
		resetHeroHand(handData);
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, new Vector3(2, 2));
		// No assert follows, so the one-second wait only keeps the play animation on screen before
		// the next case rebuilds the board.
		yield return new WaitForSeconds(1);
	}

	/// <summary>
	/// Play Justice's animation
	/// </summary>
	IEnumerator testAnimation2()
	{
		// Two Hero units sit at (0,0) and (1,0) and Justice is played at (2,0), so the animation
		// runs with allied units on Justice's row.
		float globalPower = 1;
		float linePower = 3;
		Vector3[] points = {
			new Vector3(0, 0),
			new Vector3(1, 0)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData(4).toJson();
		resetBattlefield(startData);
		List<ChessmanData> handData = new List<ChessmanData>();
		handData.Add(justiceData(globalPower, linePower));
		resetHeroHand(handData);
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, new Vector3(2, 0));
		yield return new WaitForSeconds(1);
	}

	/// <summary>
	/// Play Justice's animation
	/// </summary>
	IEnumerator testAnimation3()
	{
		float globalPower = 1;
		float linePower = 3;
		// All twelve points share a line with (2,2), where Justice is played. For example, (0,2)
		// and (4,2) are on row y = 2, (2,0) and (2,4) are on column x = 2, (1,1) and (3,3) are on
		// x = y, and (1,3) and (3,1) are on x + y = 4.
		Vector3[] points = {
			new Vector3(0, 0), new Vector3(2, 0), new Vector3(4, 0),
			new Vector3(1, 1), new Vector3(3, 1), 
			new Vector3(0, 2), new Vector3(4, 2),
			new Vector3(1, 3), new Vector3(3, 3),
			new Vector3(0, 4), new Vector3(2, 4), new Vector3(4, 4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		for (int i = 0; i < points.Length; i ++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			// At hp 1, either power, globalPower 1 or linePower 3, would bring these Dungeon units
			// to 0 hp.
			startData[i].customize = defaultData(1).toJson();
		}
		resetBattlefield(startData);
		List<ChessmanData> handData = new List<ChessmanData>();
		handData.Add(justiceData(globalPower, linePower));
		resetHeroHand(handData);
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, new Vector3(2, 2));
		yield return new WaitForSeconds(1);
	}

	/// <summary>
	/// Play Justice's animation
	/// </summary>
	IEnumerator testAnimation4()
	{
		float globalPower = 1;
		// linePower is 5 here instead of 3. The eight targets sit two on each side of (2,2) along
		// row 2 and column 2, which covers all four straight directions.
		float linePower = 5;
		Vector3[] points = {
			new Vector3(2, 0),
			new Vector3(2, 1), 
			new Vector3(2, 3),
			new Vector3(2, 4), 
			new Vector3(0, 2),
			new Vector3(1, 2), 
			new Vector3(3, 2),
			new Vector3(4, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		for (int i = 0; i < points.Length; i ++) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = defaultData(1).toJson();
		}
		resetBattlefield(startData);
		List<ChessmanData> handData = new List<ChessmanData>();
		handData.Add(justiceData(globalPower, linePower));
		resetHeroHand(handData);
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, new Vector3(2, 2));
		yield return new WaitForSeconds(1);
	}
	

	/// <summary>
	/// Not attack me.
	/// </summary>
	IEnumerator testGlobal1()
	{
		// Justice lands at (2,2), which shares no row or column with the four corner units. Only
		// the global effect is expected: the Dungeon units go from 4 to 4 - 1 = 3 and the Hero
		// units stay at 4.
		float globalPower = 1;
		float linePower = 3;
		Vector3[] points = {
			new Vector3(0, 0),
			new Vector3(1, 0), 
			new Vector3(0, 1), 
			new Vector3(1, 1)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(4).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
		startData[3].customize = defaultData(4).toJson();
		resetBattlefield(startData);
		List<ChessmanData> handData = new List<ChessmanData>();
		handData.Add(justiceData(globalPower, linePower));
		resetHeroHand(handData);
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, new Vector3(2, 2));
		// The asserts compare hp with each unit's own maxHp rather than with a fixed number, so a
		// change to the hp in defaultData does not break them.
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		Chessman c2 = gm.bf.unitController.getChessman(points[2]);
		Chessman c3 = gm.bf.unitController.getChessman(points[3]);
		test(c0.hp, c0.maxHp - globalPower, "Should global attack chessman0");
		test(c1.hp, c1.maxHp - globalPower, "Should global attack chessman1");
		test(c2.hp, c2.maxHp, "Should not global attack chessman2");
		test(c3.hp, c3.maxHp, "Should not global attack chessman3");
	}


	/// <summary>
	/// Not attack mascot chessman.
	/// </summary>
	IEnumerator testGlobal2()
	{
		// testGlobal1 expects every Dungeon unit to lose globalPower. Here the only Dungeon unit
		// carries the Mascot condition and is expected to keep full hp.
		float globalPower = 1;
		float linePower = 3;
		Vector3[] points = {
			new Vector3(0, 0)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = mascotChessmanData().toJson();
		resetBattlefield(startData);
		List<ChessmanData> handData = new List<ChessmanData>();
		handData.Add(justiceData(globalPower, linePower));
		resetHeroHand(handData);
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, new Vector3(2, 2));
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		test(c0.hp, c0.maxHp, "Should not attack mascot chessman");
	}

	/// <summary>
	/// Justice is played at (2,0). Row 0 then holds two Dungeon units on its left and two Hero
	/// units on its right, and a fifth Dungeon unit sits off the row at (4,4).
	/// </summary>
	IEnumerator testLine1()
	{
		float globalPower = 1;
		float linePower = 3;
		Vector3[] points = {
			new Vector3(0, 0),
			new Vector3(1, 0), 
			new Vector3(3, 0), 
			new Vector3(4, 0), 
			new Vector3(4, 4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(4).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
		startData[3].customize = defaultData(4).toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
		startData[4].customize = defaultData(4).toJson();
		resetBattlefield(startData);
		List<ChessmanData> handData = new List<ChessmanData>();
		handData.Add(justiceData(globalPower, linePower));
		resetHeroHand(handData);
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, new Vector3(2, 0));
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		Chessman c2 = gm.bf.unitController.getChessman(points[2]);
		Chessman c3 = gm.bf.unitController.getChessman(points[3]);
		Chessman c4 = gm.bf.unitController.getChessman(points[4]);
		// The two enemies on the row are expected to lose exactly linePower (4 - 3 = 1), not
		// linePower plus globalPower. The off-row enemy at (4,4) is expected to lose nothing, so
		// this case expects the row hit to replace the global hit rather than add to it.
		test(c0.hp, c0.maxHp - linePower, "Should attack chessman0 since it is on the line");
		test(c1.hp, c1.maxHp - linePower, "Should attack chessman1 since it is on the line");
		test(c2.hp, c2.maxHp, "Should not attack chessman2");
		test(c3.hp, c3.maxHp, "Should not chessman3");
		test(c4.hp, c4.maxHp, "Should not attack chessman4 since it is not on the line");
	}

	/// <summary>
	/// Same row layout as testLine1, but every unit is Dungeon and the two at (3,0) and (4,0) are
	/// mascots. The plain units still lose linePower, while the mascots on the row must keep full
	/// hp.
	/// </summary>
	IEnumerator testLine2()
	{
		float globalPower = 1;
		float linePower = 3;
		Vector3[] points = {
			new Vector3(0, 0),
			new Vector3(1, 0), 
			new Vector3(3, 0), 
			new Vector3(4, 0)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = mascotChessmanData().toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = mascotChessmanData().toJson();
		resetBattlefield(startData);
		List<ChessmanData> handData = new List<ChessmanData>();
		handData.Add(justiceData(globalPower, linePower));
		resetHeroHand(handData);
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, new Vector3(2, 0));
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		Chessman c2 = gm.bf.unitController.getChessman(points[2]);
		Chessman c3 = gm.bf.unitController.getChessman(points[3]);
		test(c0.hp, c0.maxHp - linePower, "Should attack chessman0 since it is on the line");
		test(c1.hp, c1.maxHp - linePower, "Should attack chessman1 since it is on the line");
		test(c2.hp, c2.maxHp, "Should not attack mascot chessman2");
		test(c3.hp, c3.maxHp, "Should not attack mascot chessman3");
	}


	/// <summary>
	/// Builds a plain Unit with power 0, hp equal to maxHp and a single MoveToBattlefield action.
	/// At hp 4 a unit stays above zero after one linePower hit of 3 (4 - 3 = 1), so its remaining
	/// hp can still be compared.
	/// </summary>
	private ChessmanData defaultData(float hp)
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = hp;
		data.components = new ChessmanComponentData[1] {
			new ChessmanComponentData()
		};
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		return data;
	}

	/// <summary>
	/// Builds a Unit with hp 99 whose only extra data is one condition named Mascot. Unlike
	/// defaultData it sets no components.
	/// </summary>
	private ChessmanData mascotChessmanData() {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 99;
		data.conditions = new ConditionData[1] {
			new ConditionData()
		};
		data.conditions[0].name = "Mascot";
		return data;
	}

	/// <summary>
	/// Builds the card under test: the same MoveToBattlefield action plus a DidEnterBattlefield
	/// component named Justice. Both powers are stored as strings in its param dictionary, so 1 and
	/// 3 become "1" and "3".
	/// </summary>
	private ChessmanData justiceData(float globalPower, float linePower)
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 4;
		data.components = new ChessmanComponentData[2] {
			new ChessmanComponentData(),
			new ChessmanComponentData()
		};
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[1].name = "Justice";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param.Add("globalPower", globalPower.ToString());
		data.components[1].param.Add("linePower", linePower.ToString());
		return data;
	}
}
