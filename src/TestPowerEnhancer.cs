/*
 * Runs four test groups, one after another, on a chessman component named PowerEnhancer, which is
 * attached as a BattleStart component. Each case rebuilds the battlefield with two chessmen: a
 * plain unit at (0,0) and the enhancer unit at a second point. The case records the plain unit's
 * power, yields to pass("endOfBattleStart") and compares the power with the expected value. The
 * cases differ in one condition each: the same camp one cell apart, opposite camps, the same camp
 * four cells apart, and the enhancer dispelled by a leader skill first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestPowerEnhancer : GamePlayTestScript 	
{
	public override IEnumerator startTest() 
	{
		// The whole script starts from the heroIdle state, and every case also ends by waiting for
		// heroIdle, so each group begins from the same state.
		yield return waitForState("heroIdle");

		// Each group is run with yield return StartCoroutine, so a group finishes before
		// endTestCaseGroup closes it and the next group opens.
		startTestCaseGroup("Test with friends around");
		yield return StartCoroutine(testWithFriendsAround());
		endTestCaseGroup();

		startTestCaseGroup("Test with enemies around");
		yield return StartCoroutine(testWithEnemiesAround());
		endTestCaseGroup();

		startTestCaseGroup("Test with remote friends");
		yield return StartCoroutine(testWithRemoteFriends());
		endTestCaseGroup();

		startTestCaseGroup("Test when dispelled");
		yield return StartCoroutine(testWhenDispelled());
		endTestCaseGroup();
	}

	/// <summary>
	/// Both chessmen are in the Hero camp and one cell apart on x. With power 2 and additionPower
	/// 1, the test expects 3 at endOfBattleStart and 2 again at heroIdle, so the bonus is checked
	/// as temporary.
	/// </summary>
	private IEnumerator testWithFriendsAround()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(1, 0),
		};
		float additionPower = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = powerEnhancerChessmanData(2, 4, 4, additionPower).toJson();
		resetBattlefield(startData);

		Chessman c = gm.bf.unitController.getChessman(points[0]);
		// The power is read before the battle phase, so both assertions compare against the value
		// the unit had before any bonus.
		float oldPower = c.power;
		yield return pass("endOfBattleStart");
		test(c.power, oldPower + additionPower, "Chessman should be added power");
		yield return waitForState("heroIdle");
		test(c.power, oldPower, "Chessman's power should revert");
	}

	/// <summary>
	/// This case uses the same layout as the friends case, but the target is in the Dungeon camp,
	/// so the expectation is that the enhancer leaves enemy power unchanged.
	/// </summary>
	private IEnumerator testWithEnemiesAround()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(1, 0),
		};
		float additionPower = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = powerEnhancerChessmanData(2, 4, 4, additionPower).toJson();
		resetBattlefield(startData);

		Chessman c = gm.bf.unitController.getChessman(points[0]);
		float oldPower = c.power;
		yield return pass("endOfBattleStart");
		test(c.power, oldPower, "Chessman shouldn't be added power");
		yield return waitForState("heroIdle");
	}

	/// <summary>
	/// The enhancer sits at (4,0), four cells from the target, and no bonus is expected there;
	/// together with the one-cell case, this brackets the distance the effect is expected to reach.
	/// </summary>
	private IEnumerator testWithRemoteFriends()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(4, 0),
		};
		float additionPower = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = powerEnhancerChessmanData(2, 4, 4, additionPower).toJson();
		resetBattlefield(startData);

		Chessman c = gm.bf.unitController.getChessman(points[0]);
		float oldPower = c.power;
		yield return pass("endOfBattleStart");
		test(c.power, oldPower, "Chessman shouldn't be added power");
		yield return waitForState("heroIdle");
	}
	
	/// <summary>
	/// A leader with a dispel skill is put in the hero hand and used on the enhancer's point before
	/// the battle phase, and the target is then expected to get no bonus.
	/// </summary>
	private IEnumerator testWhenDispelled()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(1, 0),
		};
		float additionPower = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = powerEnhancerChessmanData(2, 4, 4, additionPower).toJson();
		resetBattlefield(startData);

		List<ChessmanData> leaderData = new List<ChessmanData>();
		leaderData.Add(dispelLeaderData());
		resetHeroHand(null, leaderData);

		Chessman c = gm.bf.unitController.getChessman(points[0]);
		float oldPower = c.power;
		// The skill is used before pass("endOfBattleStart"), so the dispel is in place ahead of
		// the BattleStart component.
		yield return useLeaderSkillOn(0, points[1], 0);
		yield return pass("endOfBattleStart");
		test(c.power, oldPower, "Chessman shouldn't be added power");
		yield return waitForState("heroIdle");
	}

	/// <summary>
	/// Builds a plain Unit with no components; power and originalPower are set to the same value,
	/// so the unit starts unmodified.
	/// </summary>
	private ChessmanData defaultData(float power, float hp, float maxHp) 
	{
		ChessmanData cd = new ChessmanData();
		cd.id = "0";
		cd.type = Chessman.ChessmanType.Unit;
		cd.atlas = "chessman atlas 0";
		cd.sprite = "chessman 0";
		cd.power = cd.originalPower = power;
		cd.hp = hp;
		cd.maxHp = maxHp;
		return cd;
	}

	/// <summary>
	/// Uses the same fields as defaultData and adds one BattleStart component named PowerEnhancer.
	/// Its param dictionary carries additionPower as the float's ToString text, so 1 is stored as
	/// "1".
	/// </summary>
	private ChessmanData powerEnhancerChessmanData(float power, float hp, float maxHp, float additionPower) 
	{
		ChessmanData cd = new ChessmanData();
		cd.id = "0";
		cd.type = Chessman.ChessmanType.Unit;
		cd.atlas = "chessman atlas 0";
		cd.sprite = "chessman 0";
		cd.power = cd.originalPower = power;
		cd.hp = hp;
		cd.maxHp = maxHp;
		cd.components = new ChessmanComponentData[1];
		cd.components[0] = new ChessmanComponentData();
		cd.components[0].type = ChessmanComponent.Type.BattleStart;
		cd.components[0].name = "PowerEnhancer";
		cd.components[0].param = new Dictionary<string, string>();
		cd.components[0].param["additionPower"] = additionPower.ToString();
		return cd;
	}

	/// <summary>
	/// Builds a Leader whose single ChessmanAction component, ActionOnPoint, names the ImpDispel
	/// action and passes that action's own parameters as a JSON string with actionSP 1. Setting sp
	/// and maxSp to 99 covers that cost.
	/// </summary>
	private ChessmanData dispelLeaderData()
	{
		ChessmanData cd = new ChessmanData();
		cd.type = Chessman.ChessmanType.Leader;
		cd.atlas = "chessman atlas 0";
		cd.sprite = "head hero mage";
		cd.type = Chessman.ChessmanType.Leader;
		cd.sp = cd.maxSp = 99f;
		cd.components = new ChessmanComponentData[1];
		cd.components[0] = new ChessmanComponentData();
		cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
		cd.components[0].name = "ActionOnPoint";
		cd.components[0].param = new Dictionary<string, string>();
		cd.components[0].param["name"] = "ImpDispel";
		cd.components[0].param["param"] = "{\"actionSP\": \"1\"}";
		return cd;
	}
}
