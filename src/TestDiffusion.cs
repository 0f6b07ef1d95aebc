/*
 * Runs gameplay tests for the Diffusion condition and, in its last group, the DragonFlame
 * condition, as coroutines started from startTest. Each case places units at grid points for the
 * hero or dungeon camp, giving each one start data with a ChessmanData serialized to JSON by one
 * of the builder methods at the bottom. It then calls resetBattlefield, yields pass("heroIdle")
 * and checks hp, power or unit counts with test. Cases run one after another because each is
 * awaited through StartCoroutine inside a named test case group.
 */
using UnityEngine; 
using System.Collections;
using System.Collections.Generic;
/// <summary>
/// This script tests the Diffusion condition
/// </summary>
public class TestDiffusion : GamePlayTestScript{

	public TestDiffusion(){}
		
	/// <summary>
	/// Waits for the heroIdle state before any case runs, so the first resetBattlefield happens
	/// once the battle is ready for input.
	/// </summary>
	public override IEnumerator startTest(){
		yield return waitForState("heroIdle");
		
		startTestCaseGroup("Test CrossOne");
		yield return StartCoroutine(testCrossOne());
		yield return StartCoroutine(testDamageEvent());
		endTestCaseGroup();
		
		startTestCaseGroup("Test AttackNearOne");
		yield return StartCoroutine(testAttackNearOne());
		yield return StartCoroutine(testOneTargetAttackNearOne());
		endTestCaseGroup();
		
		startTestCaseGroup("Test RemoteAttack");
		yield return StartCoroutine(testOneTargetRemoteAttack());
		// The same remote scenario is repeated for each effect string, which only changes the
		// effect entry passed in the combat component's parameters.
		yield return StartCoroutine(testRemoteAttack("hit"));
		yield return StartCoroutine(testRemoteAttack("fireball"));
		yield return StartCoroutine(testRemoteAttack("rock"));
		endTestCaseGroup();
		
		startTestCaseGroup("Test dragon flame");
		yield return StartCoroutine(testDragonFlame());
		yield return StartCoroutine(testDragonFlameMultiTargets());
		endTestCaseGroup();
	}
	
	/// <summary>
	/// A hero with power 4, hp 1 and diffusion power 0 faces two hp-1 dungeon units. Neither
	/// dungeon unit has Taunt.
	/// </summary>
	private IEnumerator testCrossOne(){
		Vector3[] points = {
			new Vector3(2, 2),
			new Vector3(3, 3),
			new Vector3(3, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData("CrossOne", 4, 1, 0).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = tauntData(1, false).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = tauntData(1, false).toJson();
		resetBattlefield(startData);
		yield return pass("heroIdle");
		// The unit count is checked only after both pass calls have been yielded.
		yield return pass("heroIdle");
		// Three units are placed, so a count of 2 means exactly one of them is expected to be
		// removed.
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 2, "Should left a unit");
	}
	
	private IEnumerator testDamageEvent(){
		Vector3[] points = {
			new Vector3(2, 2),
			new Vector3(3, 2),
			new Vector3(3, 3),
			new Vector3(3, 1)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// Hero with power 4, hp 1 and diffusion power 1. It attacks the taunting dungeon unit at
		// (3,2), while two hp-2 hero allies at (3,3) and (3,1) carry a Defense of 1.
		startData[0].customize = testData("CrossOne", 4, 1, 1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = tauntData(2, true).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = tauntData(2, false, 1f).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
		startData[3].customize = tauntData(2, false, 1f).toJson();
		resetBattlefield(startData);
		Chessman c2 = gm.bf.unitController.getChessman(points[2]);
		Chessman c3 = gm.bf.unitController.getChessman(points[3]);
		// Enrage is attached as a DidTakeDamage component after resetBattlefield, so it goes onto
		// the live chessmen. Its amount is 10.
		ChessmanComponentData enrageData = new ChessmanComponentData();
		enrageData.type = ChessmanComponent.Type.DidTakeDamage;
		enrageData.name = "Enrage";
		enrageData.param = new Dictionary<string, string>();
		enrageData.param["amount"] = "10";
		c2.addComponent(enrageData);
		c3.addComponent(enrageData);
		
		yield return pass("heroIdle");
		// Four units going down to two means two of them are expected to be removed.
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 2, "Diffusion should kill itself");
		// tauntData sets power to 0, so 10 means exactly one Enrage trigger, even though the
		// ally's Defense of 1 equals the diffusion power of 1.
		test(c2.power, 10, "Should trigger enrage");
		test(c3.power, 10, "Should trigger enrage");		
	}
	
	private IEnumerator testAttackNearOne(){
		Vector3[] points = {
			Vector3.zero,
			new Vector3(1, 1),
			new Vector3(1, 0),
			new Vector3(2, 0),
			new Vector3(2, 1),
			new Vector3(0, 1),
			new Vector3(0, 2),
			new Vector3(1, 2),
			new Vector3(2, 2)
		};
		// Kept in a local so the hp assertion below subtracts the same value that is serialized
		// into the condition.
		float diffusionPower = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// Hero at the origin with power 1 and hp 2 attacks the taunting dungeon unit at (1,1),
		// which has hp 2. Seven hp-1 hero allies surround it.
		startData[0].customize = testData("AttackNearOne", 1, 2, diffusionPower).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = tauntData(2, true).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = tauntData(1, false).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero);
		startData[3].customize = tauntData(1, false).toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Hero);
		startData[4].customize = tauntData(1, false).toJson();
		startData[5] = new DungeonChessmanStartData("0", points[5], DCPlayer.Camp.Hero);
		startData[5].customize = tauntData(1, false).toJson();
		startData[6] = new DungeonChessmanStartData("0", points[6], DCPlayer.Camp.Hero);
		startData[6].customize = tauntData(1, false).toJson();
		startData[7] = new DungeonChessmanStartData("0", points[7], DCPlayer.Camp.Hero);
		startData[7].customize = tauntData(1, false).toJson();
		startData[8] = new DungeonChessmanStartData("0", points[8], DCPlayer.Camp.Hero);
		// Only this ally, at (2,2), gets a Defense of 1.
		startData[8].customize = tauntData(1, false, 1).toJson();
		resetBattlefield(startData);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		
		yield return pass("heroIdle");
		// The attacker's hp is expected to drop from 2 to 1.
		test(c0.hp, c0.maxHp - diffusionPower, "Diffusion should apply one self");
		// The target is expected to lose only the attacker's power, 2 - 1 = 1, with no extra
		// diffusion damage.
		test(c1.hp, c1.maxHp - c0.power, "Diffusion should not work on target");
		// Nine units going down to two implies that all seven hp-1 allies, including the defended
		// one at (2,2), are expected to be removed.
		test(gm.bf.unitController.getChessmanList(UnitController.CapabilityFilterLevel.All).Count, 2, "Diffusion should work to allies");
	}
	
