/*
 * Verifies the Shooter condition for RemoteAttack, for PenetrationAttack, and for two stacked
 * Shooter conditions. The expectations here have it lowering the damage dealt to an adjacent
 * target by reduceAmount while leaving targets two cells away at full damage. Each case places a
 * hero attacker and a powerless dungeon target through getRemoteTestData or
 * getPenetrationTestData, records both hp values, passes to heroIdle and compares the result
 * against power minus the expected reduction. Every Shooter condition comes from getShooterData,
 * which hands back one shared ConditionData.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestShooter : GamePlayTestScript
{
	/// <summary>
	/// Single cached Shooter ConditionData that every getShooterData call returns. Its reduceAmount
	/// is overwritten on each call.
	/// </summary>
	ConditionData	_shooterData;

	public override IEnumerator 	startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test Merge Shooter");

		yield return StartCoroutine(testMerge1());

		endTestCaseGroup();

		startTestCaseGroup("Test Shooter with RemoteAttack");
		
		yield return StartCoroutine(testShooterWithRemoteAttack1());
		yield return StartCoroutine(testShooterWithRemoteAttack2());
		yield return StartCoroutine(testShooterWithRemoteAttack3());
		yield return StartCoroutine(testShooterWithRemoteAttack4());
		yield return StartCoroutine(testShooterWithRemoteAttack5());

		endTestCaseGroup();

		startTestCaseGroup("Test Shooter with PenetrationAttack");

		yield return StartCoroutine(testShooterWithPenetrationAttack1());
		yield return StartCoroutine(testShooterWithPenetrationAttack2());
		
		endTestCaseGroup();
	}

	/// <summary>
	/// The shooter at (2,2) has power 3 and one Shooter condition from its data, and a second is
	/// added directly. With amount 1 the expected damage is 3 - 1*2 = 1, so the adjacent c2 drops
	/// from 4 to 3.
	/// </summary>
	IEnumerator 	testMerge1()
	{
		Vector3[] points = 
		{ 
			new Vector3(2, 2),
			new Vector3(2, 3),
		};

		float shooterAmount = 1;

		resetBattlefield(getRemoteTestData(points[0], points[1], shooterAmount));

		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		float h2 = c2.hp;
		// getShooterData returns the same object that was used when building the start data, with
		// reduceAmount set to the same value again.
		c1.cm.addCondition(getShooterData(shooterAmount));

		yield return pass("heroIdle");
		
		test(c2.hp, h2 - (c1.power - shooterAmount * 2), "2 Shooter should work together");
	}

	/// <summary>
	/// The target at (0,0) is two cells from (2,2) on both axes. The expected hit is the full power
	/// of 3, which leaves 1 hp.
	/// </summary>
	IEnumerator 	testShooterWithRemoteAttack1()
	{
		Vector3[] points = 
		{ 
			new Vector3(2, 2),
			Vector3.zero,
		};

		float shooterAmount = 1;

		resetBattlefield(getRemoteTestData(points[0], points[1], shooterAmount));
		
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		float h1 = c1.hp;
		float h2 = c2.hp;
		
		yield return pass("heroIdle");
		
		test(c1.hp, h1, "Chessman 1 shouldn't be attacked");
		test(c2.hp, h2 - c1.power, "Chessman 2 should be attacked with Chessman 1's power");
	}

	/// <summary>
	/// Diagonally adjacent target: the expected damage is 3 - 1 = 2, so hp 4 becomes 2.
	/// </summary>
	IEnumerator 	testShooterWithRemoteAttack2()
	{
		Vector3[] points = 
		{ 
			new Vector3(2, 2),
			new Vector3(1, 1),
		};

		float shooterAmount = 1;
		
		resetBattlefield(getRemoteTestData(points[0], points[1], shooterAmount));
		
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		float h1 = c1.hp;
		float h2 = c2.hp;
		
		yield return pass("heroIdle");
		
		test(c1.hp, h1, "Chessman 1 shouldn't be attacked");
		test(c2.hp, h2 - (c1.power - shooterAmount), "Shooter condition should be active");
	}

	/// <summary>
	/// Orthogonally adjacent target, with the same expectation as the diagonal case: 4 - (3 - 1) =
	/// 2.
	/// </summary>
	IEnumerator 	testShooterWithRemoteAttack3()
	{
		Vector3[] points = 
		{ 
			new Vector3(2, 2),
			new Vector3(2, 1),
		};
		
		float shooterAmount = 1;
		
		resetBattlefield(getRemoteTestData(points[0], points[1], shooterAmount));
		
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		float h1 = c1.hp;
		float h2 = c2.hp;
		
		yield return pass("heroIdle");
		
		test(c1.hp, h1, "Chessman 1 shouldn't be attacked");
		test(c2.hp, h2 - (c1.power - shooterAmount), "Shooter condition should be active");
	}

	/// <summary>
	/// Amount 2 on a diagonal neighbour: the expected damage is 3 - 2 = 1, so hp goes from 4 to 3.
	/// </summary>
	IEnumerator testShooterWithRemoteAttack4()
	{
		Vector3[] points = 
		{ 
			new Vector3(2, 2),
			new Vector3(3, 3),
		};
		
		float shooterAmount = 2;
		
		resetBattlefield(getRemoteTestData(points[0], points[1], shooterAmount));
		
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		float h1 = c1.hp;
		float h2 = c2.hp;
		
		yield return pass("heroIdle");
		
		test(c1.hp, h1, "Chessman 1 shouldn't be attacked");
		test(c2.hp, h2 - (c1.power - shooterAmount), "Shooter condition should be active with amount " + shooterAmount);
	}

	/// <summary>
	/// A target two cells away in a straight line takes the unreduced 3 damage.
	/// </summary>
	IEnumerator 	testShooterWithRemoteAttack5()
	{
		Vector3[] points = 
		{ 
			new Vector3(2, 2),
			new Vector3(2, 0),
		};

		float shooterAmount = 1;
		
		resetBattlefield(getRemoteTestData(points[0], points[1], shooterAmount));
		
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		float h1 = c1.hp;
		float h2 = c2.hp;
		
		yield return pass("heroIdle");
		
		test(c1.hp, h1, "Chessman 1 shouldn't be attacked");
		test(c2.hp, h2 - c1.power, "Chessman 2 should be attacked with Chessman 1's power");
	}

	/// <summary>
	/// The Vector2 converts implicitly to a Vector3 with z = 0. The PenetrationAttack shooter has
	/// power 2, and the target two cells along the row takes the full 2.
	/// </summary>
	IEnumerator 	testShooterWithPenetrationAttack1()
	{
		Vector3[] points = 
		{ 
			new Vector3(2, 2),
			new Vector2(0, 2),
		};

		float shooterAmount = 1;
		
		resetBattlefield(getPenetrationTestData(points[0], points[1], shooterAmount));
		
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		float h1 = c1.hp;
		float h2 = c2.hp;
		
		yield return pass("heroIdle");
		
		test(c1.hp, h1, "Chessman 1 shouldn't be attacked");
		test(c2.hp, h2 - c1.power, "Chessman 2 should be attacked with Chessman 1's power");
	}

	/// <summary>
	/// Adjacent target on the same row: the expected damage is 2 - 1 = 1, so hp 4 becomes 3.
	/// </summary>
	IEnumerator 	testShooterWithPenetrationAttack2()
	{
		Vector3[] points = 
		{ 
			new Vector3(2, 2),
			new Vector2(1, 2),
		};

		float shooterAmount = 1;
		
		resetBattlefield(getPenetrationTestData(points[0], points[1], shooterAmount));
		
		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		float h1 = c1.hp;
		float h2 = c2.hp;
		
		yield return pass("heroIdle");
		
		test(c1.hp, h1, "Chessman 1 shouldn't be attacked");
		test(c2.hp, h2 - (c1.power - shooterAmount), "Shooter condition should be active with amount " + shooterAmount);
	}

	/// <summary>
	/// The hero shooter uses RemoteAttack with power 3 and hp 4. The dungeon target has power 0 and
	/// shooterAmount -1, so it gets neither a combat component nor a Shooter condition.
	/// </summary>
	DungeonChessmanStartData[] getRemoteTestData(Vector3 shooter, Vector3 target, float shooterAmount)
	{
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", shooter, DCPlayer.Camp.Hero);
		startData[0].customize = 	chessmanData("RemoteAttack", 3, 4, shooterAmount).toJson();
		startData[1] = new DungeonChessmanStartData("0", target, DCPlayer.Camp.Dungeon);
		startData[1].customize = 	chessmanData(null, 0, 4, -1).toJson();

		return startData;
	}

	/// <summary>
	/// Same layout as getRemoteTestData, but the shooter uses PenetrationAttack with power 2.
	/// </summary>
	DungeonChessmanStartData[] getPenetrationTestData(Vector3 shooter, Vector3 target, float shooterAmount)
	{
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", shooter, DCPlayer.Camp.Hero);
		startData[0].customize = 	chessmanData("PenetrationAttack", 2, 4, shooterAmount).toJson();
		
		startData[1] = new DungeonChessmanStartData("0", target, DCPlayer.Camp.Dungeon);
		startData[1].customize = 	chessmanData(null, 0, 4, -1).toJson();
		
		return startData;
	}
	
	/// <summary>
	/// hp and maxHp both take hp, and sp and maxSp are 0. A combat component is added only when
	/// power is above 0, with PenetrationAttack given range "4". A Shooter condition is added only
	/// when shooterAmount is above 0, so passing -1 or 0 leaves conditions unset.
	/// </summary>
	ChessmanData	chessmanData(string combat = "RemoteAttack", float power = 2, float hp = 4, float shooterAmount = 1)
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = data.maxHp = hp;
		data.sp = data.maxSp = 0;

		if (power > 0)
		{
			data.components = new ChessmanComponentData[1];
			data.components[0] = new ChessmanComponentData();
			data.components[0].type = ChessmanComponent.Type.UnitCombat;
			data.components[0].name = combat;
			if (combat == "PenetrationAttack")
			{
				data.components[0].param = new Dictionary<string, string>();
				data.components[0].param["range"] = "4";
			}
		}

		if (shooterAmount > 0)
		{
			data.conditions = new ConditionData[1];
			data.conditions[0] = getShooterData(shooterAmount);
		}

		return data;
	}
	/// <summary>
	/// Creates the shared Shooter condition on first use, then stores reduceAmount as text, so 1
	/// becomes "1". Because the instance is shared, anything still holding an earlier returned
	/// object sees the new value.
	/// </summary>
	ConditionData	getShooterData(float reduceAmount = 1)
	{
		if (_shooterData == null)
		{
			_shooterData = new ConditionData();
			_shooterData.name = "Shooter";
			_shooterData.param = new Dictionary<string, string>();
		}
		_shooterData.param["reduceAmount"] = reduceAmount.ToString();

		return _shooterData;
	}
}
