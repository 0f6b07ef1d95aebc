/*
 * Exercises the Heal, Regeneration and FastHeal chessman components inside a running game session.
 * startTest waits for heroIdle, then runs each case as a yielded nested coroutine, so one case
 * finishes before the next one rebuilds the board. Each case builds chessman definitions with the
 * helper methods and serializes them to JSON as start data. It then resets the battlefield, sets
 * hit points directly, lets play advance with pass, and compares hp with the expected value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestHeal : GamePlayTestScript {

         /// <summary>
         /// Every StartCoroutine is yielded, so the cases run strictly in order, and the group
         /// calls bracket them for reporting.
         /// </summary>
         public override IEnumerator startTest() {
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test heal");
		yield return StartCoroutine(testHealAllise());
		yield return StartCoroutine(testHealMaxHp());
		yield return StartCoroutine(testHealEnemies());
		endTestCaseGroup();

		startTestCaseGroup("Test regeneration");
		yield return StartCoroutine(testRegeneration());
		endTestCaseGroup();
		
 		startTestCaseGroup("Test fast heal");
 		yield return StartCoroutine(testFastHeal());
 		endTestCaseGroup();
	}

	/// <summary>
	/// Two hero-camp chessmen stand side by side at (2,2) and (3,2), and only the first carries a
	/// Heal of 1. The second starts at 4 - 1 = 3 hp, so one heal should bring it exactly to its max
	/// of 4.
	/// </summary>
	IEnumerator testHealAllise () {
		Vector3[] points = new Vector3[] {new Vector3(2, 2), new Vector3(3, 2)};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0",points[0],DCPlayer.Camp.Hero);
		startData[0].customize = chessmanData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0",points[1],DCPlayer.Camp.Hero);
		startData[1].customize = chessmanData(2, 4, 4).toJson();
		resetBattlefield(startData);

		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		int healPower = 1;
		c1.addComponent(healData(healPower));
		// The hp is set on objects fetched after resetBattlefield, so the change applies to the
		// chessmen on the rebuilt board.
		c2.hp = c2.maxHp - healPower;
		
		yield return pass("heroIdle");
		test(c2.hp, c2.maxHp, "Chessman 1 should heal Chessman 2");
		yield return null;
	}

	/// <summary>
	/// This is the same layout with a heal of 10 on a target at 3 of 4 hp. 3 + 10 = 13, so the
	/// check only passes if hp is capped at maxHp 4.
	/// </summary>
	IEnumerator testHealMaxHp () {
		Vector3[] points = new Vector3[] {new Vector3(2, 2), new Vector3(3, 2)};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0",points[0],DCPlayer.Camp.Hero);
		startData[0].customize = chessmanData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0",points[1],DCPlayer.Camp.Hero);
		startData[1].customize = chessmanData(2, 4, 4).toJson();
		resetBattlefield(startData);

		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		int healPower = 10;
		c1.addComponent(healData(healPower));
		c2.hp = c2.maxHp - 1;
		
		yield return pass("heroIdle");
		test(c2.hp, c2.maxHp, "Hp of Chessman 2 should not larger than its max hp");
		yield return null;
	}

	/// <summary>
	/// Here the neighbour is in the Dungeon camp. Both chessmen have power 0, so combat is not
	/// expected to move hp, and the target must stay at 3 for the heal to count as allies only.
	/// </summary>
	IEnumerator testHealEnemies () {
		Vector3[] points = new Vector3[] {new Vector3(2, 2), new Vector3(3, 2)};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0",points[0],DCPlayer.Camp.Hero);
		startData[0].customize = chessmanData(0, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0",points[1],DCPlayer.Camp.Dungeon);
		startData[1].customize = chessmanData(0, 4, 4).toJson();
		resetBattlefield(startData);

		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		int healPower = 1;
		c1.addComponent(healData(healPower));
		c2.hp = c2.maxHp - healPower;
		// The hp is recorded after it was lowered, so the assertion compares against the 3 it was
		// set to.
		float oldHp = c2.hp;

		yield return pass("heroIdle");
		test(c2.hp, oldHp, "Chessman 1 should not heal Chessman 2");
		yield return null;
	}
	
	/// <summary>
	/// A centre chessman at (2,2) is surrounded by eight hero allies filling the rest of the 3x3
	/// block from (1,1) to (3,3). All have power 0, hp 1 and maxHp 4, and only the centre gets
	/// Regeneration.
	/// </summary>
	IEnumerator testRegeneration () {
		Vector3[] points = new Vector3[] {new Vector3(2, 2), 
			                       new Vector3(1, 1), new Vector3(2, 1), new Vector3(3, 1),
			                       new Vector3(1, 2),					     new Vector3(3, 2),
			                       new Vector3(1, 3), new Vector3(2, 3), new Vector3(3, 3)};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0",points[0],DCPlayer.Camp.Hero);
		startData[0].customize = chessmanData(0, 1, 4).toJson();
		for (int i = 1; i < points.Length; i++) {
			startData[i] = new DungeonChessmanStartData("0",points[i],DCPlayer.Camp.Hero);
			startData[i].customize = chessmanData(0, 1, 4).toJson();
		}
		resetBattlefield(startData);
		int amount = 2;
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		c0.addComponent(regenerationData(amount));

		yield return pass("heroIdle");
		// After one pass the centre should go from 1 to 1 + 2 = 3.
		test(c0.hp, (float)(1 + amount), "Should regeneration self. " + c0.hp + " " + (1 + amount));

		// A second regeneration would reach 3 + 2 = 5, so expecting 4 checks the cap at maxHp.
		yield return pass("heroIdle");
		test(c0.hp, c0.maxHp, "Hp should not larger than max hp");
		
	}
	
	/// <summary>
	/// This case mirrors testHealAllise using FastHeal, a BattleStart component, where Heal is
	/// BattleEnd. The target again starts at 3 of 4 hp.
	/// </summary>
	IEnumerator testFastHeal () {
		Vector3[] points = new Vector3[] {new Vector3(2, 2), new Vector3(3, 2)};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0",points[0],DCPlayer.Camp.Hero);
		startData[0].customize = chessmanData(2, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0",points[1],DCPlayer.Camp.Hero);
		startData[1].customize = chessmanData(2, 4, 4).toJson();
		resetBattlefield(startData);

		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		int healPower = 1;
		c1.addComponent(fastHealData(healPower));
		c2.hp = c2.maxHp - healPower;
		
		yield return pass("heroIdle");
		test(c2.hp, c2.maxHp, "Chessman 1 should heal Chessman 2");	
	}

    /// <summary>
    /// Builds a unit definition with the given stats, sp zeroed and a single UnitCombat component
    /// named AttackNearOne. With the defaults it has power 2 and 4 of 4 hp.
    /// </summary>
    ChessmanData chessmanData (float power = 2, float hp = 4, float maxHp = 4) {
	    ChessmanData c = new ChessmanData();
	    c.id = "0";
	    c.atlas = "chessman atlas 0";
	    c.sprite = "chessman 0";
	    c.power = power;
	    c.hp = hp;
	    c.maxHp = maxHp;
	    c.sp = 0;
	    c.components = new ChessmanComponentData[1];
	    c.components[0] = new ChessmanComponentData();
	    c.components[0].type = ChessmanComponent.Type.UnitCombat;
	    c.components[0].name = "AttackNearOne";

        return c;
	}

	/// <summary>
	/// The descriptor is BattleEnd-typed, and its amount is stored as a string in the param
	/// dictionary.
	/// </summary>
	ChessmanComponentData healData (int amount) {
	    ChessmanComponentData c = new ChessmanComponentData();
	    c.type = ChessmanComponent.Type.BattleEnd;
	    c.name = "Heal";
		c.param = new Dictionary<string, string>();
		c.param["amount"] = System.Convert.ToString(amount);
		return c;
	}

	ChessmanComponentData regenerationData (int amount) {
	    ChessmanComponentData c = new ChessmanComponentData();
	    c.type = ChessmanComponent.Type.BattleEnd;
	    c.name = "Regeneration";
		c.param = new Dictionary<string, string>();
		c.param["amount"] = amount.ToString();
		return c;
	}

	/// <summary>
	/// This variant is BattleStart-typed and named FastHeal, with the same string amount parameter.
	/// </summary>
	ChessmanComponentData fastHealData (int amount) {
	    ChessmanComponentData c = new ChessmanComponentData();
	    c.type = ChessmanComponent.Type.BattleStart;
	    c.name = "FastHeal";
		c.param = new Dictionary<string, string>();
		c.param["amount"] = amount.ToString();
		return c;
	}
}
