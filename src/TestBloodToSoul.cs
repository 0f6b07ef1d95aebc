/*
 * Checks the BloodToSoul battle-start component, in which a dungeon unit with 4 hp summons nearby
 * units and pays for them with its own hp. Both tests wait for the end of battle start to check
 * the summons. They then wait for hero idle so the next test begins from the same state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TestBloodToSoul : GamePlayTestScript
{
	public override IEnumerator startTest ()
	{
		yield return waitForState ("heroIdle");
		
		startTestCaseGroup ("Base test");
		yield return StartCoroutine (testDamage ());
		yield return StartCoroutine (testDamageAndDie ());
		endTestCaseGroup ();
	}
	
	/// <summary>
	/// With a self cost of 1 the unit should end battle start at 3 of 4 hp. summonData holds two
	/// entries, and two chessmen are expected near the unit.
	/// </summary>
	IEnumerator testDamage ()
	{
		string summonData = "[[\"1\"], [\"1\"]]";
		Vector3 point = new Vector3 (2, 2);
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData [0] = new DungeonChessmanStartData ("0", point, DCPlayer.Camp.Dungeon);
		startData [0].customize = bloodToSoulData ("Near", summonData, 1).toJson ();

		resetBattlefield (startData);
		Chessman c0 = gm.bf.unitController.getChessman (point);
		yield return pass ("endOfBattleStart");
		test (c0.hp, c0.maxHp - 1, "SHould take damage after summon units");
		test (gm.bf.unitController.getNearChessman (point, UnitController.CapabilityFilterLevel.All).Count, 2, "SHould summon two units");
		yield return waitForState ("heroIdle");
	}

	/// <summary>
	/// A self cost of 4 equals the unit's full hp, so after summoning it is expected to be gone
	/// from its point by the time the hero is idle.
	/// </summary>
	IEnumerator testDamageAndDie ()
	{
		string summonData = "[[\"1\"], [\"1\"]]";
		Vector3 point = new Vector3 (2, 2);
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData [0] = new DungeonChessmanStartData ("0", point, DCPlayer.Camp.Dungeon);
		startData [0].customize = bloodToSoulData ("Near", summonData, 4).toJson ();
		resetBattlefield (startData);
		yield return pass ("endOfBattleStart");
		test (gm.bf.unitController.getNearChessman (point, UnitController.CapabilityFilterLevel.All).Count, 2, "SHould summon two units");
		yield return waitForState ("heroIdle");
		Chessman c = null;
		test (gm.bf.unitController.tryGetChessman (point, out c, UnitController.CapabilityFilterLevel.All), false, "Should leave battlefield");
	}

	/// <summary>
	/// The self param takes damage.ToString(), so a damage of 4 is sent as "4". range and
	/// summonData are passed through unchanged.
	/// </summary>
	ChessmanData bloodToSoulData (string range, string summonData, float damage)
	{
		ChessmanData data = new ChessmanData ();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 4;
		data.components = new ChessmanComponentData[2];
		
		data.components [0] = new ChessmanComponentData ();
		data.components [0].type = ChessmanComponent.Type.ChessmanAction;
		data.components [0].name = "MoveToBattlefield";
		
		data.components [1] = new ChessmanComponentData ();
		data.components [1].type = ChessmanComponent.Type.BattleStart;
		data.components [1].name = "BloodToSoul";
		data.components [1].param = new Dictionary<string, string> ();
		data.components [1].param ["range"] = range;
		data.components [1].param ["summonData"] = summonData;
		data.components [1].param ["self"] = damage.ToString ();
		
		return data;
	}
}
