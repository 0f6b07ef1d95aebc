/*
 * Tests the "SneakAttack" battle-start component against three possible targets: an ally, an enemy
 * and a mascot. Each case puts the attacker at (2,2) and the other unit at (4,4), passes to
 * "endOfBattleStart", and counts every remaining chessman using the All filter. A count of 2 means
 * the target survived and a count of 1 means it was removed. Every case resets the battlefield and
 * finishes at "heroIdle", so the next case starts from a fresh board.
 */
using UnityEngine;
using System.Collections;

public class TestSneakAttack : GamePlayTestScript
{
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		startTestCaseGroup ("Base test");
		yield return StartCoroutine (testAlly());
		yield return StartCoroutine (testEnemy());
		
		yield return StartCoroutine (testMascot());
		
		endTestCaseGroup ();
	}
	
	/// <summary>
	/// Both units are Hero camp, so the expected count stays at 2.
	/// </summary>
	private IEnumerator testAlly () {
		Vector3[] points = new Vector3[]
		{
			new Vector3(2,2),
			new Vector3(4,4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = sneakAttackData().toJson();
		
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData().toJson();
		
		resetBattlefield (startData);
		
		yield return pass("endOfBattleStart");
		System.Collections.Generic.List<Chessman> chessmanList = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All);
		test (chessmanList.Count, 2, "Should not kill ally");
		yield return waitForState("heroIdle");
	}
	
	private IEnumerator testEnemy () {
		Vector3[] points = new Vector3[]
		{
			new Vector3(2,2),
			new Vector3(4,4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = sneakAttackData().toJson();
		
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData().toJson();
		
		resetBattlefield (startData);
		
		yield return pass("endOfBattleStart");
		System.Collections.Generic.List<Chessman> chessmanList = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All);
		// The enemy has hp 1 against attack power 99, so only the attacker should remain.
		test (chessmanList.Count, 1, "Should kill enemy");
		yield return waitForState("heroIdle");
	}

	private IEnumerator testMascot () {
		Vector3[] points = new Vector3[]
		{
			new Vector3(2,2),
			new Vector3(4,4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = sneakAttackData().toJson();
		
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = mascotData().toJson();
		
		resetBattlefield (startData);
		
		yield return pass("endOfBattleStart");
		System.Collections.Generic.List<Chessman> chessmanList = gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All);
		// The mascot is Dungeon camp like the enemy, but the expected count stays at 2.
		test (chessmanList.Count, 2, "Should not attack mascot");
		yield return waitForState("heroIdle");
	}
	
	/// <summary>
	/// This base unit has no components at all, unlike the mascot, so it has no actions of its own.
	/// </summary>
	private ChessmanData defaultData () {
		ChessmanData raw = new ChessmanData ();
		raw.id = "0";
		raw.type = Chessman.ChessmanType.Unit;
		raw.atlas = "chessman atlas 0";
		raw.sprite = "chessman 0";
		raw.power = raw.originalPower = 0;
		raw.hp = raw.maxHp = 1;
		return raw;
	}
	
	/// <summary>
	/// Builds on defaultData and adds one BattleStart component with "power" set to the string
	/// "99".
	/// </summary>
	private ChessmanData sneakAttackData () {
		ChessmanData raw = defaultData ();
		raw.components = new ChessmanComponentData[1];
		raw.components [0] = new ChessmanComponentData ();
		raw.components [0].type = ChessmanComponent.Type.BattleStart;
		raw.components [0].name = "SneakAttack";
		raw.components [0].param = new System.Collections.Generic.Dictionary<string, string>();
		raw.components [0].param["power"] = "99";
		return raw;
	}
	
	private ChessmanData mascotData () {
		ChessmanData raw = new ChessmanData ();
		raw.id = "0";
		raw.type = Chessman.ChessmanType.Unit;
		raw.atlas = "chessman atlas 0";
		raw.sprite = "chessman 0";
		// Unlike the plain target, the mascot has power 1 and a "MoveToBattlefield" action in
		// addition to its "Mascot" condition.
		raw.power = raw.originalPower = 1;
		raw.hp = raw.maxHp = 1;
		raw.components = new ChessmanComponentData[1];
		raw.components [0] = new ChessmanComponentData ();
		raw.components [0].type = ChessmanComponent.Type.ChessmanAction;
		raw.components [0].name = "MoveToBattlefield";
		raw.conditions = new ConditionData[1];
		raw.conditions[0] = new ConditionData();
		raw.conditions[0].name = "Mascot";
		return raw;
	}
}
