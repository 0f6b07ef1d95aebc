/*
 * Runs a Unity coroutine test of a leader skill built from an ActionOnPoint component whose name
 * param is ImpAmazingStrike. After the game reaches heroIdle, four case groups run one after
 * another, each awaited before the next. Each group rebuilds a one-unit battlefield at (2, 2) and
 * resets the hero hand so it holds only this leader. It then either uses the skill on that point
 * or asks where the skill may be aimed. Results are judged through the IDisableCombat conditions
 * on the unit, or through the action's valid points.
 */
using System.Collections;
using UnityEngine;

public class TestAmazingStrike : GamePlayTestScript
{
	public override System.Collections.IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test with enemies");
		yield return StartCoroutine(testWithEnemies());
		endTestCaseGroup();

		startTestCaseGroup("Test with friends");
		yield return StartCoroutine(testWithFriends());
		endTestCaseGroup();

		startTestCaseGroup("Test with mascots");
		yield return StartCoroutine(testWithMascots());
		endTestCaseGroup();

		startTestCaseGroup("Test with stunned");
		yield return StartCoroutine(testWithStunned());
		endTestCaseGroup();
	}

	IEnumerator testWithEnemies() {
		Vector3[] points = new Vector3[]{
			new Vector3(2, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		// The unit has 2 power and a full 4 of 4 HP. The checks below look only at its conditions,
		// not at these numbers.
		startData[0].customize = defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);

		var leaders = new System.Collections.Generic.List<ChessmanData>();
		leaders.Add(amazingStrikeLeaderData());
		resetHeroHand(null, leaders);
		yield return useLeaderSkillOn(0, points[0]);

		// The unit is read again from its point after the skill has run, so the check sees what
		// the skill left on it.
		Chessman c = gm.bf.unitController.getChessman(points[0]);
		// The null check and the count of exactly one are folded into one boolean compared with
		// true. A missing condition list therefore fails the check instead of throwing.
		test(c.cm.getConditions<IDisableCombat>() != null && c.cm.getConditions<IDisableCombat>().Count == 1, true, "Chessman should be stunned");
		yield return pass("heroIdle");
	}

	IEnumerator testWithFriends() {
		Vector3[] points = new Vector3[]{
			new Vector3(2, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		// The setup is the same as the enemy case except that the unit is in the hero camp. The
		// test expects the stun to land on an own unit too.
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);

		var leaders = new System.Collections.Generic.List<ChessmanData>();
		leaders.Add(amazingStrikeLeaderData());
		resetHeroHand(null, leaders);
		yield return useLeaderSkillOn(0, points[0]);

		Chessman c = gm.bf.unitController.getChessman(points[0]);
		test(c.cm.getConditions<IDisableCombat>() != null && c.cm.getConditions<IDisableCombat>().Count == 1, true, "Chessman should be stunned");
		yield return pass("heroIdle");
	}

	IEnumerator testWithMascots() {
		Vector3[] points = new Vector3[]{
			new Vector3(2, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = mascotChessmanData().toJson();
		resetBattlefield(startData);

		var leaders = new System.Collections.Generic.List<ChessmanData>();
		leaders.Add(amazingStrikeLeaderData());
		resetHeroHand(null, leaders);

		// The skill is not used here. The first IChessmanAction component on leader 0 is asked for
		// its valid points, and the mascot's point must not be among them.
		IChessmanAction action = gm.hero.leader[0].getComponents<IChessmanAction>()[0];
		test(action.getValidPoints().Contains(points[0]), false, "Mascot cannot be a target of leader skill");
		yield return null;
	}

	IEnumerator testWithStunned() {
		Vector3[] points = new Vector3[]{
			new Vector3(2, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		// The unit already carries a Stunned condition, so this case checks how a second stun
		// combines with the first.
		startData[0].customize = stunnedChessmanData(2, 4, 4).toJson();
		resetBattlefield(startData);

		var leaders = new System.Collections.Generic.List<ChessmanData>();
		leaders.Add(amazingStrikeLeaderData());
		resetHeroHand(null, leaders);
		yield return useLeaderSkillOn(0, points[0]);

		Chessman c = gm.bf.unitController.getChessman(points[0]);
		// After a stun is applied to an already stunned unit, exactly one disabling condition is
		// expected, not two.
		test(c.cm.getConditions<IDisableCombat>().Count, 1, "Two stunned conditions should be merged into one");
		yield return pass("heroIdle");
	}

	ChessmanData defaultData(float power, float hp, float maxHp) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		return data;
	}

	ChessmanData stunnedChessmanData(float power, float hp, float maxHp) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.conditions = new ConditionData[] {
			new ConditionData() {
				name = "Stunned",
			},
		};
		return data;
	}

	/// <summary>
	/// Builds a unit with 0 power, 99 of 99 HP and the Mascot condition. Only the targeting case
	/// uses it.
	/// </summary>
	ChessmanData mascotChessmanData() {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 99;
		data.conditions = new ConditionData[]{
			new ConditionData() {
				name = "Mascot",
			},
		};
		return data;
	}

	/// <summary>
	/// Builds a leader with 99 of 99 SP whose only component is ActionOnPoint. The name param
	/// selects ImpAmazingStrike, and the param entry is a JSON string giving an actionSP of 1.
	/// </summary>
	ChessmanData amazingStrikeLeaderData() {
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.sp = data.maxSp = 99;
		data.components = new ChessmanComponentData[]{
			new ChessmanComponentData() {
				type = ChessmanComponent.Type.ChessmanAction,
				name = "ActionOnPoint",
				param = new System.Collections.Generic.Dictionary<string, string>(),
			},
		};
		data.components[0].param["name"] = "ImpAmazingStrike";
		data.components[0].param["param"] = "{\"actionSP\": \"1\"}";
		return data;
	}
}
