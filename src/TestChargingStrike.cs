/*
 * A Unity gameplay test for the ChargingStrike condition, which raises a unit's power at the end
 * of a battle in which it did not attack. startTest waits for the hero to be idle, then runs seven
 * case groups one after another. Each case resets the shared battlefield in gm.bf, seeds it with
 * start data that the local builders create and serialize with toJson, then passes turns and
 * compares power or hp against hand-computed values with test. Every case depends on that reset,
 * so the cases do not carry state into one another and can be reordered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

public class TestChargingStrike : GamePlayTestScript
{
	/// <summary>
	/// Each case runs through StartCoroutine and is awaited with yield return, so a group closes
	/// only after its coroutine finishes and the next case never overlaps the battlefield of the
	/// last.
	/// </summary>
	public override IEnumerator startTest()
	{
		// Setup waits for heroIdle so the first reset and any hand plays happen when the hero can
		// act.
		yield return waitForState("heroIdle");
		
		startTestCaseGroup("Test PowerAura");
		yield return StartCoroutine(testWithPowerAura());
		endTestCaseGroup();
		
		startTestCaseGroup("Test ChargingStrike");
		yield return StartCoroutine(testChargingStrike());
		endTestCaseGroup();
		
		startTestCaseGroup("Test when dispelled");
		yield return StartCoroutine(testWhenDispelled());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with shackled");
		yield return StartCoroutine(testWithShackled());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with strike back");
		yield return StartCoroutine(testWithStrikeBack1());
		yield return StartCoroutine(testWithStrikeBack2());
		endTestCaseGroup();
		
		startTestCaseGroup("Test with dual strike");
		yield return StartCoroutine(testWithDualStrike());
		endTestCaseGroup();
		
		startTestCaseGroup("Test merge");
		yield return StartCoroutine(testMerge());
		endTestCaseGroup();
	}
	
	/// <summary>
	/// Places an aura unit (power 0, aura bonus 1), passes one turn, then plays a ChargingStrike
	/// unit with power 1 and bonus 1 beside it.
	/// </summary>
	IEnumerator testWithPowerAura()
	{
		var points = new Vector3[] { 
			new Vector3(2, 2),
			new Vector3(3, 2) };
		
		resetBattlefield();
		var cards = new List<ChessmanData>();
		cards.Add(powerAuraData(1));
		cards.Add(chargingStrikeChessmanData(1, 1, 1, 1));
		resetHeroHand(cards);
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, points[0]);
		yield return pass("heroIdle");
		yield return playHandChessmanOn(1, points[1]);
		var last = gm.bf.unitController.getChessman(points[1]);
		// The expected power is originalPower + 1, the aura's bonus alone, so a charging bonus on
		// top of it counts as a failure.
		test(last.power, last.originalPower + 1, "Should not trigger charging after power conditions were merged");
		yield return null;
	}
	
	/// <summary>
	/// The hero unit starts at power 2, hp 10, charge bonus 2, and the dungeon hand holds one
	/// power-0, 50-hp unit without FirstAttack. The unit is queued in the hand but is played only
	/// after two idle passes.
	/// </summary>
	IEnumerator testChargingStrike()
	{
		var points = new Vector3[] { 
			new Vector3(2, 2),
			new Vector3(3, 2) };
		var additionPower = 2;
		
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chargingStrikeChessmanData(2, 10, 10, additionPower).toJson();
		
		resetBattlefield(startData);
		var cards = new List<ChessmanData>();
		cards.Add(defaultData(0, 50, 50, false));
		resetDungeonHand(cards);
		
		var chessman1 = gm.bf.unitController.getChessman(points[0]);
		var oldPower1 = chessman1.power;
		yield return pass("heroIdle");
		// With no enemy on the board, one pass should raise power from 2 to 4.
		test(chessman1.power, oldPower1 + additionPower, "Chessman 1 should be added power when battle end");
		yield return pass("heroIdle");
		// A second idle pass must leave power at 4, so the bonus is applied once and does not
		// stack per turn.
		test(chessman1.power, oldPower1 + additionPower, "Chessman 1 shouldn't be added power twice when battle end");
		
		// The dungeon unit goes to (3,2), next to the hero unit at (2,2), so the next battle has a
		// target.
		yield return playDungeonHandOn(0, points[1]);
		yield return pass("heroIdle");
		var chessman2 = gm.bf.unitController.getChessman(points[1]);
		// maxHp is used as the starting hp because the unit was built with hp equal to maxHp (50).
		var oldHp2 = chessman2.maxHp;
		test(chessman1.power, oldPower1, "Chessman 1 should be removed power if having attacked");
		// The single hit should use the charged power: 50 - 2 - 2 = 46. Afterwards the hero unit's
		// power is expected back at 2.
		test(chessman2.hp, oldHp2 - oldPower1 - additionPower, "Chessman 2 should be attacked");
		
		// Record the hp after the first hit so the next check measures only the second battle.
		oldHp2 = chessman2.hp;
		yield return pass("heroIdle");
		test(chessman1.power, oldPower1, "Chessman 1 shouldn't be added power if having attacked");
		// In the following battle the unit attacks again and was not charged, so the hit is base
		// power only: 46 - 2 = 44.
		test(chessman2.hp, oldHp2 - oldPower1, "Chessman 2 should be attacked");
	}
	
	/// <summary>
	/// Uses a dispel action, supplied as the second argument of resetHeroHand, on a charged unit.
	/// The unit starts at power 2 with charge bonus 2.
	/// </summary>
	IEnumerator testWhenDispelled()
	{
		var points = new Vector3[] { 
			new Vector3(2, 2) };
		var additionPower = 2;
		
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chargingStrikeChessmanData(2, 10, 10, additionPower).toJson();
		resetBattlefield(startData);
		
		var cards = new List<ChessmanData>();
		cards.Add(dispelLeaderData());
		resetHeroHand(null, cards);
		var chessman = gm.bf.unitController.getChessman(points[0]);
		// The power is read before any pass, so it is the uncharged value that the dispel check
		// compares against.
		var oldPower = chessman.power;
		yield return pass("heroIdle");
		// This only checks that some bonus was applied, not its size.
		test(chessman.power > chessman.originalPower, true, "Should increase power if chessman didn't attack");
		yield return useLeaderSkillOn(0, points[0]);
		// After the dispel at the unit's point, power must fall back to the pre-charge value of 2.
		test(chessman.power, oldPower, "Chessman shouldn't be added power when dispelled");
	}
	
	/// <summary>
	/// An enemy with a Shackle BattleStart component and power 0 stands beside the charging unit.
	/// The expected result is that the charge is still granted after the battle, going from 2 to 4.
	/// </summary>
	IEnumerator testWithShackled()
	{
		var points = new Vector3[] { 
			new Vector3(2, 2),
			new Vector3(3, 2) };
		var additionPower = 2;
		
		var startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = chargingStrikeChessmanData(2, 10, 10, additionPower).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = shackleChessmanData(0, 10, 10).toJson();
		resetBattlefield(startData);
		
		var chessman = gm.bf.unitController.getChessman(points[0]);
		var oldPower = chessman.power;
		yield return pass("heroIdle");
		test(chessman.power, oldPower + additionPower, "Chessman should be added power when battle end");
		yield break;
	}
	
	/// <summary>
	/// The hero unit combines StrikeBack and ChargingStrike (power 2, hp 10, bonus 2). After one
	/// idle pass charges it, the dungeon plays a power-2, 50-hp unit with FirstAttack.
	/// </summary>
	IEnumerator testWithStrikeBack1()
	{
		var points = new Vector3[] { 
			new Vector3(2, 2),
			new Vector3(3, 2) };
		var additionPower = 2;
		
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = strikeBackChessmanData(2, 10, 10, additionPower).toJson();
		resetBattlefield(startData);
		
		var cards = new List<ChessmanData>();
		cards.Add(defaultData(2, 50, 50, true));
		resetDungeonHand(cards);
		
		var chessman1 = gm.bf.unitController.getChessman(points[0]);
		var oldPower1 = chessman1.power;
		yield return pass("heroIdle");
		yield return playDungeonHandOn(0, points[1]);
		yield return pass("heroIdle");
		var chessman2 = gm.bf.unitController.getChessman(points[1]);
		test(chessman1.power, oldPower1, "Chessman 1 should be removed power if having attacked");
		// Both the strike back and the normal attack are expected to hit at the charged power 4:
		// 50 - 2 * 4 = 42.
		test(chessman2.hp, chessman2.maxHp - 2 * (oldPower1 + additionPower), "Chessman 2 should be striked back and normal attacked");
		yield break;
	}
	
	/// <summary>
	/// This case is the same as the previous one except that the hero unit's hp is 2, which equals
	/// the attacker's power of 2.
	/// </summary>
	IEnumerator testWithStrikeBack2()
	{
		var points = new Vector3[] { 
			new Vector3(2, 2),
			new Vector3(3, 2) };
		var additionPower = 2;
		
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = strikeBackChessmanData(2, 2, 10, additionPower).toJson();
		resetBattlefield(startData);
		
		var cards = new List<ChessmanData>();
		cards.Add(defaultData(2, 50, 50, true));
		resetDungeonHand(cards);
		
		var chessman1 = gm.bf.unitController.getChessman(points[0]);
		var oldPower1 = chessman1.power;
		yield return pass("heroIdle");
		yield return playDungeonHandOn(0, points[1]);
		yield return pass("heroIdle");
		var chessman2 = gm.bf.unitController.getChessman(points[1]);
		// Only one charged hit is expected here: 50 - (2 + 2) = 46.
		test(chessman2.hp, chessman2.maxHp - (oldPower1 + additionPower), "Chessman 2 should be attacked");
		yield break;
	}
	
	/// <summary>
	/// The hero unit combines DualStrike and ChargingStrike. After one charging pass it meets a
	/// power-0, 50-hp unit.
	/// </summary>
	IEnumerator testWithDualStrike()
	{
		var points = new Vector3[] { 
			new Vector3(2, 2),
			new Vector3(3, 2) };
		var additionPower = 2;
		
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = dualStrikeChessmanData(2, 10, 10, additionPower).toJson();
		resetBattlefield(startData);
		
		var cards = new List<ChessmanData>();
		cards.Add(defaultData(0, 50, 50, false));
		resetDungeonHand(cards);
		
		var chessman1 = gm.bf.unitController.getChessman(points[0]);
		var oldPower1 = chessman1.power;
		yield return pass("heroIdle");
		yield return playDungeonHandOn(0, points[1]);
		yield return pass("heroIdle");
		var chessman2 = gm.bf.unitController.getChessman(points[1]);
		var oldHp2 = chessman2.maxHp;
		test(chessman1.power, oldPower1, "Chessman 1 should be removed power if having attacked");
		// Both strikes are expected at the charged power: 50 - 2 * (2 + 2) = 42. After the battle,
		// power is back to 2.
		test(chessman2.hp, oldHp2 - 2 * (oldPower1 + additionPower), "Chessman 2 should be attacked twice");
		yield break;
	}
	
	/// <summary>
	/// Two identical ChargingStrike conditions are attached directly through cm.addCondition to a
	/// plain unit with power 2, with no card play involved.
	/// </summary>
	IEnumerator testMerge()
	{
		var points = new Vector3[] { 
			new Vector3(2, 2) };
		var additionPower = 2;
		
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(2, 4, 4, false).toJson();
		
		resetBattlefield(startData);
		
		var chessman = gm.bf.unitController.getChessman(points[0]);
		var oldPower = chessman.power;
		chessman.cm.addCondition(chargingStrikeData(additionPower));
		chessman.cm.addCondition(chargingStrikeData(additionPower));
		// Both conditions must remain as separate IModifyPower entries rather than being merged
		// into one.
		test(chessman.cm.getConditions<IModifyPower>().Count, 2, "Should keep 2 conditions");
		yield return pass("heroIdle");
		// Each condition contributes its own bonus: 2 + 2 + 2 = 6.
		test(chessman.power, oldPower + additionPower + additionPower, "Chessman should be added power twice");
		yield return pass("heroIdle");
		// A second idle pass must keep power at 6, so neither condition applies twice.
		test(chessman.power, oldPower + additionPower + additionPower, "Chessman shouldn't be added power twice");
		yield return null;
	}
	
	/// <summary>
	/// Builds a plain unit that has a MoveToBattlefield action, so it can be played from a hand,
	/// and AttackNearOne combat. power and originalPower are set to the same value. conditions is
	/// assigned only when isFirstAttack is true; otherwise it is left unassigned.
	/// </summary>
	ChessmanData defaultData(float power, float hp, float maxHp, bool isFirstAttack)
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.UnitCombat;
		data.components[1].name = "AttackNearOne";
		if (isFirstAttack) {
			data.conditions = new ConditionData[1];
			data.conditions[0] = new ConditionData();
			data.conditions[0].name = "FirstAttack";
		}
		return data;
	}
	
	/// <summary>
	/// Builds the same unit shape as defaultData plus one ChargingStrike condition. Its
	/// additionPower parameter is stored as the float's string form, so 2 becomes "2".
	/// </summary>
	ChessmanData chargingStrikeChessmanData(float power, float hp, float maxHp, float additionPower)
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.UnitCombat;
		data.components[1].name = "AttackNearOne";
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "ChargingStrike";
		data.conditions[0].param = new Dictionary<string, string>();
		data.conditions[0].param["additionPower"] = additionPower.ToString();
		return data;
	}

	/// <summary>
	/// Builds a unit that has only a combat component and no MoveToBattlefield, so the tests place
	/// it only through battlefield start data. Its conditions are StrikeBack and then
	/// ChargingStrike.
	/// </summary>
	ChessmanData strikeBackChessmanData(float power, float hp, float maxHp, float additionPower)
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.UnitCombat;
		data.components[0].name = "AttackNearOne";
		data.conditions = new ConditionData[2];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "StrikeBack";
		data.conditions[1] = new ConditionData();
		data.conditions[1].name = "ChargingStrike";
		data.conditions[1].param = new Dictionary<string, string>();
		data.conditions[1].param["additionPower"] = additionPower.ToString();
		return data;
	}

	/// <summary>
	/// Builds the same layout as strikeBackChessmanData, with DualStrike in place of StrikeBack.
	/// </summary>
	ChessmanData dualStrikeChessmanData(float power, float hp, float maxHp, float additionPower)
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.UnitCombat;
		data.components[0].name = "AttackNearOne";
		data.conditions = new ConditionData[2];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "DualStrike";
		data.conditions[1] = new ConditionData();
		data.conditions[1].name = "ChargingStrike";
		data.conditions[1].param = new Dictionary<string, string>();
		data.conditions[1].param["additionPower"] = additionPower.ToString();
		return data;
	}

	/// <summary>
	/// Builds a unit whose BattleStart component is named Shackle. It has no move action and is
	/// placed only as dungeon start data.
	/// </summary>
	ChessmanData shackleChessmanData(float power, float hp, float maxHp)
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.UnitCombat;
		data.components[0].name = "AttackNearOne";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.BattleStart;
		data.components[1].name = "Shackle";
		return data;
	}
	
	/// <summary>
	/// Builds a standalone ChargingStrike condition with a new dictionary on each call, so the two
	/// calls in testMerge add two distinct objects. Using Add is safe here because the dictionary
	/// starts empty.
	/// </summary>
	ConditionData chargingStrikeData(float additionPower)
	{
		ConditionData data = new ConditionData();
		data.name = "ChargingStrike";
		data.param = new Dictionary<string, string>();
		data.param.Add("additionPower", additionPower.ToString());
		return data;
	}

	/// <summary>
	/// Builds a unit with power 0 and hp 1 whose Aura component carries the additionPower
	/// parameter. In testWithPowerAura its only power effect comes from the aura.
	/// </summary>
	ChessmanData powerAuraData(float additionPower)
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = data.maxHp = 1;
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.Aura;
		data.components[1].name = "PowerAura";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param["additionPower"] = additionPower.ToString();
		return data;
	}

	/// <summary>
	/// Builds a leader card with sp and maxSp of 99. Its single ActionOnPoint component names
	/// ImpDispel and passes its own settings as a nested JSON string whose actionSP is "1".
	/// </summary>
	ChessmanData dispelLeaderData()
	{
		ChessmanData last = new ChessmanData();
		last.type = Chessman.ChessmanType.Leader;
		last.atlas = "chessman atlas 0";
		last.sprite = "head hero mage";
		last.type = Chessman.ChessmanType.Leader;
		last.sp = last.maxSp = 99;
		last.components = new ChessmanComponentData[1];
		last.components[0] = new ChessmanComponentData();
		last.components[0].type = ChessmanComponent.Type.ChessmanAction;
		last.components[0].name = "ActionOnPoint";
		last.components[0].param = new Dictionary<string, string>();
		last.components[0].param["name"] = "ImpDispel";
		last.components[0].param["param"] = "{\"actionSP\": \"1\"}";
		return last;
	}
}
