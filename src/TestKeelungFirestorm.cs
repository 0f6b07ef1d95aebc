/*
 * Play-tests the KeelungFirestorm component, a BattleEnd effect that the tests expect to deal
 * minPower to maxPower damage at first. Once a unit tagged tag_rainy_keelung_lead_actor has left
 * the battlefield, they expect newMinPower to newMaxPower instead. Both cases set min equal to max
 * so that the damage is a fixed number. Both hit the tagged Hero unit with a leader fireball and
 * read the hp of a 99-hp Dungeon unit after pass. testLeaveEvent puts the firestorm on the board
 * from the start and checks damage before and after the tagged unit is hit, while testGraveyard
 * hits the tagged unit first and only then plays the firestorm from hand.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class TestKeelungFirestorm : GamePlayTestScript
{
	public override System.Collections.IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		startTestCaseGroup("Base testing");
		yield return StartCoroutine(testLeaveEvent());
		yield return StartCoroutine(testGraveyard());
		endTestCaseGroup();
	}

	/// <summary>
	/// Worked numbers: the Dungeon target starts at 99 and the first pass is expected to leave 98
	/// (damage1 = 1). Then the 99-power fireball is used on the 1-hp tagged unit at (1,0), and the
	/// next pass is expected to take the target from 98 to 95 (damage2 = 3).
	/// </summary>
	IEnumerator testLeaveEvent() {
		float damage1 = 1;
		float damage2 = 3; 
		Vector3[] points = {
			Vector3.zero,
			new Vector3(1, 0),
			new Vector3(2, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = firestormData(damage1, damage1, damage2, damage2).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = targetData().toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(99).toJson();
		resetBattlefield(startData);
		List<ChessmanData> leaderData = new List<ChessmanData>();
		leaderData.Add(this.leaderData());
		resetHeroHand(null, leaderData);
		Chessman target = gm.bf.unitController.getChessman(points[2]);
		float lastHp = target.hp;
		yield return pass("heroIdle");
		test(target.hp, lastHp - damage1, "Should take normal damage if target is alive");

		// Re-reading hp here makes the second assert measure only the damage of the second pass.
		lastHp = target.hp;
		yield return useLeaderSkillOn(0, points[1]);
		yield return pass("heroIdle");
		test(target.hp, lastHp - damage2, "Should take damage2 if target leaved the battlefield");
	}

	IEnumerator testGraveyard() {
		float damage1 = 1;
		float damage2 = 3; 
		Vector3[] points = {
			new Vector3(1, 0),
			new Vector3(2, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = targetData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(99).toJson();
		resetBattlefield(startData);
		List<ChessmanData> handData = new List<ChessmanData>();
		handData.Add(firestormData(damage1, damage1, damage2, damage2));
		List<ChessmanData> leaderData = new List<ChessmanData>();
		leaderData.Add(this.leaderData());
		resetHeroHand(handData, leaderData);
		yield return heroDrawFullHand();
		Chessman target = gm.bf.unitController.getChessman(points[1]);
		// The leader skill hits the tagged unit before the firestorm is played. The firestorm is
		// therefore expected to use damage2 from its first pass: 99 - 3 = 96.
		yield return useLeaderSkillOn(0, points[0]);
		yield return playHandChessmanOn(0, Vector3.zero);
		yield return pass("heroIdle");
		test(target.hp, target.maxHp - damage2, "C1 should take damage2 if target was in graveyard");
	}


	private ChessmanData defaultData(float hp) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = hp;
		data.components = new ChessmanComponentData[1] {
			new ChessmanComponentData()
		};
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		return data;
	}

	/// <summary>
	/// Builds the 1-hp Unit with the tag the firestorm depends on; a single 99-power fireball takes
	/// it below zero.
	/// </summary>
	private ChessmanData targetData() {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 1;
		data.tag = new string[] {
			"tag_rainy_keelung_lead_actor"
		};
		data.components = new ChessmanComponentData[1] {
			new ChessmanComponentData()
		};
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		return data;
	}

	/// <summary>
	/// min and max give the range before the tagged unit leaves, and newMin and newMax the range
	/// after. All four are stored as strings in the BattleEnd component's param dictionary.
	/// </summary>
	private ChessmanData firestormData(float min, float max, float newMin, float newMax) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 1;
		data.components = new ChessmanComponentData[2] {
			new ChessmanComponentData(),
			new ChessmanComponentData()
		};
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1].type = ChessmanComponent.Type.BattleEnd;
		data.components[1].name = "KeelungFirestorm";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param["minPower"] = min.ToString();
		data.components[1].param["maxPower"] = max.ToString();
		data.components[1].param["newMinPower"] = newMin.ToString();
		data.components[1].param["newMaxPower"] = newMax.ToString();
		return data;
	}

	/// <summary>
	/// Builds a Leader with 99 sp whose ActionOnBattlefield action runs ImpFireball with the JSON
	/// parameters actionSP 1 and power 99.
	/// </summary>
	private ChessmanData leaderData() {
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.type = Chessman.ChessmanType.Leader;
		data.sp = 99;
		data.maxSp = 99;
		data.components = new ChessmanComponentData[1] {
			new ChessmanComponentData()
		};
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnBattlefield";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["name"] = "ImpFireball";
		data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"99\"}";
		return data;
	}
}
