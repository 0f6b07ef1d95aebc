/*
 * Checks the SuperCharm effect, which sits on the BattleStart trigger, using the same
 * GamePlayTestScript flow as TestCharm. After heroIdle, each scenario runs in its own named group,
 * places units with resetBattlefield, advances with pass and asserts with test. Units come from
 * private builders that repeat TestCharm's, except that superCharmData puts SuperCharm on
 * BattleStart where TestCharm used Charm on DidEnterBattlefield. Full hp after a pass shows that
 * charmed units did not fight, and an unchanged camp shows that mascots and elites were left
 * alone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestSuperCharm : GamePlayTestScript {

	/// <summary>
	/// Groups run in sequence on shared game state. The last two scenarios end by waiting for
	/// heroIdle, the state every group starts from.
	/// </summary>
	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test range");
		yield return StartCoroutine(testRange());
		endTestCaseGroup();

		startTestCaseGroup("Test charm a charm unit");
		yield return StartCoroutine(testCharmACharm());
		endTestCaseGroup();


		startTestCaseGroup("Test mascot");
		yield return StartCoroutine(testMoscot());
		endTestCaseGroup();

		startTestCaseGroup("Test elite");
		yield return StartCoroutine(testElite());
		endTestCaseGroup();
	}



	IEnumerator testRange() {
		// The super charmer sits at (0,0), far from the hp 4 dungeon unit at (4,4) and the hp 4
		// hero unit at (4,3). Both keeping full hp after a pass is how the test shows the charm
		// reached across the board and turned the enemy.
		Vector3[] points = { new Vector3(0, 0), new Vector3(4, 4), new Vector3(4, 3) };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = superCharmData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(4).toJson();
		resetBattlefield(startData);

		yield return pass("heroIdle");
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		Chessman c2 = gm.bf.unitController.getChessman(points[2]);
		test(c1.hp, c1.maxHp, "No combat since C1 should be charmed");
		test(c2.hp, c2.maxHp, "No combat since C1 should be charmed");
	}



	IEnumerator testCharmACharm() {
		Vector3[] points = { 
			Vector3.zero, new Vector3(4, 4), new Vector3(4, 3), new Vector3(3, 4)
		};
		// Two dungeon super charmers at (4,3) and (3,4) face a hero super charmer at the origin
		// and an hp 4 hero unit at (4,4).
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = superCharmData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData(4).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = superCharmData().toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = superCharmData().toJson();
		resetBattlefield(startData);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[2]);
		Chessman c3 = gm.bf.unitController.getChessman(points[3]);
		Hashtable oneTimeParam = new Hashtable();
		oneTimeParam.Add("target", c2);

		yield return pass("heroIdle");
		// Full hp on c2 and c3 after the pass is taken as the sign that both were charmed instead
		// of fighting the hero unit next to them.
		test(c2.hp, c2.maxHp, "C2 should be charmed");
		test(c3.hp, c3.maxHp, "C3 should be charmed");
	}


	
	IEnumerator testMoscot() {
		resetBattlefield(null);
		Vector3[] points = { new Vector3(2, 2), new Vector3(1, 1) };

		// initial battlefield
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = mascotData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = superCharmData().toJson();
		resetBattlefield(startData);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		// SuperCharm is a BattleStart component, so the camp is checked at endOfBattleStart rather
		// than after a full turn.
		yield return pass("endOfBattleStart");
		test(c0.camp, DCPlayer.Camp.Dungeon, "Charm should not apply to a mascot");
		// Finishing at heroIdle leaves the game in the state the next group starts from.
		yield return waitForState("heroIdle");
	}



	IEnumerator testElite() {
		resetBattlefield(null);
		Vector3[] points = { new Vector3(2, 2), new Vector3(1, 1) };

		// initial battlefield
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = eliteData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = superCharmData().toJson();
		resetBattlefield(startData);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		// Same check as testMoscot, with the Elite condition on the target.
		yield return pass("endOfBattleStart");
		test(c0.camp, DCPlayer.Camp.Dungeon, "Charm should not apply to a elite");
		yield return waitForState("heroIdle");
	}


	/// <summary>
	/// Same builder as in TestCharm: power 1, hp and maxHp as given, MoveToBattlefield and
	/// AttackNearOne. The scenarios here use hp 4.
	/// </summary>
	private ChessmanData defaultData(float hp) {
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = 1;
		chessmanData.hp = chessmanData.maxHp = hp;
		chessmanData.components = new ChessmanComponentData[2];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "MoveToBattlefield";
		chessmanData.components[1] = new ChessmanComponentData();
		chessmanData.components[1].type = ChessmanComponent.Type.UnitCombat;
		chessmanData.components[1].name = "AttackNearOne";
		return chessmanData;
	}



	/// <summary>
	/// An hp 1 unit with MoveToBattlefield and AttackNearOne, plus SuperCharm on the BattleStart
	/// trigger.
	/// </summary>
	private ChessmanData superCharmData() {
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = 1;
		chessmanData.hp = chessmanData.maxHp = 1;
		chessmanData.components = new ChessmanComponentData[3];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "MoveToBattlefield";
		chessmanData.components[1] = new ChessmanComponentData();
		chessmanData.components[1].type = ChessmanComponent.Type.UnitCombat;
		chessmanData.components[1].name = "AttackNearOne";
		chessmanData.components[2] = new ChessmanComponentData();
		chessmanData.components[2].type = ChessmanComponent.Type.BattleStart;
		chessmanData.components[2].name = "SuperCharm";
		return chessmanData;
	}



	/// <summary>
	/// Has only MoveToBattlefield and an Elite condition, with no combat component.
	/// </summary>
	private ChessmanData eliteData() {
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = 1;
		chessmanData.hp = chessmanData.maxHp = 1;
		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "MoveToBattlefield";
		chessmanData.conditions = new ConditionData[1];
		chessmanData.conditions[0] = new ConditionData();
		chessmanData.conditions[0].name = "Elite";
		return chessmanData;
	}



	/// <summary>
	/// Same as eliteData, but with a Mascot condition in place of Elite.
	/// </summary>
	private ChessmanData mascotData() {
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = 1;
		chessmanData.hp = chessmanData.maxHp = 1;
		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "MoveToBattlefield";
		chessmanData.conditions = new ConditionData[1];
		chessmanData.conditions[0] = new ConditionData();
		chessmanData.conditions[0].name = "Mascot";
		return chessmanData;
	}
}
