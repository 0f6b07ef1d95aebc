/*
 * Gameplay test coroutine that drives the battlefield round by round to check how the Intermittent
 * condition switches a unit between attacking and resting. startTest waits for heroIdle and then
 * runs six case groups in sequence, each bracketed by startTestCaseGroup and endTestCaseGroup.
 * Every case rebuilds the board with resetBattlefield, so no chessman carries over between cases.
 * A case takes the Intermittent instance from a unit's IDisableCombat conditions and records its
 * state and the target's hp. It then advances with pass("heroIdle") and compares. The private
 * builders produce the customize JSON for each unit, and getStunConditionData hands out one cached
 * stun condition.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class TestIntermittent : GamePlayTestScript {

	/// <summary>
	/// Created lazily by getStunConditionData and returned by every later call, so each stun added
	/// in this class uses the same ConditionData object.
	/// </summary>
	ConditionData stunData;

	/// <summary>
	/// Each case is awaited through StartCoroutine, so cases never overlap. The first wait makes
	/// sure the first resetBattlefield happens in the heroIdle state.
	/// </summary>
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test intermittent with attackable units");
		yield return StartCoroutine(testIntermittentWithAttackableUnits());
		endTestCaseGroup();

		startTestCaseGroup("Test intermittent when dispelled");
		yield return StartCoroutine(testIntermittentWhenDispelled1());
		yield return StartCoroutine(testIntermittentWhenDispelled2());
		endTestCaseGroup();

		startTestCaseGroup("Test intermittent when shackled");
		yield return StartCoroutine(testIntermittentWhenShackled());
		endTestCaseGroup();

		startTestCaseGroup("Test intermittent when stunned");
		yield return StartCoroutine(testIntermittentWhenStunned());
		endTestCaseGroup();

		startTestCaseGroup("Test intermittent with dual strike when attackable");
		yield return StartCoroutine(testIntermittentWithDualStrike());
		endTestCaseGroup();

		startTestCaseGroup("Test intermittent with strike back when resting");
		yield return StartCoroutine(testIntermittentWithStrikeBack());
		endTestCaseGroup();
	}

	/// <summary>
	/// The dungeon unit at (0,0) has power 0, so chessmanData gives it no combat component, and any
	/// hp change on c1 comes from c2 alone. With c2 at power 1 and c1 at hp 4, the three rounds
	/// expect 3, then 3 again, then 2. The state must change on every round.
	/// </summary>
	IEnumerator testIntermittentWithAttackableUnits()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(0, 1),
		};
		var startData = new DungeonChessmanStartData[2] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero),
		};
		startData[0].customize = chessmanData(0, 4, 4, false, false, false).toJson();
		startData[1].customize = chessmanData(1, 4, 4, true, false, false).toJson();
		resetBattlefield(startData);

		var c1 = gm.bf.unitController.getChessman(points[0]);
		var hp = c1.hp;
		var c2 = gm.bf.unitController.getChessman(points[1]);
		// The first IDisableCombat condition on c2 is cast with as. If it is not an Intermittent,
		// the cast yields null and the getState call below throws.
		var intermittent = c2.cm.getConditions<IDisableCombat>()[0] as Intermittent;
		// Only inequality between successive states is checked, so the test does not depend on
		// which state the condition starts in.
		var state = intermittent.getState();

		yield return pass("heroIdle");

		test(state != intermittent.getState(), true, "Should change state on the next round");
		test(c1.hp, hp - c2.power, "Chessman 1 should be attacked since chessman 2 was attackable");

		// state and hp are sampled again before each round, so each assertion compares against the
		// previous round rather than the start.
		state = intermittent.getState();
		hp = c1.hp;
		yield return pass("heroIdle");

		test(state != intermittent.getState(), true, "Should change state on the next round");
		test(c1.hp, hp, "Chessman 1 shouldn't be attacked since chessman 2 was resting");

		state = intermittent.getState();
		hp = c1.hp;
		yield return pass("heroIdle");

		test(state != intermittent.getState(), true, "Should change state on the next round");
		test(c1.hp, hp - c2.power, "Chessman 1 should be attacked since chessman 2 was resting");
	}

	/// <summary>
	/// Dispels before any round passes. The leader placed by resetHeroHand uses its ImpDispel
	/// action on c2's square, after which c2 is expected to carry no conditions at all. The
	/// following round then expects c1 to go from 4 to 3.
	/// </summary>
	IEnumerator testIntermittentWhenDispelled1()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(0, 1),
		};
		var startData = new DungeonChessmanStartData[2] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero),
		};
		startData[0].customize = chessmanData(0, 4, 4, false, false, false).toJson();
		startData[1].customize = chessmanData(1, 4, 4, true, false, false).toJson();
		resetBattlefield(startData);

		var heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData());
		resetHeroHand(null, heroHand);

		var c1 = gm.bf.unitController.getChessman(points[0]);
		var hp = c1.hp;
		var c2 = gm.bf.unitController.getChessman(points[1]);
		yield return useLeaderSkillOn(0, points[1], 0);
		test(c2.cm.getConditions().Count, 0, "There should be no conditions");
		yield return pass("heroIdle");

		test(c1.hp, hp - c2.power, "Chessman 1 should be attacked since chessman 2 was dispelled");
	}

	/// <summary>
	/// One round passes first, and c1 goes from 4 to 3 while Intermittent is attacking. The next
	/// round would be a resting one under Intermittent, so after the dispel the test expects
	/// another hit (3 to 2). This shows that removing the condition restores attacks at once.
	/// </summary>
	IEnumerator testIntermittentWhenDispelled2()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(0, 1),
		};
		var startData = new DungeonChessmanStartData[2] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero),
		};
		startData[0].customize = chessmanData(0, 4, 4, false, false, false).toJson();
		startData[1].customize = chessmanData(1, 4, 4, true, false, false).toJson();
		resetBattlefield(startData);

		var heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData());
		resetHeroHand(null, heroHand);

		var c1 = gm.bf.unitController.getChessman(points[0]);
		var hp = c1.hp;
		var c2 = gm.bf.unitController.getChessman(points[1]);
		var intermittent = c2.cm.getConditions<IDisableCombat>()[0] as Intermittent;
		var state = intermittent.getState();
		yield return pass("heroIdle");

		test(state != intermittent.getState(), true, "Should change state on the next round");
		test(c1.hp, hp - c2.power, "Chessman 1 should be attacked since chessman 2 was attackable");


		yield return useLeaderSkillOn(0, points[1], 0);
		test(c2.cm.getConditions().Count, 0, "There should be no conditions");

		// hp is refreshed after the dispel, so the last check measures only the round that follows
		// it.
		hp = c1.hp;
		yield return pass("heroIdle");

		test(c1.hp, hp - c2.power, "Chessman 1 should be attacked since chessman 2 was dispelled");
	}

	/// <summary>
	/// Two dungeon units sit around the Intermittent hero at (0,1): a power-0 unit at (0,0) and a
	/// Shackle unit at (1,0). startData order differs from points order, so c2 is read from
	/// points[2] and c3 from points[1]. The case expects the Intermittent state to stay unchanged
	/// and neither dungeon unit to lose hp.
	/// </summary>
	IEnumerator testIntermittentWhenShackled()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(0, 1),
			new Vector3(1, 0),
		};
		var startData = new DungeonChessmanStartData[3] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero),
		};
		startData[0].customize = chessmanData(0, 4, 4, false, false, false).toJson();
		// shackleChessmanData has power 0 and no combat component, so this unit cannot itself
		// change anyone's hp.
		startData[1].customize = shackleChessmanData(0, 4, 4).toJson();
		startData[2].customize = chessmanData(1, 4, 4, true, false, false).toJson();
		resetBattlefield(startData);

		var c1 = gm.bf.unitController.getChessman(points[0]);
		var hp1 = c1.hp;
		var c2 = gm.bf.unitController.getChessman(points[2]);
		var hp2 = c2.hp;
		var c3 = gm.bf.unitController.getChessman(points[1]);
		var intermittent = c3.cm.getConditions<IDisableCombat>()[0] as Intermittent;
		var state = intermittent.getState();
		yield return pass("heroIdle");

		test(state == intermittent.getState(), true, "Shouldn't change state on the next round");
		test(c1.hp, hp1, "Chessman 1 shouldn't be attacked since chessman 3 was shackled");
		test(c2.hp, hp2, "Chessman 2 shouldn't be attacked since chessman 3 was shackled");
	}

	/// <summary>
	/// A stun is added straight through addCondition before the round. Like the shackle, it is
	/// expected to block c2's attack and also freeze the Intermittent state.
	/// </summary>
	IEnumerator testIntermittentWhenStunned()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(0, 1),
		};
		var startData = new DungeonChessmanStartData[2] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero),
		};
		startData[0].customize = chessmanData(0, 4, 4, false, false, false).toJson();
		startData[1].customize = chessmanData(1, 4, 4, true, false, false).toJson();
		resetBattlefield(startData);

		var c1 = gm.bf.unitController.getChessman(points[0]);
		var hp = c1.hp;
		var c2 = gm.bf.unitController.getChessman(points[1]);
		var intermittent = c2.cm.getConditions<IDisableCombat>()[0] as Intermittent;
		var state = intermittent.getState();

		c2.cm.addCondition(getStunConditionData(), null);
		yield return pass("heroIdle");

		test(state == intermittent.getState(), true, "Shouldn't change state on the next round");
		test(c1.hp, hp, "Chessman 1 shouldn't be attacked since chessman 2 was stunned");
	}

	/// <summary>
	/// With DualStrike also on the Intermittent unit, one attacking round is expected to cost c1
	/// twice c2's power: 4 - 1 * 2 = 2.
	/// </summary>
	IEnumerator testIntermittentWithDualStrike()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(0, 1),
		};
		var startData = new DungeonChessmanStartData[2] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero),
		};
		startData[0].customize = chessmanData(0, 4, 4, false, false, false).toJson();
		startData[1].customize = chessmanData(1, 4, 4, true, true, false).toJson();
		resetBattlefield(startData);

		var c1 = gm.bf.unitController.getChessman(points[0]);
		var hp = c1.hp;
		var c2 = gm.bf.unitController.getChessman(points[1]);
		var intermittent = c2.cm.getConditions<IDisableCombat>()[0] as Intermittent;
		var state = intermittent.getState();
		yield return pass("heroIdle");

		test(state != intermittent.getState(), true, "Should change state on the next round");
		test(c1.hp, hp - c2.power * 2, "Chessman 2 should attack twice");
	}

	/// <summary>
	/// Here the Intermittent unit is on the hero side at (0,0) with StrikeBack, and the dungeon
	/// unit has power 1, so both get AttackNearOne. In the first round c2 is expected to drop from
	/// 4 to 4 - 1 - 1 = 2. In the round after that it is expected to lose nothing.
	/// </summary>
	IEnumerator testIntermittentWithStrikeBack()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(0, 1),
		};
		var startData = new DungeonChessmanStartData[2] {
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon),
		};
		startData[0].customize = chessmanData(1, 4, 4, true, false, true).toJson();
		startData[1].customize = chessmanData(1, 4, 4, false, false, false).toJson();
		resetBattlefield(startData);

		var c1 = gm.bf.unitController.getChessman(points[0]);
		var intermittent = c1.cm.getConditions<IDisableCombat>()[0] as Intermittent;
		var state = intermittent.getState();
		var c2 = gm.bf.unitController.getChessman(points[1]);
		var hp = c2.hp;
		yield return pass("heroIdle");

		test(state != intermittent.getState(), true, "Should change state on the next round");
		test(c2.hp, hp - c1.power - c1.power, "Chessman 1 should strike back");

		hp = c2.hp;
		yield return pass("heroIdle");

		test(c2.hp, hp, "Chessman 1 shouldn't strike back");
	}

	/// <summary>
	/// Builds a plain unit with id "0", equal power and originalPower, and always a
	/// MoveToBattlefield action. AttackNearOne is added only when power is above zero, which is how
	/// the tests make a target that cannot hit. Each flag appends one named condition, in the order
	/// Intermittent, DualStrike, StrikeBack. When no flag is set, conditions is left unassigned.
	/// </summary>
	ChessmanData chessmanData(float power, float hp, float maxHp, bool withIntermittent, 
		bool withDualStrike, bool withStrikeBack)
	{
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;

		var components = new List<ChessmanComponentData>();
		components.Add(new ChessmanComponentData());
		// Each entry is configured through the last index right after it is added, so every Add
		// must stay paired with the edits that follow it.
		components[components.Count - 1].type = ChessmanComponent.Type.ChessmanAction;
		components[components.Count - 1].name = "MoveToBattlefield";
		if (power > 0) {
			components.Add(new ChessmanComponentData());
			components[components.Count - 1].type = ChessmanComponent.Type.UnitCombat;
			components[components.Count - 1].name = "AttackNearOne";
		}
		if (components.Count > 0) {
			data.components = components.ToArray();
		}

		var conditions = new List<ConditionData>();
		if (withIntermittent) {
			conditions.Add(new ConditionData());
			conditions[conditions.Count - 1].name = "Intermittent";
		}
		if (withDualStrike) {
			conditions.Add(new ConditionData());
			conditions[conditions.Count - 1].name = "DualStrike";
		}
		if (withStrikeBack) {
			conditions.Add(new ConditionData());
			conditions[conditions.Count - 1].name = "StrikeBack";
		}
		if (conditions.Count > 0) {
			data.conditions = conditions.ToArray();
		}

		return data;
	}

	/// <summary>
	/// Builds a power-0 unit with sp and maxSp at 0 and no conditions. Its single component is a
	/// BattleStart Shackle.
	/// </summary>
	ChessmanData shackleChessmanData(float power, float hp, float maxHp)
	{
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.sp = data.maxSp = 0;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.BattleStart;
		data.components[0].name = "Shackle";

		return data;
	}

	/// <summary>
	/// Builds the hero leader used for dispelling, with sp and maxSp at 99. Its ActionOnPoint
	/// component names ImpDispel and carries a nested JSON string as its own param.
	/// </summary>
	ChessmanData leaderData()
	{
		var data = new ChessmanData();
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
		// The inner value is itself a JSON object written as a string, with actionSP given as the
		// string "1".
		data.components[0].param["param"] = "{\"actionSP\": \"1\"}";
		return data;
	}

	/// <summary>
	/// Creates the Stunned ConditionData on the first call and returns that same object afterwards.
	/// </summary>
	ConditionData getStunConditionData()
	{
		if (stunData == null) {
			stunData = new ConditionData();
			stunData.name = "Stunned";
		}
		return stunData;
	}
}
