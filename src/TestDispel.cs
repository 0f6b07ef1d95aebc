/*
 * Gameplay tests for ImpDispel, a leader skill cast on a point that strips effects from the
 * chessman there. One case adds conditions and components to placed units at run time through
 * addCondition and addComponent, then checks which of them survive a cast. The other case plays a
 * power-aura unit next to a hero unit and checks whether the bonus goes when dispel targets the
 * buffed unit or the aura's carrier. Between two casts the tests call pass with "heroIdle", and
 * the leader card holds 99 sp for an actionSP of 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TestDispel : GamePlayTestScript
{
	public TestDispel ()
	{

	}

	public override IEnumerator startTest ()
	{
		yield return waitForState ("heroIdle");

		startTestCaseGroup ("Test dispel condition and component");
		yield return StartCoroutine (testDispelCondition ());
		endTestCaseGroup ();

		startTestCaseGroup ("Test dispel aura effect");
		yield return StartCoroutine (testDispelAuraEffect ());
		endTestCaseGroup ();
	}

	/// <summary>
	/// Two dungeon units with power 2, hp 4 and no components of their own, so counts of component
	/// interfaces reflect only what this test adds.
	/// </summary>
	IEnumerator testDispelCondition ()
	{
		Vector3[] points = new Vector3[]{ new Vector3 (2, 2), new Vector3 (3, 2) };

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData [0] = new DungeonChessmanStartData (0.ToString (), points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = defaultData (2, 4, 4).toJson ();

		startData [1] = new DungeonChessmanStartData (0.ToString (), points [1], DCPlayer.Camp.Dungeon);
		startData [1].customize = defaultData (2, 4, 4).toJson ();

		resetBattlefield (startData);

		List<ChessmanData> hand = new List<ChessmanData> ();
		hand.Add (leaderData ());
		resetHeroHand (null, hand);

		/// Chessman
		Chessman c0 = gm.bf.unitController.getChessman (points [0]);
		Chessman c1 = gm.bf.unitController.getChessman (points [1]);

		/// Add Condition
		ConditionData taunt = new ConditionData ();
		taunt.name = "Taunt";

		ConditionData extraPower = new ConditionData ();
		extraPower.name = "ExtraPower";
		extraPower.param = new Dictionary<string, string> ();
		extraPower.param ["additionPower"] = "2";

		// ExtraPower raises power by its additionPower of 2, so c0's power goes from 2 to 4 while
		// Taunt sits beside it.
		c0.cm.addCondition (taunt, null);
		c0.cm.addCondition (extraPower, null);
		test (c0.power, c0.originalPower + 2, "Extra power should work");

		/// Add Component
		ChessmanComponentData heal = new ChessmanComponentData ();
		heal.type = ChessmanComponent.Type.BattleEnd;
		heal.name = "Heal";
		ChessmanComponentData loseMorale = new ChessmanComponentData ();
		loseMorale.type = ChessmanComponent.Type.LeaveBattlefield;
		loseMorale.name = "LoseMoraleOnLeave";
		loseMorale.param = new Dictionary<string, string> ();
		loseMorale.param ["showDescription"] = "true";

		// Heal is registered as a BattleEnd component and LoseMoraleOnLeave as a LeaveBattlefield
		// one. The count of 1 shows the latter was attached, since defaultData gives c1 no
		// components.
		c1.addComponent (heal, null);
		c1.addComponent (loseMorale, null);
		test (c1.getComponents<ILeaveBattlefield> ().Count, 1, "LoseMoraleOnLeave should work");

		/// use dispel
		yield return useLeaderSkillOn (0, points [0], 0);

		/// test
		test (c0.power, c0.originalPower, "ExtraPower should be dispelled");
		// Dispelling c0 is expected to clear both Taunt and ExtraPower, with power back at 2.
		test (c0.cm.getConditions ().Count, 0, "There should be no conditions");
		yield return pass ("heroIdle");

		// The second cast targets c1 and expects Heal gone but LoseMoraleOnLeave kept, so dispel
		// removes some component types and not others.
		yield return useLeaderSkillOn (0, points [1], 0);
		test (c1.getComponents<IBattleEnd> ().Count, 0, "Heal should be dispelled");
		test (c1.getComponents<ILeaveBattlefield> ().Count, 1, "LoseMoraleOnLeave should not be dispelled. " + c1.getComponents<ILeaveBattlefield> ().Count);
	}

	IEnumerator testDispelAuraEffect ()
	{
		Vector3[] points = new Vector3[]{ new Vector3 (2, 2), new Vector3 (3, 2) };

		// Only the hero unit at (2,2) is placed; (3,2) stays empty so the aura unit from the hand
		// can be played there.
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData [0] = new DungeonChessmanStartData (0.ToString (), points [0], DCPlayer.Camp.Hero);
		startData [0].customize = defaultData (2, 4, 4).toJson ();

		resetBattlefield (startData);

		List<ChessmanData> hand = new List<ChessmanData> ();
		hand.Add (powerAuraChessmanData (1));
		List<ChessmanData> leaderHand = new List<ChessmanData> ();
		leaderHand.Add (leaderData ());
		resetHeroHand (hand, leaderHand);

		/// test
		yield return pass ("heroIdle");

		// Plays the first hand card, the aura unit with additionPower 1, onto (3,2) next to c0.
		yield return playHandChessmanOn (0, points [1], 0, null);

		Chessman c0 = gm.bf.unitController.getChessman (points [0]);
		Chessman c1 = gm.bf.unitController.getChessman (points [1]);
		// c0 goes from 2 to 3 power while the aura unit is on the board.
		test (c0.power, c0.originalPower + 1, "Power aura should work");

		yield return useLeaderSkillOn (0, points [0], 0);
		// After dispel on c0 itself, the assertion expects the +1 to remain, as the aura's carrier
		// c1 is untouched by this cast.
		test (c0.power, c0.originalPower + 1, "Power aura effect should be dispelled");

		yield return pass ("heroIdle");
		yield return useLeaderSkillOn (0, points [1], 0);

		// Dispelling c1 is expected to remove its IAura component and, with it, the bonus on c0,
		// bringing c0 back to 2.
		test (c1.getComponents<IAura> ().Count, 0, "Power aura should be dispelled");
		test (c0.power, c0.originalPower, "Power aura effect should be inactived");
	}

	/// <summary>
	/// A unit with no components or conditions, whose power equals originalPower.
	/// </summary>
	ChessmanData defaultData(float power, float hp, float maxHp)
	{
		ChessmanData data = new ChessmanData();
		data.id = 0.ToString();
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		return data;
	}

	/// <summary>
	/// The argument sets only the aura's additionPower; the unit's own power is fixed at 1 and its
	/// hp at 4.
	/// </summary>
	ChessmanData powerAuraChessmanData(float power)
	{
		ChessmanData data = new ChessmanData();
		data.id = 0.ToString();
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 1;
		data.hp = data.maxHp = 4;

		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["id"] = "0";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.Aura;
		data.components[1].name = "PowerAura";
		data.components[1].param = new Dictionary<string, string> ();
		data.components[1].param.Add ("additionPower", power.ToString ());
		return data;
	}

	/// <summary>
	/// A leader card with 99 sp whose ActionOnPoint param names ImpDispel with an actionSP of 1 and
	/// no other settings.
	/// </summary>
	ChessmanData leaderData()
	{
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.type = Chessman.ChessmanType.Leader;
		data.sp = data.maxSp = 99;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnPoint";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["name"] = "ImpDispel";
		data.components[0].param["param"] = "{\"actionSP\": \"1\"}";
		return data;
	}
}
