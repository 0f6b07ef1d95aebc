/*
 * Checks the holy beam leader skill, which is cast on a single point. Each of the three scenarios
 * places one unit at (2, 2), gives the hero hand a leader whose ActionOnPoint component names
 * ImpHolyBeam with a power value, casts the skill on that unit and asserts its HP. The scenarios
 * cover an ally, an enemy, and a unit that is reduced to zero HP during the cast.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestHolyBeam: GamePlayTestScript {
	
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		
		startTestCaseGroup("Test heal ally");
		yield return StartCoroutine(testHealAlly());
		endTestCaseGroup();

		startTestCaseGroup("Test heal enemy");
		yield return StartCoroutine(testHealEnemy());
		endTestCaseGroup();

		startTestCaseGroup("Test heal 0 hp");
		yield return StartCoroutine(testHealZeroHp());
		endTestCaseGroup();
	}

	/// <summary>
	/// A hero unit with HP 3 out of 4 receives power 10. It is expected to end at maxHp 4, not 13,
	/// so healing is capped.
	/// </summary>
	IEnumerator testHealAlly() {
		float power = 10f;

		Vector3[] points = {new Vector3(2f, 2f)};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(
			3f, // HP
			4f // Max HP
		).toJson();
		resetBattlefield(startData);

		var heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData(power));
		resetHeroHand(null, heroHand);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		yield return useLeaderSkillOn(0, points[0], 0);
		test(c0.hp, c0.maxHp, "Holy beam should be able heal ally");
	}

	/// <summary>
	/// This matches testHealAlly except that the unit is in Camp.Dungeon. The heal is still
	/// expected to bring it to full HP.
	/// </summary>
	IEnumerator testHealEnemy() {
		float power = 10f;

		Vector3[] points = {new Vector3(2f, 2f)};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(
			3f, // HP
			4f // Max HP
		).toJson();
		resetBattlefield(startData);

		var heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData(power));
		resetHeroHand(null, heroHand);
		
		var c0 = gm.bf.unitController.getChessman(points[0]);
		yield return useLeaderSkillOn(0, points[0], 0);
		test(c0.hp, c0.maxHp, "Holy beam should be able to heal enemies");
	}

	/// <summary>
	/// The target has HP 1 and a Backfire component of type OnLeaderSkill with damage 99. After a
	/// cast with power 1, its HP is expected to be 0 rather than 1, so the heal must not lift a
	/// unit that the cast has brought to zero.
	/// </summary>
	IEnumerator testHealZeroHp() {
		Vector3[] points = {new Vector3(2f, 2f)};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = backfireData().toJson();
		resetBattlefield(startData);
		
		var heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData(1f));
		resetHeroHand(null, heroHand);
		
		var c0 = gm.bf.unitController.getChessman(points[0]);
		yield return useLeaderSkillOn(0, points[0], 0);
		test(c0.hp, 0f, "Should not heal a unit who has zero hp");
		// The target was the only unit on the board, so a count of 0 under the All filter means it
		// was removed.
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 0, "C0 should be dead");
	}

	/// <summary>
	/// Power is fixed at 1 because only HP matters to these scenarios.
	/// </summary>
	ChessmanData defaultData(float hp, float maxHp) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		
		data.power = data.originalPower = 1f;
		data.hp = hp;
		data.maxHp = maxHp;
		
		return data;
	}

	ChessmanData backfireData() {
		ChessmanData data = new ChessmanData ();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";

		data.power = data.originalPower = 0f;
		data.hp = data.maxHp = 1f;

		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData ();
		data.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
		data.components[0].name = "Backfire";
		data.components[0].param = new Dictionary<string, string> ();
		// The damage value 99 is far above the unit's maxHp of 1.
		data.components[0].param.Add ("damage", "99");

		return data;
	}

	/// <summary>
	/// For example, power 10 produces the parameter string {"actionSP": "1", "power": "10"}.
	/// </summary>
	ChessmanData leaderData(float power) {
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
		data.components[0].param["name"] = "ImpHolyBeam";
		data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\": \"" + power + "\"}";
		
		return data;
	}
}
