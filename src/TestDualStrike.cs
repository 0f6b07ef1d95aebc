/*
 * Exercises the DualStrike and DualStrikeOneTurn conditions through a fixed series of scenarios.
 * startTest waits for the heroIdle state and then runs each scenario as a coroutine inside its own
 * named test case group, one after another. Each scenario rebuilds the board with resetBattlefield
 * from an array of DungeonChessmanStartData, each carrying a ChessmanData serialized with toJson
 * as its customize payload. It then checks condition counts, unit counts or hp with test, mostly
 * after a pass to heroIdle. The builders layer on one another: defaultData sets base stats, and
 * the three test builders add the same PenetrationAttack component plus one named condition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using TestCase = GamePlayTestScript.TestCase;

public class TestDualStrike : GamePlayTestScript
{
	/// <summary>
	/// Groups run strictly in order because each yield waits for the started coroutine to finish.
	/// The two strike back scenarios share one group, so their results are reported together.
	/// </summary>
	public override IEnumerator startTest()
	{
        // Wait for heroIdle to intialize testcase
        yield return waitForState("heroIdle");

        startTestCaseGroup("Test merge");
        yield return StartCoroutine(testMerge());
        endTestCaseGroup();

		startTestCaseGroup("Test dual strike");
		yield return StartCoroutine(testDualStrike1());
		endTestCaseGroup ();
		
		startTestCaseGroup("test dual strike one turn");
		yield return StartCoroutine(testDualStrike2());
		endTestCaseGroup();

		startTestCaseGroup("test dual vs strike back");
		yield return StartCoroutine(testStrikeBack1());
		yield return StartCoroutine(testStrikeBack2());
		endTestCaseGroup();
	}

    /// <summary>
    /// Checks how conditions implementing ICanCombatAgain stack on one hero unit at (2, 2). The
    /// unit already carries DualStrike from testData, so adding another DualStrike must leave the
    /// count at 1. Adding DualStrikeOneTurn twice must add only one entry, giving 2. After the pass
    /// to heroIdle, the one turn entry is expected to be gone, so the count drops back to 1.
    /// </summary>
    IEnumerator testMerge()
    {
        // 創建自訂 DL
        Vector3 c0V = new Vector3(2, 2);
        // Only the hero unit is placed, so the checks concern its conditions alone.
        DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
        startData[0] = new DungeonChessmanStartData("0", c0V, DCPlayer.Camp.Hero);
        startData[0].customize = testData(1, 1, 1).toJson();
        resetBattlefield(startData);

        // The lookup uses the same position as the start data, so c0V must match what
        // resetBattlefield placed.
        Chessman c0 = gm.bf.unitController.getChessman(c0V);
        c0.cm.addCondition(dualStrikeConditionData());
        test(c0.cm.getConditions<ICanCombatAgain>().Count, 1, "Should merge into one");

        c0.cm.addCondition(oneTurnConditionData());
        c0.cm.addCondition(oneTurnConditionData());
        test(c0.cm.getConditions<ICanCombatAgain>().Count, 2, "One turn conditions should merge into one");

        yield return pass("heroIdle");
        test(c0.cm.getConditions<ICanCombatAgain>().Count, 1, "One turn conditions should be removed");
    }

	// Permanent effect
	IEnumerator testDualStrike1()
	{
		// The hero is at the centre and the four Dungeon units sit on the four cells next to it.
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 2),
			new Vector3(2, 3),
			new Vector3(2, 1),
			new Vector3(1, 2)
		};
		
		// The hero has power 2, permanent DualStrike and a PenetrationAttack of range 4, while
		// each enemy has power 0 and 1 hp. Four enemies are placed, so the expected counts are 4 -
		// 2 = 2 left after the first turn and 0 after the second, showing that the effect carries
		// into the next turn.
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero); // high power unit
		startData[0].customize = testData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon); // enemy
		startData[1].customize = defaultData(0, 1, 1).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(0, 1, 1).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = defaultData(0, 1, 1).toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
		startData[4].customize = defaultData(0, 1, 1).toJson();
		resetBattlefield(startData);

		yield return pass("heroIdle");
		// The count comes from getChessmanList for the Dungeon camp with
		// CapabilityFilterLevel.ImmuneLeaderSkill, the same call used for every unit count in this
		// file.
		test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 2, "Should kill two enemies");
		
		yield return pass("heroIdle");
		test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 0, "Should kill all enemies");
	}

	// One turn effect
	IEnumerator testDualStrike2()
	{
		// Same five cell layout as testDualStrike1, so the two scenarios differ only in the hero's
		// condition.
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 2),
			new Vector3(2, 3),
			new Vector3(2, 1),
			new Vector3(1, 2)
		};
		
		// With DualStrikeOneTurn, the first turn is still expected to take the Dungeon count from
		// 4 to 2. The second turn takes it only from 2 to 1, because the extra attack has lapsed.
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero); // high power unit
		startData[0].customize = oneTurnTestData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon); // enemy
		startData[1].customize = defaultData(0, 1, 1).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = defaultData(0, 1, 1).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = defaultData(0, 1, 1).toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
		startData[4].customize = defaultData(0, 1, 1).toJson();
		resetBattlefield(startData);
		
		yield return pass("heroIdle");
		test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 2, "Should kill two enemies");
		
		yield return pass("heroIdle");
		test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon, UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 1, "No dual strike in next turn");
	}

	// Strike back effect (power: 1, chessman0 vs chessman 1, 2)
	IEnumerator testStrikeBack1()
	{
		// The three units stand in a row along y = 2, with the hero at x 2 and enemies at x 3 and
		// x 4, all within PenetrationAttack range 4.
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 2),
			new Vector3(4, 2)
		};
		
		// The hero has power 1, 2 hp and DualStrikeOneTurn, and both enemies have power 1, 2 hp
		// and StrikeBack. Two strike backs at power 1 take the hero's 2 hp to 0, so the list call
		// with no camp argument is expected to hold 2 chessmen. Each enemy is expected at maxHp -
		// 1, meaning only the first attack landed.
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = oneTurnTestData(1, 2, 2).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = strikeBackTestData(1, 2, 2).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = strikeBackTestData(1, 2, 2).toJson();
		resetBattlefield(startData);

		// References are taken before the pass so the hp checks read the same chessmen after
		// combat.
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		Chessman c2 = gm.bf.unitController.getChessman(points[2]);
		yield return pass("heroIdle");
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.ImmuneLeaderSkill).Count, 2, "Chessman 0 should be killed by strike back");
		test(c1.hp, c1.maxHp - 1, "Chessman 0 should not trigger the second attack");
		test(c2.hp, c2.maxHp - 1, "Chessman 0 should not trigger the second attack");
	}

	// Strike back effect (power: 2, chessman0 vs chessman 1, 2)
	IEnumerator testStrikeBack2()
	{
		// Same row layout as testStrikeBack1, but with stats changed so that the hero's second
		// attack happens.
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 2),
			new Vector3(4, 2)
		};
		
		// The hero now has 5 hp, which is more than the 2 damage from the strike backs of both
		// enemies. The enemies have 3 hp, so they survive two hits of power 1 and are each
		// expected at maxHp - 2, one point per attack.
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = oneTurnTestData(1, 5, 5).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = strikeBackTestData(1, 3, 3).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = strikeBackTestData(1, 3, 3).toJson();
		resetBattlefield(startData);
		
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		Chessman c2 = gm.bf.unitController.getChessman(points[2]);
		yield return pass("heroIdle");
		test(c1.hp, c1.maxHp - 2, "Chessman 0 should trigger the second attack");
		test(c2.hp, c2.maxHp - 2, "Chessman 0 should trigger the second attack");
	}
	
	/// <summary>
	/// Base unit shared by every builder: id "0", Unit type, a fixed atlas and sprite, and power
	/// copied into originalPower so power starts unmodified. It sets no components or conditions.
	/// </summary>
	ChessmanData defaultData(float power, float hp, float maxHp){
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = power;
		chessmanData.hp = hp;
		chessmanData.maxHp = maxHp;
		return chessmanData;
	}
	
	/// <summary>
	/// Adds a UnitCombat PenetrationAttack with range "4" and effect "lightning", plus the
	/// permanent DualStrike condition. All component params are strings, so numbers are written as
	/// text.
	/// </summary>
	ChessmanData testData(float power, float hp, float maxHp){
		ChessmanData chessmanData = defaultData(power, hp, maxHp);
		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.UnitCombat;
		chessmanData.components[0].name = "PenetrationAttack";
		chessmanData.components[0].param = new Dictionary<string, string>();
		chessmanData.components[0].param["range"] = "4";
		chessmanData.components[0].param["effect"] = "lightning";
		chessmanData.conditions = new ConditionData[1];
		chessmanData.conditions[0] = new ConditionData();
		chessmanData.conditions[0].name = "DualStrike";
		return chessmanData;
	}
	
	/// <summary>
	/// Matches testData line for line except that the condition is DualStrikeOneTurn. Keep the two
	/// in step so the permanent and one turn scenarios differ only in this condition.
	/// </summary>
	ChessmanData oneTurnTestData(float power, float hp, float maxHp){
		ChessmanData chessmanData = defaultData(power, hp, maxHp);
		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.UnitCombat;
		chessmanData.components[0].name = "PenetrationAttack";
		chessmanData.components[0].param = new Dictionary<string, string>();
		chessmanData.components[0].param["range"] = "4";
		chessmanData.components[0].param["effect"] = "lightning";
		chessmanData.conditions = new ConditionData[1];
		chessmanData.conditions[0] = new ConditionData();
		chessmanData.conditions[0].name = "DualStrikeOneTurn";
		return chessmanData;
	}
	
	/// <summary>
	/// Uses the same PenetrationAttack component as testData, with StrikeBack as its only
	/// condition, for the enemies in the strike back scenarios.
	/// </summary>
	ChessmanData strikeBackTestData(float power, float hp, float maxHp){
		ChessmanData chessmanData = defaultData(power, hp, maxHp);
		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.UnitCombat;
		chessmanData.components[0].name = "PenetrationAttack";
		chessmanData.components[0].param = new Dictionary<string, string>();
		chessmanData.components[0].param["range"] = "4";
		chessmanData.components[0].param["effect"] = "lightning";
		chessmanData.conditions = new ConditionData[1];
		chessmanData.conditions[0] = new ConditionData();
		chessmanData.conditions[0].name = "StrikeBack";
		return chessmanData;
	}

	/// <summary>
	/// A bare condition with only a name, which testMerge adds at runtime through cm.addCondition
	/// rather than through start data.
	/// </summary>
	ConditionData dualStrikeConditionData(){
		ConditionData data = new ConditionData();
		data.name = "DualStrike";
		return data;
	}

    /// <summary>
    /// The one turn counterpart of dualStrikeConditionData, added twice in testMerge to check
    /// merging.
    /// </summary>
    ConditionData oneTurnConditionData()
    {
        ConditionData data = new ConditionData();
        data.name = "DualStrikeOneTurn";
        return data;
    }
}
