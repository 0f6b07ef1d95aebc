/*
 * Checks the ChemistryResearch death reaction. A Hero unit carrying it starts at 0 power and 1 hp,
 * and should gain power and max hp when another chessman with a qualifying death component dies.
 * Each case rebuilds the battlefield from DungeonChessmanStartData whose customize field holds
 * serialized ChessmanData. It then gives the hero a leader whose ImpFireball action is aimed at
 * the target, and compares power and maxHp against originalPower and originalHp afterwards.
 * startTest waits for heroIdle and runs the four cases in one group, so each case relies on
 * resetBattlefield and resetHeroHand to replace the previous case's board and hand.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestChemistryResearch : GamePlayTestScript
{
	#region implemented abstract members of TestScript

	public override IEnumerator startTest ()
	{
		yield return waitForState("heroIdle");
		startTestCaseGroup("Base test");
		yield return StartCoroutine(testDetonation());
		yield return StartCoroutine(testDetonationButDie());
		yield return StartCoroutine(testMiasma());
		yield return StartCoroutine(testCamp());
		endTestCaseGroup();
	}

	#endregion

	IEnumerator testDetonation ()
	{
		// Three Hero units: the ChemistryResearch holder at the origin, a plain unit whose death
		// should not count, and a Detonation unit whose death should.
		Vector3[] points = {Vector3.zero, new Vector3(2, 2), new Vector3(4, 4)};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chemistryData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData().toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = detonationChessman().toJson();
		resetBattlefield(startData);

		var leaderHand = new List<ChessmanData>();
		leaderHand.Add(leaderData());
		resetHeroHand(null, leaderHand);

		// The holder is fetched once, before any skill fires, so the same instance is inspected
		// after both shots.
		Chessman chessman0 = gm.bf.unitController.getChessman(points[0]);

		// The first shot goes at the plain unit; power must stay at originalPower, which
		// chemistryData sets to 0.
		yield return useLeaderSkillOn(0, points[1], 0);
		test(chessman0.power, chessman0.originalPower, "Do nothing if the dead chessman doesn't contain any correct addons");

		// Since the earlier check showed no gain, any increase seen now is attributed to the
		// Detonation unit's death.
		yield return useLeaderSkillOn(0, points[2], 0);
		test(chessman0.power > chessman0.originalPower, true, "Should increase power when detonation chessman die");
		test(chessman0.maxHp > chessman0.originalHp, true, "Should increase hp when detonation chessman die");
	}

	IEnumerator testDetonationButDie ()
	{
		// Unlike testDetonation, the holder at (2, 2) is placed right beside the Detonation unit
		// at (3, 3) rather than far from it.
		Vector3[] points = {new Vector3(2, 2), new Vector3(3, 3)};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chemistryData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = detonationChessman().toJson();
		resetBattlefield(startData);

		var leaderHand = new List<ChessmanData>();
		leaderHand.Add(leaderData());
		resetHeroHand(null, leaderHand);

		Chessman chessman0 = gm.bf.unitController.getChessman(points[0]);

		yield return useLeaderSkillOn(0, points[1], 0);
		// Expects getConditions to yield null, meaning no IModifyPower condition was added; the
		// message ties this to the holder's own hp having reached 0.
		test(chessman0.cm.getConditions<IModifyPower>(), null, "Do nothing if hp is 0");
	}

	IEnumerator testMiasma ()
	{
		// Same layout as testDetonation without the plain unit, with a Miasma death component on
		// the target instead of Detonation.
		Vector3[] points = {Vector3.zero, new Vector3(3, 3)};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chemistryData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = miasmaData().toJson();
		resetBattlefield(startData);

		var leaderHand = new List<ChessmanData>();
		leaderHand.Add(leaderData());
		resetHeroHand(null, leaderHand);

		Chessman chessman0 = gm.bf.unitController.getChessman(points[0]);

		yield return useLeaderSkillOn(0, points[1], 0);
		test(chessman0.power > chessman0.originalPower, true, "Should increase power when miasma chessman die");
		test(chessman0.maxHp > chessman0.originalHp, true, "Should increase hp when miasma chessman die");
	}

	IEnumerator testCamp ()
	{
		Vector3[] points = {Vector3.zero, new Vector3(3, 3)};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chemistryData().toJson();
		// Only the target's camp differs from testMiasma: it belongs to Dungeon, and the holder is
		// still expected to gain, so deaths on either side should trigger ChemistryResearch.
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = miasmaData().toJson();
		resetBattlefield(startData);

		var leaderHand = new List<ChessmanData>();
		leaderHand.Add(leaderData());
		resetHeroHand(null, leaderHand);

		Chessman chessman0 = gm.bf.unitController.getChessman(points[0]);

		yield return useLeaderSkillOn(0, points[1], 0);
		test(chessman0.power > chessman0.originalPower, true, "Both camp trigger chemistry research");
		test(chessman0.maxHp > chessman0.originalHp, true, "Both camp trigger chemistry research");
	}

	/// <summary>
	/// Plain unit with only MoveToBattlefield, so its death carries no component ChemistryResearch
	/// should react to.
	/// </summary>
	private ChessmanData defaultData ()
	{
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 1;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		return data;
	}

	/// <summary>
	/// Detonation is a DidDie component with a power param of 99; hp 1 keeps this unit one hit from
	/// death.
	/// </summary>
	private ChessmanData detonationChessman ()
	{
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 1;
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.DidDie;
		data.components[1].name = "Detonation";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param["power"] = "99";
		return data;
	}

	/// <summary>
	/// The holder's ChemistryResearch is a DidDie component with amount 10; the tests only check
	/// that power and maxHp rise, not by how much.
	/// </summary>
	private ChessmanData chemistryData ()
	{
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 1;
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.DidDie;
		data.components[1].name = "ChemistryResearch";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param["amount"] = "10";
		return data;
	}

	/// <summary>
	/// Miasma is a DidDie component with powerReduction 1 and poisonDamage 1, both passed as
	/// strings.
	/// </summary>
	private ChessmanData miasmaData ()
	{
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 1;
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.DidDie;
		data.components[1].name = "Miasma";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param["powerReduction"] = "1";
		data.components[1].param["poisonDamage"] = "1";
		return data;
	}

	/// <summary>
	/// Leader with 99 sp and maxSp and one ActionOnBattlefield component naming ImpFireball. Its
	/// param is a nested JSON string giving actionSP 1 and power 99, well above the 1 hp of every
	/// target unit in these cases.
	/// </summary>
	private ChessmanData leaderData ()
	{
		var data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.type = Chessman.ChessmanType.Leader;
		data.sp = 99;
		data.maxSp = 99;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnBattlefield";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["name"] = "ImpFireball";
		data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"99\"}";
		return data;
	}
}
