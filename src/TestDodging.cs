/*
 * Runs gameplay tests for the Dodging condition with percent set to 100. A dodging hero unit is
 * placed against melee, remote and penetration attackers and is expected to keep full hp. It is
 * also checked against a leader fireball skill, stacking two Dodging conditions and a certain
 * critical strike. Each case resets the battlefield with JSON-serialized ChessmanData built by
 * dodgingData or combatData, yields pass("heroIdle") or a leader skill, and asserts with test.
 * startTest awaits the cases in order inside named test case groups.
 */
using UnityEngine; 
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// This script tests the Dodging condition
/// </summary>
public class TestDodging : GamePlayTestScript {
	public TestDodging(){}
		
	public override IEnumerator startTest(){
		yield return waitForState("heroIdle");

		startTestCaseGroup("Base testing");
		yield return StartCoroutine(testAttackNearOne());
		yield return StartCoroutine(testPenetrationAttack());
		yield return StartCoroutine(testRemoteAttack());
		yield return StartCoroutine(testFireball());
		endTestCaseGroup();
		
		startTestCaseGroup("Test merge");
		yield return StartCoroutine(testMerge());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with critical strike");
		yield return StartCoroutine(testWithCriticalStrike());
		endTestCaseGroup();
	}
	
	/// <summary>
	/// The attacker at (3,2) is adjacent to the dodger at (2,2) and has range 1.
	/// </summary>
	private IEnumerator testAttackNearOne(){
		Vector3[] points = {
			new Vector3(2, 2),
			new Vector3(3, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = dodgingData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = combatData("AttackNearOne", 1).toJson();
		resetBattlefield(startData);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		yield return pass("heroIdle");
		test(c0.hp, c0.maxHp, "C0 should dodge all combat damages");
	}
	
	/// <summary>
	/// The attacker at (4,4) has range 2 and power 1. A percent of 100 is expected to cancel all of
	/// its damage.
	/// </summary>
	private IEnumerator testRemoteAttack(){
		Vector3[] points = {
			new Vector3(2, 2),
			new Vector3(4, 4)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = dodgingData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = combatData("RemoteAttack", 2).toJson();
		resetBattlefield(startData);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		yield return pass("heroIdle");
		test(c0.hp, c0.maxHp, "C0 should dodge all combat damages");
	}
	
	/// <summary>
	/// The attacker at (4,2) has range 2 and fires along the row through both dodgers at (3,2) and
	/// (2,2). Each of them is expected to stay at hp 4.
	/// </summary>
	private IEnumerator testPenetrationAttack(){
		Vector3[] points = {
			new Vector3(2, 2),
			new Vector3(3, 2),
			new Vector3(4, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = dodgingData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = dodgingData().toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = combatData("PenetrationAttack", 2).toJson();
		resetBattlefield(startData);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		yield return pass("heroIdle");
		test(c0.hp, c0.maxHp, "C0 should dodge all combat damages");
		test(c1.hp, c1.maxHp, "C1 should dodge all combat damages");
	}
	
	/// <summary>
	/// A fireball is not a combat attack, so the dodging unit is expected to take its full 1 damage
	/// and end at 3.
	/// </summary>
	private IEnumerator testFireball(){
		Vector3[] points = {
			new Vector3(2, 2)
		};	
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = dodgingData().toJson();
		resetBattlefield(startData);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		List<ChessmanData> dataList = new List<ChessmanData>();
		dataList.Add(fireballLeaderData(1));
		// Puts the fireball leader into the hero hand so that useLeaderSkillOn can use index 0.
		resetHeroHand(null, dataList);
		// Casts the leader at index 0 onto the dodger's point. This case yields the skill use
		// instead of pass.
		yield return useLeaderSkillOn(0, points[0], 0);
		test(c0.hp, c0.maxHp - 1, "Dodging does not work on other capabilities");
	}
	
	/// <summary>
	/// A second Dodging condition is expected to add a separate ILateModifyDamage entry, not merge
	/// into the first. The count is expected to go from 1 to 2.
	/// </summary>
	private IEnumerator testMerge(){
		Vector3[] points = {
			new Vector3(2, 2)
		};	
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = dodgingData().toJson();
		resetBattlefield(startData);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		List<ILateModifyDamage> conditions = c0.cm.getConditions<ILateModifyDamage>();
		test(conditions.Count, 1, "There should be a condition in LateModifyDamage list");
		ConditionData data = new ConditionData();
		data.name = "Dodging";
		c0.cm.addCondition(data);
		conditions = c0.cm.getConditions<ILateModifyDamage>();
		test(conditions.Count, 2, "There should be two conditions in LateModifyDamage list");
		// Yields a single null so the method is still a coroutine for StartCoroutine, even though
		// it makes no battle move.
		yield return null;
	}
	
	/// <summary>
	/// The attacker gets CriticalStrike with power 1 at 100 percent, added after resetBattlefield
	/// onto the live chessman.
	/// </summary>
	private IEnumerator testWithCriticalStrike(){
		Vector3[] points = {
			new Vector3(2, 2),
			new Vector3(3, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = dodgingData().toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = combatData("AttackNearOne", 1).toJson();
		resetBattlefield(startData);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		ConditionData criticalData = new ConditionData();
		criticalData.name = "CriticalStrike";
		criticalData.param = new Dictionary<string, string>();
		criticalData.param.Add("power", "1");
		criticalData.param.Add("percent", "100");
		c1.cm.addCondition(criticalData);
		yield return pass("heroIdle");
		// Although Dodging at 100 percent cancels the power-1 hit, the dodger is still expected to
		// lose 1 hp, going from 4 to 3, from the critical strike.
		test(c0.hp, c0.maxHp-1, "Critical strike should work even the damage is MISS");
	}
	
	/// <summary>
	/// Builds a power-0 unit with hp 4 and one Dodging condition with percent 100.
	/// </summary>
	private ChessmanData dodgingData(){
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 4;
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Dodging";
		data.conditions[0].param = new Dictionary<string, string>();
		data.conditions[0].param.Add("percent", "100");
		return data;
	}
	
	/// <summary>
	/// Builds a power-1 unit with hp 4 whose UnitCombat component is named by combatName. The
	/// component's range parameter is stored as an integer string.
	/// </summary>
	private ChessmanData combatData(string combatName, int range){
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 1;
		data.hp = data.maxHp = 4;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.UnitCombat;
		data.components[0].name = combatName;
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param.Add("range", range.ToString());
		return data;
	}
	
	/// <summary>
	/// Builds a leader with 99 sp whose ActionOnPoint component runs ImpFireball. Its nested param
	/// value is a JSON string with actionSP 1 and the given power.
	/// </summary>
	private ChessmanData fireballLeaderData(float power){
		ChessmanData data = new ChessmanData();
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
		data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\": \"" + power.ToString() + "\"}";
		return data;
	}
}