	private IEnumerator testOneTargetAttackNearOne(){
		Vector3[] points = {
			new Vector3(2, 2),
			new Vector3(3, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData("AttackNearOne", 1, 2, 1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = tauntData(4, false).toJson();
		resetBattlefield(startData);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		
		yield return pass("heroIdle");
		// With no other units near, the lone hp-4 target is expected to end at 4 - 1 = 3.
		test(c1.hp, c1.maxHp - c0.power, "Diffusion should not work on target");
	}
	
	private IEnumerator testRemoteAttack(string effect){
		Vector3[] points = {
			new Vector3(2, 2),
			new Vector3(0, 0),
			new Vector3(1, 0),
			new Vector3(0, 1),
			new Vector3(1, 1)
		};
		// Diffusion power 2 against hp-4 bystanders is expected to leave each of them at 2.
		float diffusionPower = 2;
		Dictionary<string, string> remoteParam = new Dictionary<string, string>();
		remoteParam["effect"] = effect;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData("RemoteAttack", 1, 2, diffusionPower, remoteParam).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		// The taunting target at (0,0) sits in a 2x2 block with three hp-4 dungeon units at (1,0),
		// (0,1) and (1,1). Only those three are checked.
		startData[1].customize = tauntData(4, true).toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[2].customize = tauntData(4, false).toJson();
		startData[3] = new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Dungeon);
		startData[3].customize = tauntData(4, false).toJson();
		startData[4] = new DungeonChessmanStartData("0", points[4], DCPlayer.Camp.Dungeon);
		startData[4].customize = tauntData(4, false).toJson();
		resetBattlefield(startData);

		Chessman c2 = gm.bf.unitController.getChessman(points[2]);
		Chessman c3 = gm.bf.unitController.getChessman(points[3]);
		Chessman c4 = gm.bf.unitController.getChessman(points[4]);
		
		yield return pass("heroIdle");
		test(c2.hp, c2.maxHp - diffusionPower, "Diffusion should work");
		test(c3.hp, c3.maxHp - diffusionPower, "Diffusion should work");
		test(c4.hp, c4.maxHp - diffusionPower, "Diffusion should work");
	}
	
	/// <summary>
	/// The single-target remote case expects the hp-4 target to lose only the attacker's power of
	/// 1, ending at 3.
	/// </summary>
	private IEnumerator testOneTargetRemoteAttack(){
		Vector3[] points = {
			new Vector3(2, 2),
			new Vector3(0, 0)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = testData("RemoteAttack", 1, 2, 1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = tauntData(4, false).toJson();
		resetBattlefield(startData);

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		
		yield return pass("heroIdle");
		test(c1.hp, c1.maxHp - c0.power, "Diffusion should not work on target");
	}
	
	/// <summary>
	/// The attacker carries the tag tag_dragon and the DragonFlame condition. Its only opponent has
	/// hp 4 and no tag.
	/// </summary>
	private IEnumerator testDragonFlame(){
		Vector3[] points = {
			new Vector3(2, 2),
			new Vector3(3, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = dragonFlameData(1, 4, 1, "tag_dragon").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		// A null tag name makes tagData leave the tag array unset.
		startData[1].customize = tagData(4, null).toJson();
		resetBattlefield(startData);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		yield return pass("heroIdle");
		// The attacker's hp is expected to stay at its maximum of 4.
		test(c0.hp, c0.maxHp, "DragonFlame should not hurt tag_dragon");
	}
	
	/// <summary>
	/// Nine units fill a 3x3 block from (2,2) to (4,3). The tagged attacker is at (2,2) and the
	/// only dungeon unit is at (3,2). The other seven are untagged hero allies with hp 4.
	/// </summary>
	private IEnumerator testDragonFlameMultiTargets(){
		Vector3[] points = {
			new Vector3(2, 2),
			new Vector3(3, 2),
			new Vector3(2, 1),
			new Vector3(3, 1),
			new Vector3(4, 1),
			new Vector3(4, 2),
			new Vector3(2, 3),
			new Vector3(3, 3),
			new Vector3(4, 3)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = dragonFlameData(1, 4, 1, "tag_dragon").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = tagData(4, null).toJson();
		// Indexes 0 and 1 are filled above, so the loop starts at 2 and covers every ally.
		for (int i =2; i < points.Length; i++){
			startData[i] = new DungeonChessmanStartData("0", points[i], DCPlayer.Camp.Hero);
			startData[i].customize = tagData(4, null).toJson();
		}
		
		
		resetBattlefield(startData);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		yield return pass("heroIdle");
		test(c0.hp, c0.maxHp, "DragonFlame should not hurt tag_dragon");
		// Each untagged ally is expected to lose exactly 1 hp, from 4 to 3.
		for (int i = 2; i < points.Length; i++){
			Chessman c = gm.bf.unitController.getChessman(points[i]);
			test(c.hp, c.maxHp -1, "Chesssman without tag should take damages");
		}
	}
	
	/// <summary>
	/// Builds a unit whose single UnitCombat component is named by combatName. It carries one
	/// Diffusion condition whose diffusionPower parameter is the float written as a string, for
	/// example 1 becomes "1".
	/// </summary>
	private ChessmanData testData(string combatName, float power, float hp, float diffusionPower, 
			Dictionary<string, string> param = null){
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = hp;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.UnitCombat;
		data.components[0].name = combatName;
		// Without param the component's param is left unassigned rather than set to an empty
		// dictionary.
		if(param != null){
			data.components[0].param = param;
		}
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Diffusion";
		data.conditions[0].param = new Dictionary<string, string>();
		data.conditions[0].param["diffusionPower"] = diffusionPower.ToString();
		
		return data;
	}
	
	/// <summary>
	/// Builds a power-0 unit with the given hp. Its condition array may be empty. Taunt is added
	/// without parameters, and Defense is added only when defense is above 0, with that value as
	/// reduceAmount.
	/// </summary>
	private ChessmanData tauntData(float hp, bool hasTaunt, float defense = 0){
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = hp;
		data.maxHp = hp;
		List<ConditionData> conditionDatas = new List<ConditionData>();
		if(hasTaunt){
			ConditionData taunt = new ConditionData();
			taunt.name = "Taunt";
			conditionDatas.Add(taunt);
		}
		if(defense > 0){
			ConditionData d = new ConditionData();
			d.name = "Defense";
			d.param = new Dictionary<string, string>();
			d.param["reduceAmount"] = defense.ToString();
			conditionDatas.Add(d);
		}
		data.conditions = conditionDatas.ToArray();
		return data;
	}
	
	/// <summary>
	/// Builds a power-0 unit whose only component is the MoveToBattlefield action. It is tagged
	/// only when tagName is non-empty.
	/// </summary>
	private ChessmanData tagData(float hp, string tagName){
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = hp;
		if(!string.IsNullOrEmpty(tagName)){
			data.tag = new string[]{tagName};
		}
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		return data;
	}
	
	/// <summary>
	/// Builds a tagged unit with MoveToBattlefield first and AttackNearOne second, plus a
	/// DragonFlame condition that has no parameters.
	/// </summary>
	private ChessmanData dragonFlameData(float power, float hp, float diffusionPower, string tagName){
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = data.maxHp = hp;
		if(!string.IsNullOrEmpty(tagName)){
			data.tag = new string[]{tagName};
		}
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.UnitCombat;
		data.components[1].name = "AttackNearOne";
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "DragonFlame";
		return data;
	}
}
