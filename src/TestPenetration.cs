/*
 * Scripted gameplay tests for a penetrating attack component, run as one Unity coroutine chain.
 * startTest waits for "heroIdle", then runs each case group in turn, yielding on each nested
 * coroutine so cases never overlap. Each case builds an array of DungeonChessmanStartData from
 * defaultData or punchingData, passes it to resetBattlefield, yields pass("heroIdle"), and then
 * compares chessman hp or counts with test. Both builders give power 2 and hp 20, so the expected
 * values in the assertions are small multiples of 2 subtracted from 20.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestPenetration : GamePlayTestScript
{
	public override IEnumerator startTest ()
	{
		// Waits for the first idle state before any battlefield reset, so the first case starts
		// from a settled game.
		yield return waitForState("heroIdle");

		startTestCaseGroup("Lightning Effect Test");
		yield return StartCoroutine(lightningEffectTest());
		endTestCaseGroup();

        startTestCaseGroup("Dead Flow Test 1");
        yield return StartCoroutine(deadFlowTest1());
        endTestCaseGroup();

        startTestCaseGroup("Attack Area Test 1");
        // Every parameterised case runs once with effect "hit" and once with "lightning". Both
        // runs share one group.
        yield return StartCoroutine( attackAreaTest1("hit") );
        yield return StartCoroutine(attackAreaTest1("lightning"));
        endTestCaseGroup();

        startTestCaseGroup("Counter Test 1");
        yield return StartCoroutine( counterTest1("hit") );
        yield return StartCoroutine(counterTest1("lightning"));
        endTestCaseGroup();

        startTestCaseGroup("Counter Test 2");
        yield return StartCoroutine(counterTest2("hit"));
        yield return StartCoroutine(counterTest2("lightning"));
        endTestCaseGroup();

        startTestCaseGroup("Counter Test 3");
        yield return StartCoroutine(counterTest3("hit"));
        yield return StartCoroutine(counterTest3("lightning"));
        endTestCaseGroup();
    }

	/// <summary>
	/// Puts a lightning hero at (2,2) and one punching enemy two cells away: right, up, left, then
	/// down. It makes no assertions, so a case counts as passed if each setup reaches "heroIdle".
	/// </summary>
	IEnumerator lightningEffectTest()
    {
        Vector3 p1 = new Vector3(2,2);
        Vector3 p2 = new Vector3(4,2);
        DungeonChessmanStartData[] data = lightningEffectTestData(p1,p2);
        resetBattlefield(data);
        yield return pass("heroIdle");

        p2 = new Vector3(2, 4);
        data = lightningEffectTestData(p1, p2);
        resetBattlefield(data);
        yield return pass("heroIdle");

        p2 = new Vector3(0, 2);
        data = lightningEffectTestData(p1, p2);
        resetBattlefield(data);
        yield return pass("heroIdle");

        p2 = new Vector3(2, 0);
        data = lightningEffectTestData(p1, p2);
        resetBattlefield(data);
        yield return pass("heroIdle");
    }

    /// <summary>
    /// Uses the layout hero (2,2), enemies (3,2) and (4,2), hero (4,4), enemy (3,4). Enemies have 2
    /// hp and heroes have power 2, so any single hit is lethal.
    /// </summary>
    IEnumerator deadFlowTest1()
    {
        Vector3[] points = new Vector3[]
        {
            new Vector3(2,2),new Vector3(3,2),new Vector3(4,2),
            new Vector3(4,4),new Vector3(3,4)
        };

        DungeonChessmanStartData[] data = deadTest1Data(points);
        resetBattlefield(data);
        yield return pass("heroIdle");
        // The expected count of 2 equals the number of Hero-camp entries in deadTest1Data. The
        // test expects no Dungeon chessman to remain in this filtered list.
        test(GamePlayManager.instance.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 2, "Should kill all enemies");
    }

	/// <summary>
	/// Places a non-countering hero at x=0 and four passive enemies at x=1..4 on one row, all
	/// inside the hero's range of 4. It checks that the attack passes through every enemy instead
	/// of stopping at the first.
	/// </summary>
	IEnumerator attackAreaTest1(string effect)
    {
        Vector3 p0 = new Vector3(0, 0);
        Vector3 p1 = new Vector3(1, 0);
        Vector3 p2 = new Vector3(2, 0);
        Vector3 p3 = new Vector3(3, 0);
        Vector3 p4 = new Vector3(4, 0);

        DungeonChessmanStartData[] data = attackAreaTest1Data(effect, p0,p1,p2,p3,p4);
        resetBattlefield(data);

        // Chessman references are taken right after the reset and read after the turn, so the hp
        // checks see the state at the end of that turn.
        Chessman c0 = gm.bf.unitController.getChessman(p0);
        Chessman c1 = gm.bf.unitController.getChessman(p1);
        Chessman c2 = gm.bf.unitController.getChessman(p2);
        Chessman c3 = gm.bf.unitController.getChessman(p3);
        Chessman c4 = gm.bf.unitController.getChessman(p4);

        yield return pass("heroIdle");
        // With power 2 and maxHp 20, each enemy should end at 18.
        test(c1.hp == c1.maxHp - c0.power, true, "Chessman 0 doesn't hit Chessman 1");
        test(c2.hp == c2.maxHp - c0.power, true, "Chessman 0 doesn't hit Chessman 2");
        test(c3.hp == c3.maxHp - c0.power, true, "Chessman 0 doesn't hit Chessman 3");
        test(c4.hp == c4.maxHp - c0.power, true, "Chessman 0 doesn't hit Chessman 4");
        yield return null;
    }

    /// <summary>
    /// Places the hero at x=0 and the enemy at x=4, a distance of 4. The enemy's range is cut to 2
    /// in counterTest1Data, so its StrikeBack must not reach the hero. The hero should stay at 20
    /// and the enemy should drop to 18.
    /// </summary>
    IEnumerator counterTest1(string effect)
    {
        Vector3 p1 = new Vector3(0, 1);
        Vector3 p2 = new Vector3(4, 1);
        DungeonChessmanStartData[] data = counterTest1Data(effect, p1, p2);
        resetBattlefield(data);
        Chessman c1 = gm.bf.unitController.getChessman(p1);
        Chessman c2 = gm.bf.unitController.getChessman(p2);

        yield return pass("heroIdle");

        test(c1.hp == c1.maxHp, true, $"Chessman 1 should be full hp. current hp: {c1.hp}/{c1.maxHp}");
        test(c2.hp == c2.maxHp - c1.power, true, $"Chessman 1 should attack Chessman 2. Chessman 2 hp: {c2.hp}/{c2.maxHp}");
        yield return null;


    }

    /// <summary>
    /// Reuses counterTest1Data at a distance of 2, which is within both ranges. Each side should
    /// take two hits of power 2, so both end at 16.
    /// </summary>
    IEnumerator counterTest2(string effect)
    {
        Vector3 p1 = new Vector3(0, 2);
        Vector3 p2 = new Vector3(2, 2);
        DungeonChessmanStartData[] data = counterTest1Data(effect, p1, p2);
        resetBattlefield(data);
        Chessman c1 = gm.bf.unitController.getChessman(p1);
        Chessman c2 = gm.bf.unitController.getChessman(p2);

        yield return pass("heroIdle");

        test(c2.hp == c2.maxHp - c1.power*2, true, $"[Effect {effect}] Chessman 1 should hit Chessman 2");
        test(c1.hp == c1.maxHp - c2.power*2, true, $"[Effect {effect}] Chessman 2 should counter attack Chessman 1");
        yield return null;
    }

    /// <summary>
    /// Places heroes at x=0 (penetrating, countering) and x=1 (passive), and enemies at x=3 and x=4
    /// (both penetrating, countering). Each enemy's attack passes through both heroes.
    /// </summary>
    IEnumerator counterTest3(string effect)
    {
        Vector3 p0 = new Vector3(0, 3);
        Vector3 p1 = new Vector3(1, 3);
        Vector3 p2 = new Vector3(3, 3);
        Vector3 p3 = new Vector3(4, 3);
        DungeonChessmanStartData[] data = counterTest3Data(effect, p0, p1, p2, p3);
        resetBattlefield(data);
        Chessman c0 = gm.bf.unitController.getChessman(p0);
        Chessman c1 = gm.bf.unitController.getChessman(p1);
        Chessman c2 = gm.bf.unitController.getChessman(p2);
        Chessman c3 = gm.bf.unitController.getChessman(p3);

        yield return pass("heroIdle");

        // Worked numbers: 20 - 2*2 - 2*2 = 12 for each hero.
        test(c0.hp == c0.maxHp - c2.power*2-c3.power*2, true, $"[Effect {effect}] Chessman 0 should be attacked by Chessman 2 and Chessman 3 twice");
        test(c1.hp == c1.maxHp - c2.power * 2 - c3.power * 2, true, $"[Effect {effect}] Chessman 1 should be attacked by Chessman 2 and Chessman 3 twice");
        // Worked numbers: 20 - 2*3 = 14 for each enemy. Hero 0 hits each enemy once by penetration
        // and counters twice.
        test(c2.hp == c2.maxHp - c0.power*3, true, $"[Effect {effect}] Chessman 2 should be attacked by Chessman 0 once and be counter attacked by Chessman 0 twice");
        test(c3.hp == c3.maxHp - c0.power*3, true, $"[Effect {effect}] Chessman 3 should be attacked by Chessman 0 once and be counter attacked by Chessman 0 twice");

        yield return null;
    }

	/// <summary>
	/// Builds the hero with "lightning" and StrikeBack, and the enemy with no components, so only
	/// the hero can attack.
	/// </summary>
	private DungeonChessmanStartData[] lightningEffectTestData(Vector3 p1, Vector3 p2)
    {
		DungeonChessmanStartData[] data = new DungeonChessmanStartData[2];
        data[0] = new DungeonChessmanStartData("0", p1, DCPlayer.Camp.Hero);
        data[0].customize = defaultData("lightning",true).toJson();
        data[1] = new DungeonChessmanStartData("0", p2, DCPlayer.Camp.Dungeon);
        data[1].customize = punchingData().toJson();
        return data;
    }

    /// <summary>
    /// Expects exactly five points, because it writes indices 0 through 4. Fewer points throw
    /// IndexOutOfRangeException, and extra points leave null entries.
    /// </summary>
    private DungeonChessmanStartData[] deadTest1Data(Vector3[] points)
    {
        ChessmanData heroData = defaultData("hit", true);
        ChessmanData enemyData = punchingData();
        // Set before any toJson call, so all three enemy entries serialise 2 hp. The one enemyData
        // object is shared, so every serialisation sees the same values.
        enemyData.hp = enemyData.maxHp = 2;
        DungeonChessmanStartData[] data = new DungeonChessmanStartData[points.Length];
        data[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
        data[0].customize = heroData.toJson();
        data[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
        data[1].customize = enemyData.toJson();
        data[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
        data[2].customize = enemyData.toJson();
        data[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
        data[3].customize = heroData.toJson();
        data[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
        data[4].customize = enemyData.toJson();

        return data;
    }

    /// <summary>
    /// Only the hero gets a component. It is built with counter false, so it has no StrikeBack
    /// condition.
    /// </summary>
    private DungeonChessmanStartData[] attackAreaTest1Data(string effect, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
    {
        DungeonChessmanStartData[] data = new DungeonChessmanStartData[5];
        data[0] = new DungeonChessmanStartData("0", p0, DCPlayer.Camp.Hero);
        data[0].customize = defaultData(effect,false).toJson();
        data[1] = new DungeonChessmanStartData("0", p1, DCPlayer.Camp.Dungeon);
        data[1].customize = punchingData().toJson();
        data[2] = new DungeonChessmanStartData("0", p2, DCPlayer.Camp.Dungeon);
        data[2].customize = punchingData().toJson();
        data[3] = new DungeonChessmanStartData("0", p3, DCPlayer.Camp.Dungeon);
        data[3].customize = punchingData().toJson();
        data[4] = new DungeonChessmanStartData("0", p4, DCPlayer.Camp.Dungeon);
        data[4].customize = punchingData().toJson();
        return data;
    }

    /// <summary>
    /// Both sides come from defaultData with StrikeBack. Only the Dungeon chessman's range is
    /// changed to 2.
    /// </summary>
    private DungeonChessmanStartData[] counterTest1Data(string effect, Vector3 p1, Vector3 p2)
    {
        DungeonChessmanStartData[] data = new DungeonChessmanStartData[2];
        data[0] = new DungeonChessmanStartData("0", p1, DCPlayer.Camp.Hero);
        data[0].customize = defaultData(effect).toJson();
        data[1] = new DungeonChessmanStartData("0", p2, DCPlayer.Camp.Dungeon);
        // A separate defaultData call gives a new object, so changing its range does not alter the
        // hero's JSON, which was already serialised above.
        ChessmanData customData = defaultData(effect);
        customData.components[0].param["range"] = "2";
        data[1].customize = customData.toJson();
        return data;
    }

    /// <summary>
    /// p3 is declared as Vector2, so the z value of the Vector3 argument is dropped. The callers
    /// always pass z = 0.
    /// </summary>
    private DungeonChessmanStartData[] counterTest3Data(string effect, Vector3 p0, Vector3 p1, Vector3 p2, Vector2 p3)
    {
        DungeonChessmanStartData[] data = new DungeonChessmanStartData[4];
        data[0] = new DungeonChessmanStartData("0", p0, DCPlayer.Camp.Hero);
        data[0].customize = defaultData(effect,true).toJson();
        data[1] = new DungeonChessmanStartData("0", p1, DCPlayer.Camp.Hero);
        data[1].customize = punchingData().toJson();
        data[2] = new DungeonChessmanStartData("0", p2, DCPlayer.Camp.Dungeon);
        data[2].customize = defaultData(effect).toJson();
        data[3] = new DungeonChessmanStartData("0", p3, DCPlayer.Camp.Dungeon);
        data[3].customize = defaultData(effect).toJson();
		return data;
    }

    /// <summary>
    /// Builds a chessman with a single UnitCombat component named "PenetrationAttack". Its param
    /// dictionary carries the effect and a range of "4". The StrikeBack condition is added only
    /// when counter is true; otherwise conditions are left unset.
    /// </summary>
    private ChessmanData defaultData(string effect = "hit", bool counter = true)
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 2;
        data.hp = data.maxHp = 20;
        data.sp = data.maxSp = 0;
        data.components = new ChessmanComponentData[1];
        data.components[0] = new ChessmanComponentData();
        data.components[0].type = ChessmanComponent.Type.UnitCombat;
        data.components[0].name = "PenetrationAttack";
        data.components[0].param = new Dictionary<string, string>();
        data.components[0].param["effect"] = effect;
        // The range is stored as a string, and callers may overwrite it after building, as
        // counterTest1Data does.
        data.components[0].param["range"] = "4";
        if (counter)
        {
            data.conditions = new ConditionData[1];
            data.conditions[0] = new ConditionData();
            data.conditions[0].name = "StrikeBack";
        }
        return data;
    }

    /// <summary>
    /// Has the same stats as defaultData but no components or conditions, so the chessman only
    /// receives damage and never attacks or counters.
    /// </summary>
    private ChessmanData punchingData()
    {
        ChessmanData data = new ChessmanData();
        data.id = "0";
        data.atlas = "chessman atlas 0";
        data.sprite = "chessman 0";
        data.power = data.originalPower = 2;
        data.hp = data.maxHp = 20;
        data.sp = data.maxSp = 0;
        return data;
    }
}
