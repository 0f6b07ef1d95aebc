/*
 * Integration tests for a chessman that summons new units when it dies, with the summon range and
 * summon data given as component parameters. `startTest` waits for the hero-idle state and then
 * runs each scenario coroutine in sequence inside named test-case groups. Each scenario builds its
 * units from the data helpers at the bottom, places them with `resetBattlefield`, and either lets
 * a battle run until a named state passes or casts the leader's fireball on a point. After that it
 * asserts on hp values and unit counts.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class TestDescendant : GamePlayTestScript {
	public TestDescendant() {}
	
	/// <summary>
	/// Each scenario is awaited through `StartCoroutine` before the next begins, so no two
	/// scenarios share the battlefield at once. Each scenario calls `resetBattlefield` with its own
	/// start data, which makes it independent of what earlier groups left behind.
	/// </summary>
	public override IEnumerator startTest() {
		yield return waitForState("heroIdle");

		startTestCaseGroup("Base test");
		yield return StartCoroutine(testWhileHeroIdle());
		endTestCaseGroup();

		startTestCaseGroup("Test battle order");
		yield return StartCoroutine(testBattleOrder1());
		yield return StartCoroutine(testBattleOrder2());
		yield return StartCoroutine(testBattleOrder3());
		yield return StartCoroutine(testBattleOrder4());
		endTestCaseGroup();

		startTestCaseGroup("Test events");
		yield return StartCoroutine(testInsertingEventListener());
		yield return StartCoroutine(testDidEnterBattlefield());
		yield return StartCoroutine(testSummonFuneralSongs());
		endTestCaseGroup();

		startTestCaseGroup("Test many units");
		yield return StartCoroutine(testSummonTwice());
		endTestCaseGroup();

		startTestCaseGroup("Test summon data");
		yield return StartCoroutine(testRangeNear());
		yield return StartCoroutine(testRangeAll());
		endTestCaseGroup();
	}

	/// <summary>
	/// The hero-camp descendant has 1 hp and the fireball has power 99, so the cast kills it. `c0`
	/// keeps the dead unit, and `c0.hp` is expected to be 0. The point is then looked up again to
	/// find the summoned unit, which should be at full hp.
	/// </summary>
	IEnumerator testWhileHeroIdle() {
		var points = new Vector3[] {
			new Vector3(2f, 2f)
		};

		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = descendantChessman("Self", "[[\"1\"]]").toJson();

		resetBattlefield(startData);
		resetHeroHand(null, new List<ChessmanData>() { leaderData() });

		var c0 = gm.bf.unitController.getChessman(points[0]);

		yield return useLeaderSkillOn(0, points[0], 0);

		test(c0.hp, 0f, "C0 should be killed");

		c0 = gm.bf.unitController.getChessman(points[0]);
		test(c0.hp, c0.maxHp, "Should summon a descendant");
	}

	/// <summary>
	/// Dungeon units have power 99 and 1 hp, while the descendant has power 0, so any hit is lethal
	/// and the descendant itself kills nothing. The assertions require that, after the battle, no
	/// hero unit survives and both dungeon units remain.
	/// </summary>
	IEnumerator testBattleOrder1() {
		var points = new Vector3[] {
			Vector3.zero,
			new Vector3(2f, 2f),
			new Vector3(1f, 1f),
		};

		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData("RemoteAttack", 2).toJson();

		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = descendantChessman("Self", "[[\"1\"]]").toJson();

		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData("AttackNearOne", 1).toJson();

		resetBattlefield(startData);

		yield return pass("heroIdle");

		var chessmanList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All);
		test(chessmanList.Count, 0, "All Hero chesspieces should be killed since the order of descendant will be late");

		chessmanList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All);
		test(chessmanList.Count, 2, "All dungeon chesspiece should be alive");
	}

	/// <summary>
	/// Same layout as `testBattleOrder1`, except the unit at (1,1) is built with a null combat
	/// name. That gives it only `MoveToBattlefield` and power 0. Here one hero unit must survive
	/// and one dungeon unit must be gone.
	/// </summary>
	IEnumerator testBattleOrder2() {
		var points = new Vector3[] {
			Vector3.zero,
			new Vector3(2f, 2f),
			new Vector3(1f, 1f),
		};

		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData("RemoteAttack", 2).toJson();

		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = descendantChessman("Self", "[[\"1\"]]").toJson();

		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(null, 1).toJson();

		resetBattlefield(startData);

		yield return pass("heroIdle");

		var chessmanList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All);
		test(chessmanList.Count, 1, "Descendant should be alive");

		chessmanList = gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All);
		test(chessmanList.Count, 1, "Descendant should kill an enemy");
	}

	/// <summary>
	/// The descendant at (1,0) summons entry "6", and the `PenetrationAttack` unit at the origin
	/// has range 2. `c0` and `c3` are captured before the battle so their hp can be read after they
	/// die. The summoned unit at (1,0) must end at full hp, and one unit per camp must remain.
	/// </summary>
	IEnumerator testBattleOrder3() {
		var points = new Vector3[] {
			new Vector3(0f, 0f),
			new Vector3(1f, 0f),
			new Vector3(4f, 4f),
			new Vector3(4f, 3f),
		};

		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData("PenetrationAttack", 2).toJson();

		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = descendantChessman("Self", "[[\"6\"]]").toJson();

		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData("AttackNearOne", 1).toJson();

		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
		startData[3].customize = defaultData("AttackNearOne", 1).toJson();

		resetBattlefield(startData);
		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c3 = gm.bf.unitController.getChessman(points[3]);

		yield return pass("heroIdle");

		test(c0.hp, 0f, "C0 should be killed by D");
		var c1_1 = gm.bf.unitController.getChessman(points[1]);
		test(c1_1.hp, c1_1.maxHp, "C1_1 should not be hurted since C0 cannot attack again");
		test(c3.hp, 0f, "C3 should be killed by C");

		test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All).Count, 1, "There should be only a Hero chessman");
		test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon , UnitController.CapabilityFilterLevel.All).Count, 1, "There should be only a Dungeon chessman");
	}
	
	/// <summary>
	/// Identical to `testBattleOrder3` except the origin unit is created from id "6" with no
	/// customize data. The same five assertions must hold for it.
	/// </summary>
	IEnumerator testBattleOrder4() {
		var points = new Vector3[] {
			new Vector3(0f, 0f),
			new Vector3(1f, 0f),
			new Vector3(4f, 4f),
			new Vector3(4f, 3f),
		};

		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("6", points[0], DCPlayer.Camp.Dungeon);

		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = descendantChessman("Self", "[[\"6\"]]").toJson();

		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData("AttackNearOne", 1).toJson();

		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
		startData[3].customize = defaultData("AttackNearOne", 1).toJson();

		resetBattlefield(startData);
		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c3 = gm.bf.unitController.getChessman(points[3]);

		yield return pass("heroIdle");

		test(c0.hp, 0f, "C0 should be killed by D");
		var c1_1 = gm.bf.unitController.getChessman(points[1]);
		test(c1_1.hp, c1_1.maxHp, "C1_1 should not be hurted since C0 cannot attack again");
		test(c3.hp, 0f, "C3 should be killed by C");

		test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All).Count, 1, "There should be only a Hero chessman");
		test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.All).Count, 1, "There should be only a Dungeon chessman");
	}

	// Should not receive battle start event
	IEnumerator testInsertingEventListener () {
		// The dungeon unit has only a `BattleStart` `SneakAttack` with power 99. The descendant's
		// summon entry appends a JSON object after "1:" that gives the new unit its own
		// `BattleStart` `SneakAttack` component.
		var points = new Vector3[] {
			new Vector3(0f, 0f),
			new Vector3(4f, 4f),
		};

		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = sneakAttackData().toJson();

		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = descendantChessman("Self", "[[\"1:{\\\"components\\\": [{\\\"type\\\":\\\"BattleStart\\\",\\\"name\\\":\\\"SneakAttack\\\"}]}\"]]").toJson();

		resetBattlefield(startData);
		var c0 = gm.bf.unitController.getChessman(points[0]);

		// Stops right after the battle-start phase. The summoned unit is checked to exist at full
		// hp, and `c0` (1 hp) must still be at full hp. The final wait lets the battle finish
		// before the next scenario resets the field.
		yield return pass("endOfBattleStart");

		var c1 = gm.bf.unitController.getChessman(points[1]);
		test(c1.hp, c1.maxHp, "B should create C1");

		test(c0.hp, c0.maxHp, "C1 should not receive BattleStart event");

		yield return waitForState("heroIdle");
	}

	// Should not alert since which has been killed
	IEnumerator testDidEnterBattlefield () {
		var points = new Vector3[] {
			new Vector3(0f, 0f),
			new Vector3(1f, 1f),
		};

		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		// `alertData` gives the dungeon unit an `Alert` on entering the battlefield with percent
		// "100" and power "1".
		startData[0].customize = alertData().toJson();

		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		// The summoned unit carries a `DidEnterBattlefield` `Assault` and power 0. The fireball
		// kills the descendant, the summon enters, and its `Assault` must kill `c0`. The summoned
		// unit must stay at full hp, showing that the dead `c0` did not react to its entry.
		string summonData = "[[\"1:{\\\"components\\\":[{\\\"type\\\":\\\"DidEnterBattlefield\\\",\\\"name\\\":\\\"Assault\\\"}],\\\"power\\\":0}\"]]";
		startData[1].customize = descendantChessman("Self", summonData).toJson();

		resetBattlefield(startData);
		resetHeroHand(null, new List<ChessmanData>() { leaderData() });

		var c0 = gm.bf.unitController.getChessman(points[0]);

		yield return useLeaderSkillOn(0, points[1], 0);

		var c1 = gm.bf.unitController.getChessman(points[1]);

		test(c0.hp, 0f, "C0 should be killed by Assault");
		test(c1.hp, c1.maxHp, "Should not trigger Alert since C0 was dead");
	}

	// Should summon again since DidDie event of new unit will be triggered
	IEnumerator testSummonFuneralSongs () {
		var points = new Vector3[] {
			Vector3.zero,
			new Vector3(4f, 4f),
		};

		var startData = new DungeonChessmanStartData[points.Length];
		// The summoned unit gets a `DidDie` `FuneralSongs` component and power 0. The only effect
		// that can lower `c1`'s hp is therefore the summoned unit's `FuneralSongs` listener, so
		// the assertion checks that this listener runs.
		string summonData = "[[\"1:{\\\"components\\\":[{\\\"type\\\":\\\"DidDie\\\",\\\"name\\\":\\\"FuneralSongs\\\"}],\\\"power\\\":0}\"]]";

		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = descendantChessman("Self", summonData).toJson();

		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData("AttackNearOne", 1).toJson();

		resetBattlefield(startData);
		resetHeroHand(null, new List<ChessmanData>() { leaderData() });

		var c1 = gm.bf.unitController.getChessman(points[1]);

		yield return useLeaderSkillOn(0, points[0], 0);

		test(c1.hp < c1.maxHp, true, "Should trigger funeral songs since new event listener will be triggered");
	}

	/// <summary>
	/// The `PenetrationAttack` at the origin has range 4 and power 99, so it reaches both hero
	/// descendants on the same row at (2,0) and (3,0). Two hero units must exist after the battle,
	/// one summoned for each descendant.
	/// </summary>
	IEnumerator testSummonTwice () {
		var points = new Vector3[] {
			new Vector3(0f, 0f),
			new Vector3(2f, 0f),
			new Vector3(3f, 0f),
		};

		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData("PenetrationAttack", 4).toJson();

		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = descendantChessman("Self", "[[\"1\"]]").toJson();

		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = descendantChessman("Self", "[[\"1\"]]").toJson();

		resetBattlefield(startData);

		yield return pass("heroIdle");

		test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero, UnitController.CapabilityFilterLevel.All).Count, 2, "Should summon twice");
	}

	IEnumerator testRangeNear () {
		var points = new Vector3[] {
			Vector3.zero,
		};

		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		// Five summon entries, each "1", placed with range "Near" around the descendant at the
		// origin after the fireball kills it.
		string summonData = "[[\"1\"],[\"1\"],[\"1\"],[\"1\"],[\"1\"]]";
		startData[0].customize = descendantChessman("Near", summonData).toJson();

		resetBattlefield(startData);
		resetHeroHand(null, new List<ChessmanData>() { leaderData() });

		yield return useLeaderSkillOn(0, points[0], 0);

		// `tryGetChessman` returns whether a unit occupies the point. Only that bool is tested;
		// the out value is overwritten on each call and never read. The cells checked are the
		// origin and its neighbours at (1,0), (0,1) and (1,1).
		Chessman chessman = null;
		test(gm.bf.unitController.tryGetChessman(new Vector3(0f, 0f), out chessman), true, "Should summon on correct position");
		test(gm.bf.unitController.tryGetChessman(new Vector3(1f, 0f), out chessman), true, "Should summon on correct position");
		test(gm.bf.unitController.tryGetChessman(new Vector3(0f, 1f), out chessman), true, "Should summon on correct position");
		test(gm.bf.unitController.tryGetChessman(new Vector3(1f, 1f), out chessman), true, "Should summon on correct position");
	}

	/// <summary>
	/// Same five entries as `testRangeNear` but with range "All". The count is taken over every
	/// camp and must be exactly 5, so all five entries have to be placed.
	/// </summary>
	IEnumerator testRangeAll () {
		var points = new Vector3[] {
			Vector3.zero,
		};

		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		string summonData = "[[\"1\"],[\"1\"],[\"1\"],[\"1\"],[\"1\"]]";
		startData[0].customize = descendantChessman("All", summonData).toJson();

		resetBattlefield(startData);
		resetHeroHand(null, new List<ChessmanData>() { leaderData() });

		yield return useLeaderSkillOn(0, points[0], 0);

		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 5, "Should summon 5 units");
	}

	// Utilities

	ChessmanData defaultData (string combatName, int range) {
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 99f;
		data.hp = data.maxHp = 1f;

		if (string.IsNullOrEmpty(combatName)) {
			data.components = new ChessmanComponentData[1];
			data.components[0] = new ChessmanComponentData();
			data.components[0].type = ChessmanComponent.Type.ChessmanAction;
			data.components[0].name = "MoveToBattlefield";
			data.power = data.originalPower = 0;
		} else {
			data.components = new ChessmanComponentData[2];
			data.components[0] = new ChessmanComponentData();
			data.components[0].type = ChessmanComponent.Type.ChessmanAction;
			data.components[0].name = "MoveToBattlefield";
			data.components[1] = new ChessmanComponentData();
			data.components[1].type = ChessmanComponent.Type.UnitCombat;
			data.components[1].name = combatName;
			data.components[1].param = new Dictionary<string, string>();
			data.components[1].param["range"] = range.ToString();
		}

		return data;
	}

	/// <summary>
	/// Builds a 1-hp, 0-power unit whose `DidDie` component named "Descendant" receives the range
	/// mode ("Self", "Near" or "All" in these tests) and the summon data string unchanged.
	/// `summonData` is a JSON array of string arrays. Each entry starts with a chessman id and may
	/// append ":" plus a JSON object that overrides fields such as components or power.
	/// </summary>
	ChessmanData descendantChessman (string range, string summonData) {
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0f;
		data.hp = data.maxHp = 1f;

		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.DidDie;
		data.components[1].name = "Descendant";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param["range"] = range;
		data.components[1].param["summonData"] = summonData;
		
		return data;
	}

	/// <summary>
	/// Unlike the other unit helpers, this one has no `MoveToBattlefield` action. Its only
	/// component is a `BattleStart` `SneakAttack` with power "99", which exceeds the 1 hp of every
	/// unit these helpers build.
	/// </summary>
	ChessmanData sneakAttackData () {
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0f;
		data.hp = data.maxHp = 1f;

		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.BattleStart;
		data.components[0].name = "SneakAttack";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["power"] = "99";
		
		return data;
	}

	/// <summary>
	/// Combines `MoveToBattlefield`, an `AttackNearOne` with no range parameter, and a
	/// `DidEnterBattlefield` `Alert` whose "percent" and "power" are stored as strings.
	/// </summary>
	ChessmanData alertData () {
		var data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 99f;
		data.hp = data.maxHp = 1f;

		data.components = new ChessmanComponentData[3];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.UnitCombat;
		data.components[1].name = "AttackNearOne";
		data.components[2] = new ChessmanComponentData();
		data.components[2].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[2].name = "Alert";
		data.components[2].param = new Dictionary<string, string>();
		data.components[2].param["percent"] = "100";
		data.components[2].param["power"] = "1";
		
		return data;
	}

	/// <summary>
	/// Builds the hand leader used by `useLeaderSkillOn`. Its single `ActionOnPoint` casts
	/// `ImpFireball` with the nested JSON parameters "actionSP" 1 and "power" 99. Power 99 is
	/// enough to kill any 1-hp unit, and 99 sp covers the one cast each scenario makes.
	/// </summary>
	ChessmanData leaderData() {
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
		data.components[0].param["name"] = "ImpFireball";
		data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"99\"}";

		return data;
	}
}
