/*
 * Gameplay tests for ImpChainLightning, a leader skill cast on a point whose damage then bounces
 * between chessmen. Each case places units with resetBattlefield and hands the hero one leader
 * card whose JSON param sets power and bounce count. Most cases cast it with useLeaderSkillOn,
 * then check either total hp lost or how many chessmen remain. Target rules are checked through
 * the leader action's canPlay and getValidPoints, before casting or instead of it. The unit
 * builders give every unit 0 power, so the units themselves deal no damage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestChainLightning : GamePlayTestScript
{
	public TestChainLightning ()
	{

	}

	public override IEnumerator startTest ()
	{
		yield return waitForState ("heroIdle");

		// The base group checks only the sum of hp lost, not which chessman each bounce hit.
		startTestCaseGroup ("Base test");
		yield return StartCoroutine (testAnimation1 ());
		yield return StartCoroutine (testAnimation2 ());
		endTestCaseGroup ();


		startTestCaseGroup ("Test targets");
		yield return StartCoroutine (testBounceTarget ());
		yield return StartCoroutine (testTargets1 ());
		yield return StartCoroutine (testTargets2 ());
		yield return StartCoroutine (testTargets3 ());
		endTestCaseGroup ();

	}

	/// <summary>
	/// Four 4-hp units sit on a 2x2 block, and lightning of power 1 with 4 bounces is cast on the
	/// first one. The expected total hp is 16 - 1 * 4 = 12, and because only the sum is checked,
	/// the bounce order does not matter.
	/// </summary>
	IEnumerator testAnimation1 ()
	{
		Vector3[] points = new Vector3[]{ new Vector3 (2, 2), new Vector3 (3, 2), new Vector3 (2, 3), new Vector3 (3, 3) };
		float damage = 1;

		/// set battlefield
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData (0.ToString (), points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = defaultData (4).toJson ();

		startData [1] = new DungeonChessmanStartData (0.ToString (), points [1], DCPlayer.Camp.Dungeon);
		startData [1].customize = defaultData (4).toJson ();

		startData [2] = new DungeonChessmanStartData (0.ToString (), points [2], DCPlayer.Camp.Dungeon);
		startData [2].customize = defaultData (4).toJson ();

		startData [3] = new DungeonChessmanStartData (0.ToString (), points [3], DCPlayer.Camp.Dungeon);
		startData [3].customize = defaultData (4).toJson ();

		resetBattlefield (startData);

		/// chessman
		Chessman c0 = gm.bf.unitController.getChessman (points [0]);
		Chessman c1 = gm.bf.unitController.getChessman (points [1]);
		Chessman c2 = gm.bf.unitController.getChessman (points [2]);
		Chessman c3 = gm.bf.unitController.getChessman (points [3]);

		/// use leader card
		List<ChessmanData> hand = new List<ChessmanData> ();
		hand.Add (leaderData (1, 4));
		resetHeroHand (null, hand);
		// No pass follows, so hp is read as soon as the skill's coroutine returns.
		yield return useLeaderSkillOn (0, points [0], 0);

		float totalHp = c0.maxHp + c1.maxHp + c2.maxHp + c3.maxHp;
		float finalHp = c0.hp + c1.hp + c2.hp + c3.hp;
		test (finalHp, totalHp - damage * 4, "Total damage should be 4");
	}

	/// <summary>
	/// Uses the same block with 99-hp units and 12 bounces. Twelve hits of 1 across only four units
	/// means some units are hit more than once, and with 99 hp none of them dies. The expected sum
	/// is 396 - 12 = 384.
	/// </summary>
	IEnumerator testAnimation2 ()
	{
		Vector3[] points = new Vector3[]{ new Vector3 (2, 2), new Vector3 (3, 2), new Vector3 (2, 3), new Vector3 (3, 3) };
		int damage = 1;

		/// set battlefield
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData (0.ToString (), points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = defaultData (99).toJson ();

		startData [1] = new DungeonChessmanStartData (0.ToString (), points [1], DCPlayer.Camp.Dungeon);
		startData [1].customize = defaultData (99).toJson ();

		startData [2] = new DungeonChessmanStartData (0.ToString (), points [2], DCPlayer.Camp.Dungeon);
		startData [2].customize = defaultData (99).toJson ();

		startData [3] = new DungeonChessmanStartData (0.ToString (), points [3], DCPlayer.Camp.Dungeon);
		startData [3].customize = defaultData (99).toJson ();

		resetBattlefield (startData);

		/// chessman
		Chessman c0 = gm.bf.unitController.getChessman (points [0]);
		Chessman c1 = gm.bf.unitController.getChessman (points [1]);
		Chessman c2 = gm.bf.unitController.getChessman (points [2]);
		Chessman c3 = gm.bf.unitController.getChessman (points [3]);

		/// use leader card
		List<ChessmanData> hand = new List<ChessmanData> ();
		hand.Add (leaderData (damage, 12));
		resetHeroHand (null, hand);
		yield return useLeaderSkillOn (0, points [0], 0);

		float totalHp = c0.maxHp + c1.maxHp + c2.maxHp + c3.maxHp;
		float finalHp = c0.hp + c1.hp + c2.hp + c3.hp;
		test (finalHp, totalHp - damage * 12, "Total damage should be 12");
	}

	/// <summary>
	/// Twelve 1-hp units stand on the border of a 5x5 area with the corners left empty. Consecutive
	/// points are orthogonal neighbours except for the diagonal steps round each corner, such as
	/// (3,0) to (4,1). With 12 bounces at power 1, the board empties only if each unit is hit
	/// exactly once.
	/// </summary>
	IEnumerator testBounceTarget ()
	{
		Vector3[] points = new Vector3[]{ new Vector3 (1, 0), new Vector3 (2, 0), new Vector3 (3, 0),
			new Vector3 (4, 1), new Vector3 (4, 2), new Vector3 (4, 3),
			new Vector3 (3, 4), new Vector3 (2, 4), new Vector3 (1, 4),
			new Vector3 (0, 3), new Vector3 (0, 2), new Vector3 (0, 1)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			startData [i] = new DungeonChessmanStartData (0.ToString (), points [i], DCPlayer.Camp.Dungeon);
			startData [i].customize = defaultData (1).toJson ();
		}
		resetBattlefield (startData);

		List<ChessmanData> hand = new List<ChessmanData> ();
		hand.Add (leaderData (1, points.Length));
		resetHeroHand (null, hand);
		yield return useLeaderSkillOn (0, points [0], 0);
		// The count covers every camp at the All filter level, so nothing else may be on the board
		// for 0 to hold.
		test (gm.bf.unitController.getChessmanList (UnitController.CapabilityFilterLevel.All).Count, 0, "Should kill all units");
	}

	/// <summary>
	/// A single unit with the ImmuneLeaderSkill condition. With no other target, the skill must be
	/// unplayable and offer no valid points.
	/// </summary>
	IEnumerator testTargets1 ()
	{
		Vector3[] points = new Vector3[]{ new Vector3 (2, 2) };

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData (0.ToString (), points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = immuneLeaderData ().toJson ();
		resetBattlefield (startData);

		/// use leader card
		List<ChessmanData> hand = new List<ChessmanData> ();
		hand.Add (leaderData (1, 4));
		resetHeroHand (null, hand);

		// The leader's first IChessmanAction is the ImpChainLightning action from leaderData.
		IChessmanAction impChainLightning = gm.hero.leader [0].getComponents<IChessmanAction> () [0];
		test (impChainLightning.canPlay (), false, "Immune leader cannot be the first target");

		List<Vector3> validPoints = impChainLightning.getValidPoints ();
		// Accepts either null or an empty list, as both mean there is no valid point.
		test (validPoints == null || validPoints.Count == 0, true, "No valid points");

		yield return null;
	}

	/// <summary>
	/// An immune 1-hp unit sits beside a normal 2-hp unit, and the lightning has 3 bounces. Only
	/// the normal unit may be chosen as the first target. Yet 3 hits of power 1 can clear both
	/// units (2 + 1 hp) only if a bounce lands on the immune one.
	/// </summary>
	IEnumerator testTargets2 ()
	{
		Vector3[] points = new Vector3[]{ new Vector3 (2, 2), new Vector3 (3, 2) };

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData (0.ToString (), points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = immuneLeaderData ().toJson ();

		startData [1] = new DungeonChessmanStartData (0.ToString (), points [1], DCPlayer.Camp.Dungeon);
		startData [1].customize = defaultData (2).toJson ();
		resetBattlefield (startData);

		/// use leader card
		List<ChessmanData> hand = new List<ChessmanData> ();
		hand.Add (leaderData (1, 3));
		resetHeroHand (null, hand);

		IChessmanAction impChainLightning = gm.hero.leader [0].getComponents<IChessmanAction> () [0];
		List<Vector3> validPoints = impChainLightning.getValidPoints ();
		test (validPoints.Count, 1, "Should exist a valid point");

		// Casts on the non-immune unit, the single valid point.
		yield return useLeaderSkillOn (0, points [1], 0);
		test (gm.bf.unitController.getChessmanList (UnitController.CapabilityFilterLevel.All).Count, 0, "Bunuce should hit immune leader target");
	}

	/// <summary>
	/// A hero unit with a 99-power Resonance leader-skill component stands at (0,0), and three 1-hp
	/// dungeon units lie along the diagonal. Lightning with 2 bounces is cast on (1,1).
	/// </summary>
	IEnumerator testTargets3 ()
	{
		Vector3[] points = new Vector3[]{ new Vector3 (0, 0), new Vector3 (1, 1), new Vector3 (2, 2), new Vector3 (3, 3) };

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData (0.ToString (), points [0], DCPlayer.Camp.Hero);
		startData [0].customize = resonanceData (99).toJson ();

		startData [1] = new DungeonChessmanStartData (0.ToString (), points [1], DCPlayer.Camp.Dungeon);
		startData [1].customize = defaultData (1).toJson ();

		startData [2] = new DungeonChessmanStartData (0.ToString (), points [2], DCPlayer.Camp.Dungeon);
		startData [2].customize = defaultData (1).toJson ();

		startData [3] = new DungeonChessmanStartData (0.ToString (), points [3], DCPlayer.Camp.Dungeon);
		startData [3].customize = defaultData (1).toJson ();

		resetBattlefield (startData);

		/// use leader card
		List<ChessmanData> hand = new List<ChessmanData> ();
		hand.Add (leaderData (1, 2));
		resetHeroHand (null, hand);

		yield return useLeaderSkillOn (0, points [1], 0);
		// Only dungeon units are counted, so the hero's Resonance unit is left out of the result.
		List<Chessman> enemies = gm.bf.unitController.getChessmanList (DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All);
		// Three enemies and two bounces leave one survivor only if every hit counts toward the
		// bounce limit, including a hit on a target already at 0 hp, as the message states.
		test (enemies.Count, 1, "Lightning should bounce to other target, hit hp 0 target will also reduce bounce count");
	}

	/// <summary>
	/// A 0-power unit with only the MoveToBattlefield action, so it deals no damage. hp and maxHp
	/// are set equal, so it starts unhurt.
	/// </summary>
	ChessmanData defaultData(float hp)
	{
		ChessmanData data = new ChessmanData();
		data.id = 0.ToString();
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = hp;

		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		return data;
	}

	/// <summary>
	/// Takes defaultData with 1 hp and adds the ImmuneLeaderSkill condition as its only condition.
	/// </summary>
	ChessmanData immuneLeaderData()
	{
		ChessmanData data = defaultData (1);

		data.conditions = new ConditionData[1];
		data.conditions [0] = new ConditionData ();
		data.conditions [0].name = "ImmuneLeaderSkill";
		return data;
	}

	/// <summary>
	/// A 1-hp unit whose OnLeaderSkill component, Resonance, receives the damage argument as its
	/// "power" param. It also has MoveToBattlefield and an AttackNearOne combat component.
	/// </summary>
	ChessmanData resonanceData(float damage)
	{
		ChessmanData data = new ChessmanData();
		data.id = 0.ToString();
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = 1;
		data.maxHp = 1;

		data.components = new ChessmanComponentData[3];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.OnLeaderSkill;
		data.components[1].name = "Resonance";
		data.components[1].param = new Dictionary<string, string> ();
		data.components[1].param["power"] = damage.ToString();
		data.components[2] = new ChessmanComponentData();
		data.components[2].type = ChessmanComponent.Type.UnitCombat;
		data.components[2].name = "AttackNearOne";
		return data;
	}

	/// <summary>
	/// A leader card with 99 sp whose ActionOnPoint JSON param configures ImpChainLightning. Power
	/// 1 and bounce 4 give {"actionSP": "1", "power":"1", "bounce":"4"}. In testAnimation1, bounce
	/// 4 at power 1 removes exactly 4 hp, so bounce is the total number of hits.
	/// </summary>
	ChessmanData leaderData(float power, int bounce)
	{
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.type = Chessman.ChessmanType.Leader;
		data.sp = 99;
		data.maxSp = 99;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnPoint";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["name"] = "ImpChainLightning";
		data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"" + power.ToString () + "\", \"bounce\":\"" + bounce.ToString () + "\"}";
		return data;
	}


}
