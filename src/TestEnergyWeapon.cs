/*
 * Tests the EnergyWeapon component, an OnLeaderSkill component that, per these checks, raises
 * power by extraPower when a leader skill is used. startTest waits for heroIdle, then runs three
 * scenarios in order, each in its own group. They cover leader skills stacking across units and
 * expiring after a turn, a unit played from the hand not triggering it, and a dispel leader skill
 * leaving power unchanged. Each scenario places units built by testData, fills the hero hand,
 * acts, and compares power against originalPower.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using TestCase = GamePlayTestScript.TestCase;

public class TestEnergyWeapon : GamePlayTestScript
{
	public override IEnumerator startTest()
	{
        // Wait for heroIdle to intialize testcase
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test leader action");
        yield return StartCoroutine(testLeaderAction());
        endTestCaseGroup();

        startTestCaseGroup("Test unit action");
        yield return StartCoroutine(testUnitAction());
        endTestCaseGroup();

        startTestCaseGroup("Test dispel");
        yield return StartCoroutine(testDispel());
        endTestCaseGroup();
	}

	/// <summary>
	/// Both units carry EnergyWeapon with extraPower 1: a hero at (2, 2) and a Dungeon unit at (3,
	/// 2). Power starts at 1, and after the first ImpHolyBeam both are expected at 1 + 1 = 2. After
	/// the second leader skill the hero is expected at 1 + 1 * 2 = 3, and after the pass to
	/// heroIdle it is expected back at 1.
	/// </summary>
	IEnumerator testLeaderAction()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 2),
		};
		
		float power = 1f;
		float extraPower = 1f;

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// The third argument is hp and fills both hp and maxHp, so these units have 1 hp.
		startData[0].customize = testData(power, extraPower, 1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = testData(power, extraPower, 1).toJson();
		resetBattlefield(startData);

		// Two leaders are added so that indexes 0 and 1 are both valid for the two
		// useLeaderSkillOn calls.
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(leaderData());
        hand.Add(leaderData());
		resetHeroHand(null, hand);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
        Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		yield return useLeaderSkillOn(0, points[0]);
		test(c0.power, c0.originalPower+extraPower, "Should add power after used leader skill");
        test(c1.power, c1.originalPower+extraPower, "Energy weapon should apply to all camp");

        yield return useLeaderSkillOn(1, points[0]);
		test(c0.power, c0.originalPower+extraPower*2, "Should add power after used another leader skill");

        yield return pass("heroIdle");
        test(c0.power, c0.originalPower, "Should be one turn effect");
	}

    /// <summary>
    /// Here the list is the first argument to resetHeroHand, so testMoveData is a hand unit and not
    /// a leader. Playing it on Vector3.zero runs its MoveToBattlefield ChessmanAction, and with no
    /// leader skill used the hero unit's power is expected to stay at originalPower.
    /// </summary>
    IEnumerator testUnitAction()
    {
        Vector3[] points = new Vector3[] {
			new Vector3(2, 2)
		};
		
		float power = 1f;
		float extraPower = 1f;

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData(power, extraPower, 1).toJson();
		resetBattlefield(startData);

		List<ChessmanData> hand = new List<ChessmanData>();
        hand.Add(testMoveData());
		resetHeroHand(hand);

        // The pass comes before the lookup and the play, so the play and the check happen in the
        // following heroIdle state.
        yield return pass("heroIdle");
        Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		yield return playHandChessmanOn(0, Vector3.zero);
        test(c0.power, c0.originalPower, "Unit action should not trigger energy weapon");
    }

    /// <summary>
    /// Uses ImpDispel on the EnergyWeapon unit itself. The check expects power back at
    /// originalPower, so the bonus from OnLeaderSkill must not survive the dispel.
    /// </summary>
    IEnumerator testDispel()
    {
        Vector3[] points = new Vector3[] {
			new Vector3(2, 2)
		};
		
		float power = 1f;
		float extraPower = 1f;

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData(power, extraPower, 1).toJson();
		resetBattlefield(startData);

		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(dispelLeaderData());
		resetHeroHand(null, hand);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		yield return useLeaderSkillOn(0, points[0]);
		test(c0.power, c0.originalPower, "ChessmanAction should run after OnLeaderSkill");
    }

	/// <summary>
	/// extraPower is written into the param dictionary with ToString, and hp fills both hp and
	/// maxHp.
	/// </summary>
	ChessmanData testData(float power, float extraPower, float hp) {
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = power;
		chessmanData.hp = hp;
        chessmanData.maxHp = hp;

        chessmanData.components = new ChessmanComponentData[1];
        chessmanData.components[0] = new ChessmanComponentData();
        chessmanData.components[0].type = ChessmanComponent.Type.OnLeaderSkill;
        chessmanData.components[0].name = "EnergyWeapon";
        chessmanData.components[0].param = new Dictionary<string, string>();
        chessmanData.components[0].param["extraPower"] = extraPower.ToString();
        return chessmanData;
	}

    /// <summary>
    /// A unit with power 0 and 2 hp whose only component is MoveToBattlefield, so it carries no
    /// EnergyWeapon of its own.
    /// </summary>
    ChessmanData testMoveData() {
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = 0f;
		chessmanData.hp = 2;
        chessmanData.maxHp = 2;

        chessmanData.components = new ChessmanComponentData[1];
        chessmanData.components[0] = new ChessmanComponentData();
        chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        chessmanData.components[0].name = "MoveToBattlefield";
        return chessmanData;
	}

	/// <summary>
	/// An ImpHolyBeam leader with sp 99 against actionSP 1, so sp covers both uses in
	/// testLeaderAction. Its nested JSON also sets power 1.
	/// </summary>
	ChessmanData leaderData(){
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.type = Chessman.ChessmanType.Leader;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "head hero priest";
		chessmanData.type = Chessman.ChessmanType.Leader;
		chessmanData.sp = chessmanData.maxSp = 99;
        chessmanData.components = new ChessmanComponentData[1];
        chessmanData.components[0] = new ChessmanComponentData();
        chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        chessmanData.components[0].name = "ActionOnPoint";
        chessmanData.components[0].param = new Dictionary<string, string>();
        chessmanData.components[0].param["name"] = "ImpHolyBeam";
        chessmanData.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\": \"1\"}";
        return chessmanData;
	}

    /// <summary>
    /// Same shape as leaderData, but it names ImpDispel and sets only actionSP in the nested JSON.
    /// </summary>
    ChessmanData dispelLeaderData()
    {
        ChessmanData chessmanData = new ChessmanData();
		chessmanData.type = Chessman.ChessmanType.Leader;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "head hero white mage";
		chessmanData.type = Chessman.ChessmanType.Leader;        
		chessmanData.sp = chessmanData.maxSp = 99;
        chessmanData.components = new ChessmanComponentData[1];
        chessmanData.components[0] = new ChessmanComponentData();
        chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
        chessmanData.components[0].name = "ActionOnPoint";
        chessmanData.components[0].param = new Dictionary<string, string>();
        chessmanData.components[0].param["name"] = "ImpDispel";
        chessmanData.components[0].param["param"] = "{\"actionSP\": \"1\"}";
        return chessmanData;
    }
}
