/*
 * Tests the Slam DidTakeDamage component by comparing hit points before and after a turn. Each
 * case places a piece built by slamChessmanData against enemies from defaultData, passes once from
 * heroIdle, and checks hp with test. The named groups cover an adjacent attacker, ranged
 * penetration attackers, an enemy out of reach, a Slam piece hit by a dispel leader skill first,
 * and damage from an Alert component rather than from combat. Both builders take the combat
 * component's name as a string and add a range of 4 only for PenetrationAttack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestSlam : GamePlayTestScript {
	
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		
		startTestCaseGroup("Test with attacking");
		yield return StartCoroutine(testWithAttackNearOne());
		yield return StartCoroutine(testWithPenetrationAttack());
		endTestCaseGroup();
		
		startTestCaseGroup("Test without attacking");
		yield return StartCoroutine(testWithoutAttacking());
		endTestCaseGroup();
		
		startTestCaseGroup("Test when dispelled");
		yield return StartCoroutine(testWhenDispelled());
		endTestCaseGroup();
		
		startTestCaseGroup("Test other damages");
		yield return StartCoroutine(testOtherDamages());
		endTestCaseGroup();
	}
	
	IEnumerator testWithAttackNearOne()
	{
		Vector3[] points = new Vector3[2]
		{
			new Vector3(0,0),
			new Vector3(1,0)
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2]
		{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon),
		};
		startData[0].customize = this.slamChessmanData(1, 4, 4, "AttackNearOne").toJson();
		startData[1].customize = this.defaultData(1, 4, 4, "AttackNearOne").toJson();
		
		resetBattlefield(startData);
		
		// The hero's hp is read before the pass, so an equal value afterwards means no damage
		// landed on it during the turn.
		Chessman hero = gm.bf.unitController.getChessman(points[0]);
		float oldHp = hero.hp;
		
		yield return pass("heroIdle");
		test(hero.hp, oldHp, "Chessman shouldn't be attacked when the enemy is stunned");
	}
	
	IEnumerator testWithPenetrationAttack()
	{
		Vector3[] points = new Vector3[3]
		{
			new Vector3(0,0),
			new Vector3(2,0),
			new Vector3(4,0),
		};
		
		// Both dungeon attackers stand on the x axis, at 2 and 4, within the range 4 that the
		// builders give PenetrationAttack.
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3]
		{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon),
		};
		startData[0].customize = this.slamChessmanData(1, 4, 4, "PenetrationAttack").toJson();
		startData[1].customize = this.defaultData(1, 4, 4, "PenetrationAttack").toJson();
		startData[2].customize = this.defaultData(1, 4, 4, "PenetrationAttack").toJson();
		
		resetBattlefield(startData);
		
		Chessman hero = gm.bf.unitController.getChessman(points[0]);
		float oldHp = hero.hp;
		
		yield return pass("heroIdle");
		test(hero.hp, oldHp, "Chessman shouldn't be attacked when enemies are stunned");
	}
	
	IEnumerator testWithoutAttacking()
	{
		// The enemy uses AttackNearOne as in the adjacent case, but it stands at (4,0) instead of
		// (1,0).
		Vector3[] points = new Vector3[2]
		{
			new Vector3(0,0),
			new Vector3(4,0),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2]
		{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon),
		};
		startData[0].customize = this.slamChessmanData(1, 4, 4, "AttackNearOne").toJson();
		startData[1].customize = this.defaultData(1, 4, 4, "AttackNearOne").toJson();
		
		resetBattlefield(startData);
		
		Chessman hero = gm.bf.unitController.getChessman(points[0]);
		float oldHp = hero.hp;
		
		yield return pass("heroIdle");
		test(hero.hp, oldHp, "Chessman shouldn't be attacked when enemies are stunned");
	}
	
	IEnumerator testWhenDispelled()
	{
		Vector3[] points = new Vector3[2]
		{
			new Vector3(0,0),
			new Vector3(1,0),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2]
		{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon),
		};
		startData[0].customize = this.slamChessmanData(1, 4, 4, "AttackNearOne").toJson();
		startData[1].customize = this.defaultData(1, 4, 4, "AttackNearOne").toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> handA = new List<ChessmanData>();
		handA.Add(this.dispelLeaderData());
		// The hand list is null, and the dispel leader is passed as the second argument.
		resetHeroHand(null, handA);
		
		// The leader skill targets the Slam piece at (0,0) before the turn; the case then expects
		// the adjacent enemy of power 1 to take the hero's hp from 4 to 3.
		yield return this.useLeaderSkillOn(0, points[0]);
		
		Chessman hero = gm.bf.unitController.getChessman(points[0]);
		float oldHp = hero.hp;
		
		yield return pass("heroIdle");
		test(hero.hp, oldHp - 1, "Chessman should be attacked");
	}
	
	IEnumerator testOtherDamages()
	{
		float alertPower = 1;
		Vector3[] points = new Vector3[2]
		{
			new Vector3(0,0),
			new Vector3(1,1),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1]
		{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
		};
		// Here the Slam piece belongs to the dungeon side, with power 0 and hp 1 of 1.
		startData[0].customize = this.slamChessmanData(0, 1, 1, "AttackNearOne").toJson();
		
		resetBattlefield(startData);
		
		Chessman dungeon0 = gm.bf.unitController.getChessman(points[0]);
		// Alert is added to the live piece at runtime, with percent 100 and power 1 passed as
		// string parameters.
		ChessmanComponentData alertData = new ChessmanComponentData();
		alertData.type = ChessmanComponent.Type.DidEnterBattlefield;
		alertData.name = "Alert";
		alertData.param = new Dictionary<string, string>();
		alertData.param["percent"] = "100";
		alertData.param["power"] = alertPower.ToString();
		dungeon0.addComponent(alertData);
		
		List<ChessmanData> handA = new List<ChessmanData>();
		handA.Add(defaultData(1, 99, 99, "AttackNearOne"));
		resetHeroHand(handA, null);
		
		yield return this.heroDrawFullHand();
		yield return this.playHandChessmanOn(0, points[1]);
		
		Chessman hero = gm.bf.unitController.getChessman(points[1]);
		// The entering hero has hp 99, so alert damage of 1 leaves 98; a null result from
		// getConditions is read as no IDisableCombat condition added.
		test(hero.hp, hero.maxHp - alertPower, "C1 should take damage from alert of c0");
		test(hero.cm.getConditions<IDisableCombat>(), null, "Should not add stunned to c1 since it isn't an UnitCombat");
		
		yield return pass("heroIdle");
		// Dungeon0 has maxHp 1 and the hero has power 1, so the expected hp is 0.
		test(dungeon0.hp, dungeon0.maxHp - hero.power, "No stunned on c1, should attack c0");
	}
	
	/// <summary>
	/// Builds an enemy unit with the MoveToBattlefield action and a UnitCombat component named by
	/// combatName.
	/// </summary>
	private ChessmanData defaultData(float power, float hp, float maxHp, string combatName)
	{
		ChessmanData cd = new ChessmanData();
		cd.id = "0";
		cd.type = Chessman.ChessmanType.Unit;
		cd.atlas = "chessman atlas 0";
		cd.sprite = "chessman 0";
		cd.power = cd.originalPower = power;
		cd.hp = hp;
		cd.maxHp = maxHp;
		
		cd.components = new ChessmanComponentData[2];
		cd.components[0] = new ChessmanComponentData();
		cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
		cd.components[0].name = "MoveToBattlefield";
		
		cd.components[1] = new ChessmanComponentData();
		cd.components[1].type = ChessmanComponent.Type.UnitCombat;
		cd.components[1].name = combatName;
		if(combatName == "PenetrationAttack")
		{
			cd.components[1].param = new Dictionary<string, string>();
			cd.components[1].param["range"] = "4";
		}

		return cd;
	}
	
	/// <summary>
	/// Builds the Slam piece with UnitCombat first and the DidTakeDamage Slam component second;
	/// unlike defaultData, it has no MoveToBattlefield action.
	/// </summary>
	private ChessmanData slamChessmanData(float power, float hp, float maxHp, string combatName)
	{
		ChessmanData cd = new ChessmanData();
		cd.id = "0";
		cd.type = Chessman.ChessmanType.Unit;
		cd.atlas = "chessman atlas 0";
		cd.sprite = "chessman 0";
		cd.power = cd.originalPower = power;
		cd.hp = hp;
		cd.maxHp = maxHp;
		
		cd.components = new ChessmanComponentData[2];
		cd.components[0] = new ChessmanComponentData();
		cd.components[0].type = ChessmanComponent.Type.UnitCombat;
		cd.components[0].name = combatName;
		if(combatName == "PenetrationAttack")
		{
			cd.components[0].param = new Dictionary<string, string>();
			cd.components[0].param["range"] = "4";
		}
		
		cd.components[1] = new ChessmanComponentData();
		cd.components[1].type = ChessmanComponent.Type.DidTakeDamage;
		cd.components[1].name = "Slam";
		
		return cd;
	}
	
	/// <summary>
	/// Builds a leader with sp and maxSp 99 whose ActionOnPoint runs ImpDispel; its nested
	/// parameters are a JSON string that sets actionSP to 1.
	/// </summary>
	private ChessmanData dispelLeaderData()
	{
		ChessmanData cd = new ChessmanData();
		
		cd.atlas = "chessman atlas 0";
		cd.sprite = "head hero mage";
		cd.type = Chessman.ChessmanType.Leader;
		cd.sp = cd.maxSp = 99;

		cd.components = new ChessmanComponentData[1];
		cd.components[0] = new ChessmanComponentData();
		cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
		cd.components[0].name = "ActionOnPoint";
		cd.components[0].param = new Dictionary<string, string>();
		cd.components[0].param["name"] = "ImpDispel";
		cd.components[0].param["param"] = "{\"actionSP\": \"1\"}";

		return cd;
	}
}
