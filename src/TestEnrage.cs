/*
 * Tests the Enrage component, attached as a DidTakeDamage component to a hero unit that Dungeon
 * units attack. startTest waits for heroIdle and runs three scenarios in their own groups. In a
 * plain enrage, power is expected to rise by the amount only once and revert when components and
 * conditions are cleared. With a Defense condition absorbing the damage, no power is gained, and a
 * Stealth case runs a turn without any check. In every scenario, Enrage and any condition are
 * added to the live chessman after resetBattlefield, not through start data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using TestCase = GamePlayTestScript.TestCase;

public class TestEnrage : GamePlayTestScript
{
	public override IEnumerator startTest()
	{
        // Wait for heroIdle to intialize testcase
        yield return waitForState("heroIdle");

		startTestCaseGroup("Test enrage");
		yield return StartCoroutine(testEnrage1());
		endTestCaseGroup ();

        startTestCaseGroup("Test with defense");
        yield return StartCoroutine(testWithDefense());
        endTestCaseGroup();

		startTestCaseGroup("Test with stealth");
		yield return StartCoroutine(testWithStealth());
		endTestCaseGroup();
	}

	IEnumerator testEnrage1()
	{
		// The hero at (2, 2) has power 0 and 10 hp, and two Dungeon units with AttackNearOne,
		// power 1 and range 2 stand at (3, 2) and (2, 3). With amount 2, power is expected at 0 +
		// 2 = 2 after the pass, not 4, even though two attackers are placed.
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 2),
            new Vector3(2, 3)
		};
		float amount = 2.0f;

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero); // high hp unit
		startData[0].customize = defaultData(0, 10, 10).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon); // two enemies
		startData[1].customize = combatData("AttackNearOne", 1, 2, 2).toJson();
        startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = combatData("AttackNearOne", 1, 2, 2).toJson();
		resetBattlefield(startData);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		c0.addComponent(enrageData(amount));

		yield return pass("heroIdle");
		test(c0.power, c0.originalPower+amount, "Enrage should work only once");

        yield return new WaitForSeconds(1f);
        c0.clearComponents();
        c0.cm.clearConditions();
		test(c0.power, c0.originalPower, "Should revert power after enrage was removed");

        // A final one second wait of real time follows the revert check before the next group
        // resets the board.
        yield return new WaitForSeconds(1f);
	}

    /// <summary>
    /// One attacker of power 1 meets Defense with reduceAmount 1, so 1 - 1 = 0 damage. Power is
    /// expected to stay at originalPower, since Enrage must not trigger when damage is 0 or less.
    /// </summary>
    IEnumerator testWithDefense()
    {
        float amount = 1f;
        float defenseAmount = 1f;
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 2),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(0, 4, 4).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon); // enemy
		startData[1].customize = combatData("AttackNearOne", 1, 2, 2).toJson();
		resetBattlefield(startData);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		c0.addComponent(enrageData(amount));
        c0.cm.addCondition(defenseData(defenseAmount));

		yield return pass("heroIdle");
		test(c0.power, c0.originalPower, "Should not be angry if damage equals or less than 0");
    }

	/// <summary>
	/// The hero here has AttackNearOne, power 1 and 10 hp, matching the enemy, with Enrage 1 and
	/// Stealth added. The scenario passes one turn and records no test result.
	/// </summary>
	IEnumerator testWithStealth()
	{
		Vector3[] points = new Vector3[] {
			new Vector3(2, 2),
			new Vector3(3, 2),
		};

		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero); // high hp unit
		startData[0].customize = combatData("AttackNearOne", 1, 10, 10).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon); // enemy
		startData[1].customize = combatData("AttackNearOne", 1, 10, 10).toJson();
		resetBattlefield(startData);
		
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		c0.addComponent(enrageData(1));
        c0.cm.addCondition(stealthData());

		yield return pass("heroIdle");
	}
	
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
	/// Adds one UnitCombat component named by combatName with range "2", enough to reach the
	/// adjacent cells used in these scenarios.
	/// </summary>
	ChessmanData combatData(string combatName, float power, float hp, float maxHp){
		ChessmanData chessmanData = defaultData(power, hp, maxHp);
		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.UnitCombat;
		chessmanData.components[0].name = combatName;
		chessmanData.components[0].param = new Dictionary<string, string>();
		chessmanData.components[0].param["range"] = "2";
		return chessmanData;
	}

	/// <summary>
	/// Builds component data, not a condition, so it is attached with addComponent and removed by
	/// clearComponents. The amount is stored as text.
	/// </summary>
	ChessmanComponentData enrageData(float amount){
		ChessmanComponentData data = new ChessmanComponentData();
		data.type = ChessmanComponent.Type.DidTakeDamage;
		data.name = "Enrage";
		data.param = new Dictionary<string, string>();
		data.param["amount"] = amount.ToString();
		return data;
	}

    /// <summary>
    /// A Defense condition whose reduceAmount param is the amount written as text.
    /// </summary>
    ConditionData defenseData(float amount)
    {
        ConditionData data = new ConditionData();
		data.name = "Defense";
		data.param = new Dictionary<string, string>();
		data.param["reduceAmount"] = amount.ToString();
		return data;
    }

	/// <summary>
	/// A bare Stealth condition, added at runtime in testWithStealth.
	/// </summary>
	ConditionData stealthData(){
		ConditionData data = new ConditionData();
		data.name = "Stealth";
		return data;
	}
}
