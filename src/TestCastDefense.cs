/*
 * Gameplay tests for ImpCastDefense, a leader skill that is cast on a board point and lowers the
 * damage the chessman there takes. Each case rebuilds the board with resetBattlefield and gives
 * the hero one leader card through resetHeroHand. Most cases then cast on the first point with
 * useLeaderSkillOn and call pass with "heroIdle" before reading hit points. Those hp assertions
 * take the form start hp minus attacker power plus each active reduction, so the builder methods
 * at the end set every number the checks use. startTest awaits the cases one after another,
 * grouped by target kind.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestCastDefense : GamePlayTestScript
{
	public TestCastDefense ()
	{

	}

	public override IEnumerator startTest ()
	{
		// The cases start only once the game reports the hero's idle state.
		yield return waitForState ("heroIdle");

		startTestCaseGroup ("Test with friends");
		// Each case is awaited through StartCoroutine, so the next group starts only after the
		// previous case has finished.
		yield return StartCoroutine (testWithFriends ());
		endTestCaseGroup ();

		startTestCaseGroup ("Test with enemies");
		yield return StartCoroutine (testWithEnemies ());
		endTestCaseGroup ();

		startTestCaseGroup ("Test with mascots");
		yield return StartCoroutine (testWithMascots ());
		endTestCaseGroup ();

		startTestCaseGroup ("Test with defense");
		yield return StartCoroutine (testWithDefense ());
		// Both defense cases share one group and differ only in the condition on the target:
		// Defense versus DefenseOneTurn.
		yield return StartCoroutine (testWithDefenseOneTurn ());
		endTestCaseGroup ();
	}

	/// <summary>
	/// Casts on a hero-camp chessman placed next to a dungeon chessman of power 2. With hp 4 and
	/// reduceAmount 1, the expected hp after the pass is 4 - 2 + 1 = 3.
	/// </summary>
	IEnumerator testWithFriends()
	{
		Vector3[] points = new Vector3[]{ new Vector3 (2f, 2f), new Vector3 (3f, 2f) };
		float reduceAmount = 1;

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData [0] = new DungeonChessmanStartData (0.ToString (), points [0], DCPlayer.Camp.Hero);
		startData [0].customize = defaultData (0f, 4f, 4f).toJson ();

		// The dungeon chessman gets power 2 and the AttackNearOne combat component from
		// defaultData, while the target has power 0.
		startData [1] = new DungeonChessmanStartData (0.ToString (), points [1], DCPlayer.Camp.Dungeon);
		startData [1].customize = defaultData (2f, 4f, 4f).toJson ();

		resetBattlefield (startData);

		List<ChessmanData> hand = new List<ChessmanData> ();
		hand.Add (castDefenseLeaderData (reduceAmount));
		resetHeroHand (null, hand);

		Chessman c1 = gm.bf.unitController.getChessman (points [0]);
		Chessman c2 = gm.bf.unitController.getChessman (points [1]);

		yield return useLeaderSkillOn (0, points [0], 0);
		// Hit points are read only after this pass. The assertion expects exactly one hit from the
		// neighbouring power-2 chessman by then.
		yield return pass ("heroIdle");
		test (c1.hp, c1.maxHp - c2.power + reduceAmount, "Chessman 1 should reduce damage");
	}

	/// <summary>
	/// Uses the same layout as testWithFriends with the camps swapped. The skill is cast on a
	/// dungeon chessman and the hero chessman holds the power, so the expected hp is again 4 - 2 +
	/// 1 = 3.
	/// </summary>
	IEnumerator testWithEnemies()
	{
		Vector3[] points = new Vector3[]{ new Vector3 (2f, 2f), new Vector3 (3f, 2f) };
		float reduceAmount = 1;

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData [0] = new DungeonChessmanStartData (0.ToString (), points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = defaultData (0f, 4f, 4f).toJson ();

		startData [1] = new DungeonChessmanStartData (0.ToString (), points [1], DCPlayer.Camp.Hero);
		startData [1].customize = defaultData (2f, 4f, 4f).toJson ();

		resetBattlefield (startData);

		List<ChessmanData> hand = new List<ChessmanData> ();
		hand.Add (castDefenseLeaderData (reduceAmount));
		resetHeroHand (null, hand);

		Chessman c1 = gm.bf.unitController.getChessman (points [0]);
		Chessman c2 = gm.bf.unitController.getChessman (points [1]);

		yield return useLeaderSkillOn (0, points [0], 0);
		yield return pass ("heroIdle");
		test (c1.hp, c1.maxHp - c2.power + reduceAmount, "Chessman 1 should reduce damage");
	}

	/// <summary>
	/// Places only a hero chessman that carries the Mascot condition and checks that the leader
	/// action does not list its point as a valid target. No skill is cast.
	/// </summary>
	IEnumerator testWithMascots()
	{
		Vector3[] points = new Vector3[]{ new Vector3 (2f, 2f) };
		float reduceAmount = 1;

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData [0] = new DungeonChessmanStartData (0.ToString (), points [0], DCPlayer.Camp.Hero);
		startData [0].customize = mascotChessmanData ().toJson ();

		resetBattlefield (startData);

		List<ChessmanData> hand = new List<ChessmanData> ();
		hand.Add (castDefenseLeaderData (reduceAmount));
		resetHeroHand (null, hand);

		// The leader's first IChessmanAction is the ImpCastDefense action built by
		// castDefenseLeaderData, whose only component is ActionOnPoint.
		IChessmanAction impCast = gm.hero.leader [0].getComponents<IChessmanAction> () [0];
		test (impCast.getValidPoints ().Contains (points [0]), false, "Mascot shouldn't be the target of leader skill");

		// Yielding null keeps the method a coroutine that ends after one frame, as startTest
		// awaits it like the others.
		yield return null;
	}

	/// <summary>
	/// The target already carries a Defense condition with the same reduceAmount, so each hit is
	/// reduced twice. The expected hp is 10 - 4 + 2 = 8 after the first pass and 8 - 4 + 2 = 6
	/// after the second, so both reductions must last beyond one turn.
	/// </summary>
	IEnumerator testWithDefense()
	{
		Vector3[] points = new Vector3[]{ new Vector3 (2f, 2f), new Vector3 (3f, 2f) };
		float reduceAmount = 1;

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData [0] = new DungeonChessmanStartData (0.ToString (), points [0], DCPlayer.Camp.Hero);
		startData [0].customize = defenseChessmanData (1f, 10f, 10f, reduceAmount).toJson ();

		startData [1] = new DungeonChessmanStartData (0.ToString (), points [1], DCPlayer.Camp.Dungeon);
		startData [1].customize = defaultData (4f, 4f, 4f).toJson ();

		resetBattlefield (startData);

		List<ChessmanData> hand = new List<ChessmanData> ();
		hand.Add (castDefenseLeaderData (reduceAmount));
		resetHeroHand (null, hand);

		Chessman c1 = gm.bf.unitController.getChessman (points [0]);
		Chessman c2 = gm.bf.unitController.getChessman (points [1]);

		yield return useLeaderSkillOn (0, points [0], 0);
		yield return pass ("heroIdle");
		test (c1.hp, c1.maxHp - c2.power + reduceAmount * 2, "Chessman 1 should reduce damage with 2 defense");

		// Storing hp after the first check makes the second assertion measure only the damage
		// taken during the next pass.
		float oldHp = c1.hp;
		yield return pass ("heroIdle");
		test (c1.hp, oldHp - c2.power + reduceAmount * 2, "Chessman 1 should reduce damage with 2 defense");
	}

	/// <summary>
	/// Identical to testWithDefense except that the target's condition is DefenseOneTurn. The first
	/// pass still expects 10 - 4 + 2 = 8, but the second expects 8 - 4 + 1 = 5: one reduction fewer
	/// than testWithDefense at the same step.
	/// </summary>
	IEnumerator testWithDefenseOneTurn()
	{
		Vector3[] points = new Vector3[]{ new Vector3 (2f, 2f), new Vector3 (3f, 2f) };
		float reduceAmount = 1;

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData [0] = new DungeonChessmanStartData (0.ToString (), points [0], DCPlayer.Camp.Hero);
		startData [0].customize = defenseOneTurnChessmanData (1f, 10f, 10f, reduceAmount).toJson ();

		startData [1] = new DungeonChessmanStartData (0.ToString (), points [1], DCPlayer.Camp.Dungeon);
		startData [1].customize = defaultData (4f, 4f, 4f).toJson ();

		resetBattlefield (startData);

		List<ChessmanData> hand = new List<ChessmanData> ();
		hand.Add (castDefenseLeaderData (reduceAmount));
		resetHeroHand (null, hand);

		Chessman c1 = gm.bf.unitController.getChessman (points [0]);
		Chessman c2 = gm.bf.unitController.getChessman (points [1]);

		yield return useLeaderSkillOn (0, points [0], 0);
		yield return pass ("heroIdle");
		test (c1.hp, c1.maxHp - c2.power + reduceAmount * 2, "Chessman 1 should reduce damage with 2 defense");

		float oldHp = c1.hp;
		yield return pass ("heroIdle");
		test (c1.hp, oldHp - c2.power + reduceAmount, "Chessman 1 should reduce damage with 1 defense");
	}

	/// <summary>
	/// Builds a unit whose power and originalPower are equal, so no modifier is active at the
	/// start. It carries the AttackNearOne combat component and has no conditions.
	/// </summary>
	ChessmanData defaultData(float power, float hp, float maxHp)
	{
		ChessmanData data = new ChessmanData ();
		data.id = 0.ToString ();
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;

		data.components = new ChessmanComponentData[1];
		data.components [0] = new ChessmanComponentData ();
		data.components [0].type = ChessmanComponent.Type.UnitCombat;
		data.components [0].name = "AttackNearOne";
		return data;
	}

	/// <summary>
	/// Like defaultData, but with no components and with a Defense condition. Its reduceAmount
	/// param is the float written as a string, so 1f gives "1".
	/// </summary>
	ChessmanData defenseChessmanData(float power, float hp, float maxHp, float reduceAmount)
	{
		ChessmanData data = new ChessmanData ();
		data.id = 0.ToString ();
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;

		data.conditions = new ConditionData[1];
		data.conditions [0] = new ConditionData ();
		data.conditions [0].name = "Defense";
		data.conditions [0].param = new Dictionary<string, string> ();
		data.conditions [0].param ["reduceAmount"] = reduceAmount.ToString ();
		return data;
	}

	/// <summary>
	/// Differs from defenseChessmanData only in the condition name, DefenseOneTurn.
	/// </summary>
	ChessmanData defenseOneTurnChessmanData(float power, float hp, float maxHp, float reduceAmount)
	{
		ChessmanData data = new ChessmanData ();
		data.id = 0.ToString ();
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;

		data.conditions = new ConditionData[1];
		data.conditions [0] = new ConditionData ();
		data.conditions [0].name = "DefenseOneTurn";
		data.conditions [0].param = new Dictionary<string, string> ();
		data.conditions [0].param ["reduceAmount"] = reduceAmount.ToString ();
		return data;
	}

	/// <summary>
	/// A 0-power, 99-hp unit with a parameterless Mascot condition and no components.
	/// </summary>
	ChessmanData mascotChessmanData()
	{
		ChessmanData data = new ChessmanData ();
		data.id = 0.ToString ();
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 99;

		data.conditions = new ConditionData[1];
		data.conditions [0] = new ConditionData ();
		data.conditions [0].name = "Mascot";
		return data;
	}

	/// <summary>
	/// Builds the hero's leader card with 99 sp. Its ActionOnPoint component names the
	/// ImpCastDefense action and passes that action's settings as a JSON string in the "param"
	/// entry. With reduceAmount 1 the string is {"actionSP": "1", "reduceAmount": "1"}.
	/// </summary>
	ChessmanData castDefenseLeaderData(float reduceAmount)
	{
		ChessmanData data = new ChessmanData ();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.sp = data.maxSp = 99;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnPoint";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["name"] = "ImpCastDefense";
		data.components[0].param["param"] = "{\"actionSP\": \"1\", \"reduceAmount\": \"" + reduceAmount.ToString() + "\"}";
		return data;
	}

}
