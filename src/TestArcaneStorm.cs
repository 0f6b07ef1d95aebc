/*
 * Tests a leader skill built as ActionOnPoint with ImpArcaneStorm, whose JSON param sets one
 * damage amount for the point aimed at and another for every other unit. Both cases aim at the
 * centre and the four corners of a 5 by 5 grid. They call resetBattlefield before each use so
 * every shot starts from the same units. The second case never calls resetHeroHand, so it depends
 * on the leader hand the first case set up and must run after it.
 */
using System.Collections;
using UnityEngine;

public class TestArcaneStorm : GamePlayTestScript
{
	public override System.Collections.IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test Arcane storm");
		yield return StartCoroutine(testStorm1());
		yield return StartCoroutine(testStorm2());
		endTestCaseGroup();
	}

	IEnumerator testStorm1() {
		Vector3[] points = new Vector3[25];
		Vector3[] targets = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(0, 0),
			new Vector3(4, 0),
			new Vector3(4, 4),
			new Vector3(0, 4),
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[25];
		for (int x = 0; x < 5; ++x) {
			for (int y = 0; y < 5; ++y) {
				// The index is row-major: x = 3, y = 1 gives 3 * 5 + 1 = 16, so the 25 cells map
				// to 25 distinct slots.
				int index = x * 5 + y;
				points[index] = new Vector3(x, y);
				startData[index] = new DungeonChessmanStartData("0", points[index], DCPlayer.Camp.Dungeon);
				// With 0 power and 99 of 99 HP, no unit dies, and each drop in HP equals the
				// damage taken.
				startData[index].customize = defaultData(0, 99, 99).toJson();
			}
		}

		var leaders = new System.Collections.Generic.List<ChessmanData>();
		leaders.Add(leaderData(3, 1));
		resetHeroHand(null, leaders);

		for (int t = 0; t < targets.Length; ++t) {
			resetBattlefield(startData);
			yield return useLeaderSkillOn(0, targets[t]);

			for (int x = 0; x < 5; ++x) {
				for (int y = 0; y < 5; ++y) {
					Vector3 testPoint = new Vector3(x, y);
					Chessman c = gm.bf.unitController.getChessman(testPoint);
					// With leaderData(3, 1), the unit aimed at should fall from 99 to 96 HP and
					// every other unit from 99 to 98.
					if (testPoint == targets[t]) {
						test(c.hp, c.maxHp - 3, "target should be hurt");
					} else {
						test(c.hp, c.maxHp - 1, "other should be hurt");
					}
				}
			}
		}
	}

	IEnumerator testStorm2() {
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(0, 0),
			new Vector3(4, 0),
			new Vector3(4, 4),
			new Vector3(0, 4),
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[5];
		for (int i = 0; i < points.Length; ++i) {
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			// Each unit has only 1 HP, so even the damage of 1 dealt to units that are not aimed
			// at is enough to finish all five.
			startData[i].customize = defaultData(0, 1, 1).toJson();
		}

		for (int t = 0; t < points.Length; ++t) {
			resetBattlefield(startData);
			yield return useLeaderSkillOn(0, points[t]);
			test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 0, "arcane should all enemies");
		}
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

	ChessmanData leaderData(float target, float other) {
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.type = Chessman.ChessmanType.Leader;
		data.sp = data.maxSp = 99;
		data.components = new ChessmanComponentData[]{
			new ChessmanComponentData() {
				type = ChessmanComponent.Type.ChessmanAction,
				name = "ActionOnPoint",
				param = new System.Collections.Generic.Dictionary<string, string>(),
			},
		};
		data.components[0].param["name"] = "ImpArcaneStorm";
		// The floats are turned into text and spliced into JSON. target 3 and other 1 give
		// {"actionSP": "1", "target": "3", "other": "1"}.
		data.components[0].param["param"] = "{\"actionSP\": \"1\", \"target\": \"" + target.ToString() + "\", \"other\": \"" + other.ToString() + "\"}";
		return data;
	}
}
