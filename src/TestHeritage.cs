/*
 * Tests a Heritage component attached to a unit as a DidDie handler, by killing that unit with a
 * leader skill and then reading the SP of both leaders. Both cases place the same 1-HP unit at (2,
 * 2), once in the hero camp and once in the dungeon camp. Each case resets the hand with two
 * leaders whose skill is ImpFireball with power 99, then uses leader 0 on the unit.
 */
using System.Collections;
using UnityEngine;

public class TestHeritage : GamePlayTestScript
{
	public override System.Collections.IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Base test");
		yield return StartCoroutine(testPlayerCamp());
		yield return StartCoroutine(testDungeonCamp());
		endTestCaseGroup();
	}

	IEnumerator testPlayerCamp() {
		float amount = 1;
		Vector3[] points = new Vector3[]{
			new Vector3(2, 2)
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = heritageData(amount).toJson();
		resetBattlefield(startData);

		var leaders = new System.Collections.Generic.List<ChessmanData>();
		// Leader 0 starts with 1 SP and the skill's actionSP is 1, while leader 1 starts with 0.
		// The expected 1 and 1 match leader 0 spending its SP and the dying hero-camp unit then
		// adding 1 to each leader.
		leaders.Add(leaderData(1, 6));
		leaders.Add(leaderData(0, 6));
		resetHeroHand(null, leaders);
		yield return useLeaderSkillOn(0, points[0]);
		test(gm.hero.leader[0].sp, 1f, "Should add sp to leader");
		test(gm.hero.leader[1].sp, 1f, "Should add sp to leader");
	}

	IEnumerator testDungeonCamp() {
		Vector3[] points = new Vector3[]{
			new Vector3(2, 2)
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = heritageData(1).toJson();
		resetBattlefield(startData);

		var leaders = new System.Collections.Generic.List<ChessmanData>();
		leaders.Add(leaderData(1, 6));
		leaders.Add(leaderData(0, 6));
		resetHeroHand(null, leaders);
		yield return useLeaderSkillOn(0, points[0]);
		// The same spend leaves leader 0 at 0. A dungeon-camp unit's death is expected to add
		// nothing to either leader.
		test(gm.hero.leader[0].sp, 0f, "Should not add sp");
		test(gm.hero.leader[1].sp, 0f, "Should not add sp");
	}

	ChessmanData heritageData(float amount) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		// With 1 HP against a skill power of 99, the unit is expected to die from a single use,
		// which is what triggers the DidDie component.
		data.hp = data.maxHp = 1;
		data.components = new ChessmanComponentData[]{
			new ChessmanComponentData() {
				type = ChessmanComponent.Type.ChessmanAction,
				name = "MoveToBattlefield",
			},
			new ChessmanComponentData() {
				type = ChessmanComponent.Type.DidDie,
				name = "Heritage",
				param = new System.Collections.Generic.Dictionary<string, string>(),
			},
		};
		data.components[1].param["amount"] = amount.ToString();
		return data;
	}

	ChessmanData leaderData(float sp, float maxSp) {
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.type = Chessman.ChessmanType.Leader;
		data.sp = sp;
		data.maxSp = maxSp;
		data.components = new ChessmanComponentData[]{
			new ChessmanComponentData() {
				type = ChessmanComponent.Type.ChessmanAction,
				name = "ActionOnPoint",
				param = new System.Collections.Generic.Dictionary<string, string>(),
			},
		};
		data.components[0].param["name"] = "ImpFireball";
		data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"99\"}";
		return data;
	}
}
