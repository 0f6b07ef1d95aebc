/*
 * Play-tests the KeelungHeal component, a BattleEnd effect with a healNum and a newHealNum value.
 * Each case builds a board and may hit a Hero unit tagged tag_rainy_keelung_lead_actor with a
 * leader fireball. It then passes to hero idle and counts, through getFullHpNumber, the units of
 * one camp whose hp equals maxHp. The expected counts show healNum damaged allies healed, or
 * newHealNum once the tagged unit is gone. They also show heals reaching the far corner and the
 * healer itself, and the Dungeon camp left unhealed. Damaged units are built at hp 1 of 99, so
 * only a heal can make them count as full.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class TestKeelungHeal : GamePlayTestScript
{
	public override System.Collections.IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		startTestCaseGroup("Base test");
		yield return StartCoroutine(testHealNum());
		yield return StartCoroutine(testNewHealNum());
		endTestCaseGroup();
		startTestCaseGroup("Healing target");
		yield return StartCoroutine(testHealRange());
		yield return StartCoroutine(testHealSelf());
		yield return StartCoroutine(testHealCamp());
		endTestCaseGroup();
	}

	/// <summary>
	/// The healer keeps its default 1 of 1 hp and already counts as full. The expected 2 is
	/// therefore the healer plus exactly one of the two damaged allies, matching healNum 1.
	/// </summary>
	IEnumerator testHealNum() {
		Vector3[] points = {
			new Vector3(2, 2), 
			new Vector3(1, 1), 
			new Vector3(2, 1) 
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = healData(1, 2).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData(1, 99).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(1, 99).toJson();
		resetBattlefield(startData);
		yield return pass("heroIdle");
		test(getFullHpNumber(DCPlayer.Camp.Hero), 2, "Should heal one target. ");
	}

	IEnumerator testNewHealNum() {
		Vector3[] points = {
			new Vector3(2, 2), 
			new Vector3(1, 1), 
			new Vector3(2, 1),
			new Vector3(4, 4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = healData(1, 2).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData(1, 99).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(1, 99).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
		startData[3].customize = targetData().toJson();
		resetBattlefield(startData);
		List<ChessmanData> leaderData = new List<ChessmanData>();
		leaderData.Add(this.leaderData());
		resetHeroHand(null, leaderData);
		// The tagged unit is hit before the pass so that newHealNum 2 applies. The expected 3 is
		// the healer plus both damaged allies, so the hit tagged unit must not be among the units
		// counted.
		yield return useLeaderSkillOn(0, points[3]);
		yield return pass("heroIdle");
		test(getFullHpNumber(DCPlayer.Camp.Hero), 3, "Should heal two targets");
	}

	/// <summary>
	/// A healer at (0,0) with healNum 2 faces damaged allies at (1,1) and at the far corner (4,4).
	/// A count of 3 means distance stopped neither heal.
	/// </summary>
	IEnumerator testHealRange() {
		Vector3[] points = {
			new Vector3(0, 0),
			new Vector3(4, 4),
			new Vector3(1, 1) 
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = healData(2, 2).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData(1, 99).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(1, 99).toJson();
		resetBattlefield(startData);
		yield return pass("heroIdle");
		test(getFullHpNumber(DCPlayer.Camp.Hero), 3, "Healing range should cover all map");
	}

	IEnumerator testHealSelf() {
		Vector3[] points = {
			new Vector3(2, 2) 
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// At hp 1 of 99 the healer is the only unit and is itself damaged, so the count is 0
		// before the pass and 1 only if it heals itself.
		startData[0].customize = healData(1, 1, 1, 99).toJson();
		resetBattlefield(startData);
		test(getFullHpNumber(DCPlayer.Camp.Hero), 0, "There isn't any full hp units");
		yield return pass("heroIdle");
		test(getFullHpNumber(DCPlayer.Camp.Hero), 1, "Should heal it self");
	}

	/// <summary>
	/// healNum 2 leaves the healer spare heals with no damaged ally to use them on. A Dungeon count
	/// of 0 shows that none went to the damaged enemy.
	/// </summary>
	IEnumerator testHealCamp() {
		Vector3[] points = {
			new Vector3(0, 0),
			new Vector3(4, 4),
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = healData(2, 2).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(1, 99).toJson();
		resetBattlefield(startData);
		yield return pass("heroIdle");
		test(getFullHpNumber(DCPlayer.Camp.Dungeon), 0, "Should not heal enemies");
	}

	/// <summary>
	/// Counts the units of one camp whose hp equals maxHp exactly, and returns 0 when
	/// getChessmanList gives null. The exact float comparison works here because every hp in these
	/// tests is a whole number. A unit healed only part way, say to 50 of 99, is not counted.
	/// </summary>
	private int getFullHpNumber(DCPlayer.Camp camp) {
		List<Chessman> chessmanList = gm.bf.unitController.getChessmanList(camp, UnitController.CapabilityFilterLevel.All);
		if (chessmanList == null) {
			return 0;
		}
		int count = 0;
		for (int i = 0; i < chessmanList.Count; i ++) {
			if (chessmanList[i].maxHp == chessmanList[i].hp) {
				count ++;
			}
		}
		return count;
	}




	/// <summary>
	/// Sets hp and maxHp separately so a unit can start damaged. With (1, 99) the unit counts as
	/// full only after a heal.
	/// </summary>
	private ChessmanData defaultData(float hp, float maxHp) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = hp;
		data.maxHp = maxHp;
		data.components = new ChessmanComponentData[1] {
			new ChessmanComponentData()
		};
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		return data;
	}

	/// <summary>
	/// The 1-hp tagged unit whose loss to the leader fireball is expected to switch the heal count
	/// from healNum to newHealNum.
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
	/// hp and maxHp default to 1, which makes the healer full and counted by getFullHpNumber unless
	/// a case passes other values. The two counts are stored as strings under healNum and
	/// newHealNum in the BattleEnd component.
	/// </summary>
	private ChessmanData healData(int healNum, int newHealNum, float hp = 1, float maxHp = 1) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = hp;
		data.maxHp = maxHp;
		data.components = new ChessmanComponentData[2] {
			new ChessmanComponentData(),
			new ChessmanComponentData()
		};
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1].type = ChessmanComponent.Type.BattleEnd;
		data.components[1].name = "KeelungHeal";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param["healNum"] = healNum.ToString();
		data.components[1].param["newHealNum"] = newHealNum.ToString();
		return data;
	}

	/// <summary>
	/// Same leader as in the firestorm tests: 99 sp and an ImpFireball action with actionSP 1 and
	/// power 99. It is used here only on the 1-hp tagged unit.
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
