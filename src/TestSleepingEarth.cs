/*
 * Tests the "SleepingEarth" battle-start component in two scenarios. testTargets places one
 * sleeper, a Hero ally, a Dungeon enemy and a Mascot. After "endOfBattleStart" it checks that the
 * sleeper lost hp equal to its "self" parameter and that sleeper, ally and enemy each carry one
 * IDisableCombat condition while the mascot carries none. testDie gives a lone sleeper a self
 * damage larger than its hp and expects it to be gone. Each scenario resets the battlefield itself
 * and ends by waiting for "heroIdle", so they must run in the order startTest gives.
 */
using UnityEngine;
using System.Collections;

public class TestSleepingEarth : GamePlayTestScript
{
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		startTestCaseGroup ("Base test");
		yield return StartCoroutine (testTargets());
		
		yield return StartCoroutine (testDie());
		endTestCaseGroup ();
	}
	
	private IEnumerator testTargets () {
		Vector3[] points = new Vector3[]
		{
			Vector3.zero,
			new Vector3(2,2),
			new Vector3(3,3),
			new Vector3(4,4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// The sleeper starts with hp 4 and deals 1 damage to itself, leaving room to check the
		// loss without killing it.
		startData[0].customize = sleepingData(1).toJson();
		
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData().toJson();
		
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData().toJson();
		
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = mascotData().toJson();
		
		resetBattlefield (startData);
		
		// References are taken right after the reset and before the battle starts, so the checks
		// below read these same objects after "endOfBattleStart".
		Chessman c0=gm.bf.unitController.getChessman(points[0]),
				 c1=gm.bf.unitController.getChessman(points[1]), 
				 c2=gm.bf.unitController.getChessman(points[2]),
				 c3=gm.bf.unitController.getChessman(points[3]);
		
		yield return pass("endOfBattleStart");
		
		// Worked case: maxHp 4 minus self damage 1 gives an expected hp of 3.
		test (c0.hp, c0.maxHp-1, "Should take damage from it self");
		test (c0.cm.getConditions<IDisableCombat>().Count, 1, "Sleeping chessman should get stunned");
		test (c1.cm.getConditions<IDisableCombat>().Count, 1, "Allies should get stunned");
		test (c2.cm.getConditions<IDisableCombat>().Count, 1, "Enemies should get stunned");
		// The mascot is expected to return null here, not an empty list, so comparing a Count
		// would throw.
		test (c3.cm.getConditions<IDisableCombat>(), null, "Mascot should not be a target");
		
		
		yield return waitForState("heroIdle");
	}
	
	private IEnumerator testDie () {
		Chessman c = null;
		Vector3 point = new Vector3(2,2);
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", point, DCPlayer.Camp.Hero);
		// Self damage 99 against hp 4 is meant to drop hp to zero or below at battle start.
		startData[0].customize = sleepingData(99).toJson();
		
		resetBattlefield (startData);
		
		yield return pass("endOfBattleStart");
		// The All filter widens the lookup, so false means no chessman of any capability remains
		// at the point.
		bool isAlive = gm.bf.unitController.tryGetChessman(point, out c, UnitController.CapabilityFilterLevel.All);
		
		test (isAlive, false, "Should die when hp is zerp");
		
		yield return waitForState("heroIdle");
	}
	
	/// <summary>
	/// A plain one-hp unit with zero power whose only component is the "MoveToBattlefield" action.
	/// </summary>
	private ChessmanData defaultData () {
		ChessmanData raw = new ChessmanData ();
		raw.id = "0";
		raw.type = Chessman.ChessmanType.Unit;
		raw.atlas = "chessman atlas 0";
		raw.sprite = "chessman 0";
		raw.power = raw.originalPower = 0;
		raw.hp = raw.maxHp = 1;
		raw.components = new ChessmanComponentData[1];
		raw.components [0] = new ChessmanComponentData ();
		raw.components [0].type = ChessmanComponent.Type.ChessmanAction;
		raw.components [0].name = "MoveToBattlefield";
		return raw;
	}
	
	/// <summary>
	/// Identical to defaultData except for the single "Mascot" condition, which is what the target
	/// check relies on.
	/// </summary>
	private ChessmanData mascotData () {
		ChessmanData raw = new ChessmanData ();
		raw.id = "0";
		raw.type = Chessman.ChessmanType.Unit;
		raw.atlas = "chessman atlas 0";
		raw.sprite = "chessman 0";
		raw.power = raw.originalPower = 0;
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
	
	private ChessmanData sleepingData (float selfDamage) {
		ChessmanData raw = new ChessmanData ();
		raw.id = "0";
		raw.type = Chessman.ChessmanType.Unit;
		raw.atlas = "chessman atlas 0";
		raw.sprite = "chessman 0";
		raw.power = raw.originalPower = 0;
		raw.hp = raw.maxHp = 4;
		raw.components = new ChessmanComponentData[2];
		raw.components [0] = new ChessmanComponentData ();
		raw.components [0].type = ChessmanComponent.Type.ChessmanAction;
		raw.components [0].name = "MoveToBattlefield";
		raw.components [1] = new ChessmanComponentData ();
		raw.components [1].type = ChessmanComponent.Type.BattleStart;
		raw.components [1].name = "SleepingEarth";
		raw.components [1].param = new System.Collections.Generic.Dictionary<string, string>();
		// Component params are strings, so the float damage is stored through ToString, giving "1"
		// or "99" here.
		raw.components [1].param["self"] = selfDamage.ToString();
		return raw;
	}
	
}
