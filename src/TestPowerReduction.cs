/*
 * Tests how power-modifying conditions combine on one chessman. PowerReduction, ExtraPower and
 * PowerReductionOneTurn are added directly through addCondition, and power is checked right after
 * each addition. Each case resets the battlefield with a single Dungeon unit at the origin,
 * compares power with originalPower plus or minus the expected total, and most cases only yield
 * null at the end. The merge cases also check that two IModifyPower conditions both remain instead
 * of being folded into one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestPowerReduction : GamePlayTestScript 	
{
	public override IEnumerator startTest() 
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Base test");
		yield return StartCoroutine(testReduceUnit());
		yield return StartCoroutine(testReduceUnitToNegative());
		endTestCaseGroup();

		startTestCaseGroup("Test merge");
		yield return StartCoroutine(testMergeTwoPowerReductions());
		yield return StartCoroutine(testMergingOrder1());
		yield return StartCoroutine(testMergingOrder2());
		endTestCaseGroup();

		startTestCaseGroup("Test one turn");
		yield return StartCoroutine(testOneTurn());
		endTestCaseGroup();
	}

	/// <summary>
	/// With power 10 and a reduction of 1, the expected power is 9.
	/// </summary>
	private IEnumerator testReduceUnit()
	{
		float reduction = 1;
		Vector3[] points = new Vector3[1] { Vector3.zero };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(10).toJson();
		resetBattlefield(startData);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		c0.cm.addCondition(powerReductionData(reduction));
		test(c0.power, c0.originalPower - reduction, "Should update power after apply PowerReduction");

		yield return null;
	}

	/// <summary>
	/// Power 1 minus a reduction of 10 would be -9, but the expected value is 0, so power is held
	/// at a floor of zero.
	/// </summary>
	private IEnumerator testReduceUnitToNegative()
	{
		float reduction = 10;
		Vector3[] points = new Vector3[1] { Vector3.zero };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(1).toJson();
		resetBattlefield(startData);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		c0.cm.addCondition(powerReductionData(reduction));
		test(c0.power, 0f, "Power should not be less then zero");

		yield return null;
	}

	/// <summary>
	/// Starting at 3, two reductions of 1 are expected to give 2 and then 1. The count of 2 shows
	/// that the second PowerReduction is kept alongside the first rather than replacing it.
	/// </summary>
	private IEnumerator testMergeTwoPowerReductions()
	{
		float reduction = 1;
		Vector3[] points = new Vector3[1] { Vector3.zero };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(3).toJson();
		resetBattlefield(startData);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		c0.cm.addCondition(powerReductionData(reduction));
		test(c0.power, c0.originalPower - reduction, "Should reduce power");
		c0.cm.addCondition(powerReductionData(reduction));
		test(c0.power, c0.originalPower - reduction * 2, "Should reduce power twice");
		test(c0.cm.getConditions<IModifyPower>().Count, 2, "All power modifier should exist");

		yield return null;
	}

	/// <summary>
	/// Starting at 0, the reduction leaves power at 0, and adding ExtraPower 1 is expected to give
	/// 0, not 1. This means the zero floor is expected to apply to the combined modifiers (0 - 1 +
	/// 1), not after each one.
	/// </summary>
	private IEnumerator testMergingOrder1()
	{
		float p = 1;
		Vector3[] points = new Vector3[1] { Vector3.zero };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(0).toJson();
		resetBattlefield(startData);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		c0.cm.addCondition(powerReductionData(p));
		test(c0.power, 0f, "Power should not be less than 0");
		c0.cm.addCondition(extraPowerData(p));
		test(c0.power, c0.originalPower, "Should return to old power");
		test(c0.cm.getConditions<IModifyPower>().Count, 2, "All power modifier should exist");

		yield return null;
	}

	/// <summary>
	/// This is the reverse order: ExtraPower first gives 1, and PowerReduction then brings it back
	/// to 0. Together with testMergingOrder1, it checks that the result does not depend on the
	/// order in which the conditions are added.
	/// </summary>
	private IEnumerator testMergingOrder2()
	{
		float p = 1;
		Vector3[] points = new Vector3[1] { Vector3.zero };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(0).toJson();
		resetBattlefield(startData);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		c0.cm.addCondition(extraPowerData(p));
		test(c0.power, c0.originalPower + p, "Should increase power");
		c0.cm.addCondition(powerReductionData(p));
		test(c0.power, c0.originalPower, "Should return to old power");
		test(c0.cm.getConditions<IModifyPower>().Count, 2, "All power modifier should exist");

		yield return null;
	}

	/// <summary>
	/// PowerReductionOneTurn is only checked as lowering power below originalPower. After
	/// pass("heroIdle"), power is expected to be fully restored.
	/// </summary>
	private IEnumerator testOneTurn()
	{
		Vector3[] points = new Vector3[1] { Vector3.zero };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(1).toJson();
		resetBattlefield(startData);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		c0.cm.addCondition(oneTurnData());
		test(c0.power < c0.originalPower, true, "PowerReductionOneTurn should apply to an unit");
		yield return pass("heroIdle");
		test(c0.power, c0.originalPower, "Should return to old power");
	}


	/// <summary>
	/// Every unit in these cases has hp and maxHp of 1; only power varies between cases.
	/// </summary>
	private ChessmanData defaultData(float power) 
	{
		ChessmanData cd = new ChessmanData();
		cd.id = "0";
		cd.type = Chessman.ChessmanType.Unit;
		cd.atlas = "chessman atlas 0";
		cd.sprite = "chessman 0";
		cd.power = cd.originalPower = power;
		cd.hp = cd.maxHp = 1f;
		return cd;
	}

	/// <summary>
	/// The key is reductionPower, while extraPowerData uses additionPower; each value is stored as
	/// the float's ToString text.
	/// </summary>
	private ConditionData powerReductionData(float reduction)
	{
		ConditionData cd = new ConditionData();
		cd.name = "PowerReduction";
		cd.param = new Dictionary<string, string>();
		cd.param.Add("reductionPower", reduction.ToString());
		return cd;
	}

	private ConditionData oneTurnData()
	{
		ConditionData cd = new ConditionData();
		cd.name = "PowerReductionOneTurn";
		cd.param = new Dictionary<string, string>();
		cd.param["reductionPower"] = "1";
		return cd;
	}

	private ConditionData extraPowerData(float addition)
	{
		ConditionData cd = new ConditionData();
		cd.name = "ExtraPower";
		cd.param = new Dictionary<string, string>();
		cd.param.Add("additionPower", addition.ToString());
		return cd;
	}
}
