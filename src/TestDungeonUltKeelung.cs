/*
 * Exercises the dungeon leader skill ImpDungeonUltKeelung, cast on the grid point (2, 2). The
 * first case rings that point with 16 dungeon units. It checks that each gets exactly one
 * ILateModifyDamage condition, and that a second cast leaves the count at one. The second case
 * puts a hero unit with SuperResonance at the centre and checks that only that unit is left after
 * the cast. Each case rebuilds the battlefield and the dungeon hand first, so neither depends on
 * what the other left behind.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TestDungeonUltKeelung : GamePlayTestScript
{
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Base test");
		yield return StartCoroutine(testTargets());
		yield return StartCoroutine(testWithResonance());
		endTestCaseGroup();
	}

	IEnumerator testTargets()
	{
		// The 16 points are the border of the 5 by 5 square from (0,0) to (4,4): five along y = 0,
		// four up x = 4, three back along y = 4, the corner (0,4), and three down x = 0. The
		// centre (2,2) stays empty.
		Vector3[] points = new Vector3[] {
			new Vector3(0, 0),
			new Vector3(1, 0), new Vector3(2, 0), new Vector3(3, 0), new Vector3(4, 0),
			new Vector3(4, 1), new Vector3(4, 2), new Vector3(4, 3), new Vector3(4, 4),
			new Vector3(3, 4), new Vector3(2, 4), new Vector3(1, 4),
			new Vector3(0, 4),
			new Vector3(0, 3), new Vector3(0, 2), new Vector3(0, 1)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		for(int i = 0; i < points.Length; i++)
		{
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			// Every ring unit gets 4 HP and only the MoveToBattlefield action, serialised into the
			// start data's customize field.
			startData[i].customize = this.defaultData(4).toJson();
		}
		resetBattlefield(startData);
		List<ChessmanData> leaderData = new List<ChessmanData>() {
			this.leaderData()
		};
		// The dungeon gets no hand chessmen, only the leader that carries the skill.
		resetDungeonHand(null, leaderData);

		yield return useDungeonSkillOn(0, new Vector3(2, 2), 0);
		for(int i = 0; i < points.Length; i++)
		{
			Chessman cm = gm.bf.unitController.getChessman(points[i]);
			test(cm.cm.getConditions<ILateModifyDamage>().Count, 1, "Should add conditions to allies");
		}

		// A second cast on the same point must still leave exactly one such condition on every
		// ring unit, so repeats merge instead of stacking.
		yield return useDungeonSkillOn(0, new Vector3(2, 2), 0);
		for(int i = 0; i < points.Length; i++)
		{
			Chessman cm = gm.bf.unitController.getChessman(points[i]);
			test(cm.cm.getConditions<ILateModifyDamage>().Count, 1, "Conditions should merge into one");
		}
	}

	IEnumerator testWithResonance()
	{
		// This is the same ring as in testTargets with (2,2) prepended, so index 0 is the centre
		// and indexes 1 to 16 are the ring.
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(0, 0),
			new Vector3(1, 0), new Vector3(2, 0), new Vector3(3, 0), new Vector3(4, 0),
			new Vector3(4, 1), new Vector3(4, 2), new Vector3(4, 3), new Vector3(4, 4),
			new Vector3(3, 4), new Vector3(2, 4), new Vector3(1, 4),
			new Vector3(0, 4),
			new Vector3(0, 3), new Vector3(0, 2), new Vector3(0, 1)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// The centre unit is on the hero camp with 1 HP. It has a SuperResonance reaction to
		// leader skills with power 99 and a RemoteAttack of range 4. That range covers every ring
		// point whether distance is counted per axis or summed, since the corners are at most 4
		// away.
		startData[0].customize = this.superResonanceData(99).toJson();
		for(int i = 1; i < points.Length; i++)
		{
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Dungeon);
			startData[i].customize = this.defaultData(4).toJson();
		}
		resetBattlefield(startData);
		List<ChessmanData> leaderData = new List<ChessmanData>() {
			this.leaderData()
		};
		resetDungeonHand(null, leaderData);

		// Each ring unit has 4 HP against 99 damage. If every one is hit, all 16 die and only the
		// centre unit remains, which gives the expected count of 1 under the All filter.
		yield return useDungeonSkillOn(0, new Vector3(2, 2), 0);
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 1, "All units got killed by resonance since adding protection runs after resonance");
	}

	ChessmanData defaultData(float hp)
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = hp;
		data.maxHp = hp;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";

		return data;
	}

	ChessmanData superResonanceData(float damage)
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = 1;
		data.maxHp = 1;
		data.components = new ChessmanComponentData[3];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.OnLeaderSkill;
		data.components[1].name = "SuperResonance";
		data.components[1].param = new Dictionary<string, string>() {
			{"power", damage.ToString()}
		};
		data.components[2] = new ChessmanComponentData();
		data.components[2].type = ChessmanComponent.Type.UnitCombat;
		data.components[2].name = "RemoteAttack";
		data.components[2].param = new Dictionary<string, string>() {
			{"range", "4"}
		};

		return data;
	}

	ChessmanData leaderData()
	{
		ChessmanData data = new ChessmanData();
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
		data.components[0].param = new Dictionary<string, string>() {
			{"name", "ImpDungeonUltKeelung"}
		};

		return data;
	}
}
