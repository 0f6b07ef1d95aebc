/*
 * Exercises the Shackle BattleStart component. It checks whether a shackled enemy is kept from
 * attacking, whether a distant enemy escapes the condition, and whether the disable is lifted when
 * either side's conditions and components are cleared. startTest waits for heroIdle and then runs
 * the shackle cases and the dispel cases in two groups, one after another, because each case calls
 * resetBattlefield and replaces the previous layout. Every chessman comes from getChessmanData,
 * which always gives hp 4 and sp 0 and adds a combat component, a Shackle component, both or
 * neither on request.
 */
using System.Collections;

public class TestShackle : GamePlayTestScript
{
	public override IEnumerator 	startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test shackle");

		yield return StartCoroutine(testShackle1());
		yield return StartCoroutine(testShackle2());
		yield return StartCoroutine(testShackle3());
		yield return StartCoroutine(testShackle4());
		yield return StartCoroutine(testShackle5());
		
		endTestCaseGroup();

		startTestCaseGroup("Test dispell");

		yield return StartCoroutine(testDispellShackle());
		yield return StartCoroutine(testDispellShackled());

		endTestCaseGroup();
	}

	/// <summary>
	/// The hero at (2,2) carries Shackle and has power 0. The dungeon attacker at (3,2) is adjacent
	/// with power 2, so any hit would leave c1 below its maxHp of 4.
	/// </summary>
	IEnumerator 	testShackle1()
	{
		UnityEngine.Vector3[] points = 
		{ 
			new UnityEngine.Vector3(2, 2),
			new UnityEngine.Vector3(3, 2),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = 	getChessmanData(0, null, true).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = 	getChessmanData(2, "AttackNearOne", false).toJson();

		resetBattlefield(startData);

		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		
		yield return pass("heroIdle");
		
		test(c1.hp, c1.maxHp, "Chessman 2 should not attack Chessman 1");

		yield return null;
	}

	/// <summary>
	/// The hero shackler sits in the corner at (0,0), with dungeon attackers beside it on both axes
	/// at (1,0) and (0,1). A second, powerless hero at (0,2) lies past the (0,1) attacker. The
	/// layout is set up and one frame is yielded.
	/// </summary>
	IEnumerator 	testShackle2()
	{
		UnityEngine.Vector3[] points = 
		{ 
			new UnityEngine.Vector3(0, 0),
			new UnityEngine.Vector3(1, 0),
			new UnityEngine.Vector3(0, 1),
			new UnityEngine.Vector3(0, 2),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[4];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = 	getChessmanData(0, null, true).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = 	getChessmanData(4, "AttackNearOne", false).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = 	getChessmanData(2, "AttackNearOne", false).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
		startData[3].customize = 	getChessmanData(0, null, false).toJson();
		
		resetBattlefield(startData);
		
		yield return null;
	}

	/// <summary>
	/// Two hero shacklers at (0,1) and (0,0) face an AttackNearOne unit at (0,2) and a
	/// PenetrationAttack unit with range 2 at (1,0). A separate hero and dungeon pair sits apart at
	/// (4,4) and (4,3).
	/// </summary>
	IEnumerator 	testShackle3()
	{
		UnityEngine.Vector3[] points = 
		{ 
			new UnityEngine.Vector3(0, 1),
			new UnityEngine.Vector3(0, 0),
			new UnityEngine.Vector3(0, 2),
			new UnityEngine.Vector3(1, 0),
			new UnityEngine.Vector3(4, 4),
			new UnityEngine.Vector3(4, 3),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = 	getChessmanData(0, null, true).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = 	getChessmanData(0, null, true).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = 	getChessmanData(4, "AttackNearOne", false).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = 	getChessmanData(2, "PenetrationAttack", false).toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Hero);
		startData[4].customize = 	getChessmanData(2, "AttackNearOne", false).toJson();
		startData[5] = new DungeonChessmanStartData("0", points[5], DCPlayer.Camp.Dungeon);
		startData[5].customize = 	getChessmanData(0, "AttackNearOne", false).toJson();
		
		resetBattlefield(startData);
		
		yield return null;
	}

	/// <summary>
	/// Same shackler pair as testShackle3, but both dungeon units use PenetrationAttack with range
	/// 2. A powerless hero at (3,0) lies on the row of the (1,0) attacker.
	/// </summary>
	IEnumerator 	testShackle4()
	{
		UnityEngine.Vector3[] points = 
		{ 
			new UnityEngine.Vector3(0, 1),
			new UnityEngine.Vector3(0, 0),
			new UnityEngine.Vector3(0, 2),
			new UnityEngine.Vector3(1, 0),
			new UnityEngine.Vector3(3, 0),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[5];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = 	getChessmanData(0, null, true).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = 	getChessmanData(0, null, true).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = 	getChessmanData(4, "PenetrationAttack", false).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = 	getChessmanData(2, "PenetrationAttack", false).toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Hero);
		startData[4].customize = 	getChessmanData(0, null, false).toJson();
		
		resetBattlefield(startData);
		
		yield return null;
	}

	/// <summary>
	/// The shackler at (2,2) and the dungeon unit at (0,0) are two cells apart on each axis. After
	/// the pass, getConditions&lt;IDisableCombat&gt; on c2 is expected to return null, meaning no
	/// combat-disabling condition was applied.
	/// </summary>
	IEnumerator 	testShackle5()
	{
		UnityEngine.Vector3[] points = 
		{ 
			new UnityEngine.Vector3(2, 2),
			new UnityEngine.Vector3(0, 0),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = 	getChessmanData(0, null, true).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = 	getChessmanData(0, null, false).toJson();
		
		resetBattlefield(startData);
		
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		
		yield return pass("heroIdle");
		
		test(c2.cm.getConditions<IDisableCombat>(), null, "Chessman 1 should not shackle Chessman 2 since it's too far");
	}
		
	/// <summary>
	/// The camps are swapped here. The Shackle holder is the dungeon unit at (2,2), and the hero
	/// attacker at (3,2) has power 4, which matches c1's hp of 4.
	/// </summary>
	IEnumerator 	testDispellShackle()
	{
		UnityEngine.Vector3[] points = 
		{ 
			new UnityEngine.Vector3(2, 2),
			new UnityEngine.Vector3(3, 2),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = 	getChessmanData(0, null, true).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = 	getChessmanData(4, "AttackNearOne", false).toJson();
		
		resetBattlefield(startData);
		
		yield return pass("heroIdle");

		// Two occupied points means both chessmen are still on the board after the pass.
		test(gm.bf.unitController.getNonEmptyPoints().Count, 2, "Shackle should work");

		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		// c1 was built with no combat name, so Shackle is its only component and index 0 of the
		// BattleStart lookup is the Shackle.
		Shackle shackle = c1.getComponents<IBattleStart>()[0] as Shackle;

		// A BattleStart event is built from the event center's default data and handed straight to
		// the Shackle. Its handler runs as a coroutine outside the normal turn flow, so the
		// condition on c2 can be checked right afterwards.
		System.Collections.Hashtable startParam = gm.eventCenter.defaultData(ChessmanComponent.Type.BattleStart);
		GPEvent fakeEvent = new GPEvent(ChessmanComponent.Type.BattleStart, gm, startParam);
		yield return StartCoroutine(shackle.onReceiveEvent(fakeEvent));

		test(c2.cm.combatDisabled(), true, "C2 should be shackled");

		// Clearing the shackler's own conditions and components is expected to lift the disable on
		// c2, so the effect is not meant to outlive its source.
		c1.cm.clearConditions();
		c1.clearComponents();

		test(c2.cm.combatDisabled(), false, "Shackled should be removed");
	}

	/// <summary>
	/// Same setup as testDispellShackle, but the dispel is applied to the shackled target instead
	/// of the source.
	/// </summary>
	IEnumerator 	testDispellShackled()
	{
		UnityEngine.Vector3[] points = 
		{ 
			new UnityEngine.Vector3(2, 2),
			new UnityEngine.Vector3(3, 2),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = 	getChessmanData(0, null, true).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = 	getChessmanData(4, "AttackNearOne", false).toJson();
		
		resetBattlefield(startData);
		
		yield return pass("heroIdle");

		test(gm.bf.unitController.getNonEmptyPoints().Count, 2, "Shackle should work");

		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		Shackle shackle = c1.getComponents<IBattleStart>()[0] as Shackle;
		
		System.Collections.Hashtable startParam = gm.eventCenter.defaultData(ChessmanComponent.Type.BattleStart);
		GPEvent fakeEvent = new GPEvent(ChessmanComponent.Type.BattleStart, gm, startParam);
		yield return StartCoroutine(shackle.onReceiveEvent(fakeEvent));
		
		test(c2.cm.combatDisabled(), true, "C2 should be shackled");
		
		// Clearing c2's own conditions and components should drop the disable, while c1 and its
		// Shackle are left in place.
		c2.cm.clearConditions();
		c2.clearComponents();
		
		test(c2.cm.combatDisabled(), false, "Shackled should be removed");

		// The Shackle then receives a BattleEnd event after its target has already been released.
		// This runs its end handling against a target that no longer has the shackle condition.
		System.Collections.Hashtable endParam = gm.eventCenter.defaultData(ChessmanComponent.Type.BattleEnd);
		GPEvent fakeEndEvent = new GPEvent(ChessmanComponent.Type.BattleEnd, gm, endParam);
		yield return StartCoroutine(shackle.onReceiveEvent(fakeEndEvent));
	}

	/// <summary>
	/// A null or empty combatName adds no combat component, and PenetrationAttack also gets range
	/// "2". The combat component is added before Shackle, and when neither is requested the
	/// components array is empty (length 0).
	/// </summary>
	ChessmanData	getChessmanData(float power, string combatName, bool hasShackle)
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = 4;
		data.maxHp = 4;
		data.sp = 0;

		System.Collections.Generic.List<ChessmanComponentData> components = new System.Collections.Generic.List<ChessmanComponentData>();

		if (string.IsNullOrEmpty(combatName) == false)
		{
			ChessmanComponentData attackComp = new ChessmanComponentData();
			attackComp.type = ChessmanComponent.Type.UnitCombat;
			attackComp.name = combatName;
			if (combatName == "PenetrationAttack")
			{
				attackComp.param = new System.Collections.Generic.Dictionary<string, string>();
				attackComp.param["range"] = "2";
			}
			components.Add(attackComp);
		}

		if (hasShackle)
		{
			ChessmanComponentData shackle = new ChessmanComponentData();
			shackle.type = ChessmanComponent.Type.BattleStart;
			shackle.name = "Shackle";
			components.Add(shackle);
		}

		data.components = components.ToArray();

		return data;
	}
}
