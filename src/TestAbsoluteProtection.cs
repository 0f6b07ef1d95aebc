/*
 * Runs gameplay tests of the AbsoluteProtection condition as one coroutine. startTest waits for
 * the heroIdle state, then runs each case in turn inside named groups. Most cases rebuild the
 * battlefield from start data and place a hero chessman that has the condition with a damage
 * value. They then cause damage through a neighbour's attack, a played card, a leader skill,
 * poison or a detonation, and compare the chessman's hp with an expected number. The private
 * builders at the end make the ChessmanData and ConditionData that the cases serialize with toJson
 * or add directly.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestAbsoluteProtection : GamePlayTestScript
{
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test when attacked");
		// Yielding on StartCoroutine holds startTest until that case's coroutine finishes, so
		// cases run one after another on the shared battlefield.
		yield return StartCoroutine(testWhenNormalAttacked());
		yield return StartCoroutine(testWhenAttackedByAssault());
		yield return StartCoroutine(testWhenAttackedByDetonation());
		yield return StartCoroutine(testWhenAttackedByPoison());
		yield return StartCoroutine(testWhenAttackedByHeroSkill());
		yield return StartCoroutine(testWhenAttackedByCriticalStrike());
		endTestCaseGroup();

		startTestCaseGroup("Test when dispelled");
		yield return StartCoroutine(testWhenDispelled());
		endTestCaseGroup();

		startTestCaseGroup("Test with defense");
		yield return StartCoroutine(testWithDefense1());
		yield return StartCoroutine(testWithDefense2());
		yield return StartCoroutine(testWithDefense3());
		endTestCaseGroup();

		startTestCaseGroup("Test with dodging");
		yield return StartCoroutine(testWithDodging1());
		yield return StartCoroutine(testWithDodging2());
		endTestCaseGroup();

		startTestCaseGroup("Test merge");
		yield return StartCoroutine(testMerge());
		endTestCaseGroup();
	}

	private IEnumerator testWhenNormalAttacked()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
			new Vector3(3, 2),
		};
		float damage = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		// The attacker at (2,2) has power 5 and stands next to the protected chessman at (3,2).
		startData[0].customize = defaultData(5, 10, 10).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		// The protected chessman has power 0, hp 10 of 10, and an AbsoluteProtection condition
		// whose damage parameter is 1.
		startData[1].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();
		resetBattlefield(startData);

		// The reference is taken before the turn passes, so its hp can be read after the attack
		// resolves.
		Chessman c = gm.bf.unitController.getChessman(points[1]);
		yield return pass("heroIdle");
		// A power 5 hit is expected to leave 10 - 1 = 9 hp. The subtraction from maxHp works
		// because hp starts equal to maxHp.
		test(c.hp, c.maxHp - damage, "Chessman should be attacked with 1 damage");
	}

	private IEnumerator testWhenAttackedByAssault()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
			new Vector3(3, 2),
		};
		float damage = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[0].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();
		resetBattlefield(startData);
		List<ChessmanData> chessmanList = new List<ChessmanData>();
		// The Assault card has power 0, but its Assault effect on entering the battlefield carries
		// minPower 3 and maxPower 5.
		chessmanList.Add(assaultChessmanData(0, 10, 10));
		resetDungeonHand(chessmanList);

		Chessman c = gm.bf.unitController.getChessman(points[1]);
		yield return pass("heroIdle");
		// The card is played onto (2,2), next to the protected chessman, and the expected hp is
		// still 10 - 1 = 9.
		yield return playDungeonHandOn(0, points[0]);
		test(c.hp, c.maxHp - damage, "Chessman should be attacked with 1 damage");
	}

	private IEnumerator testWhenAttackedByDetonation()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
			new Vector3(3, 2),
		};
		float damage = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		// This chessman has power 0, only 2 hp, and a Detonation of power 5 on DidDie, so the
		// power 5 fireball exceeds its hp.
		startData[0].customize = detonationChessmanData(0, 2, 10).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();
		resetBattlefield(startData);
		List<ChessmanData> leaderList = new List<ChessmanData>();
		leaderList.Add(fireBallLeaderData());
		resetHeroHand(null, leaderList);

		Chessman c = gm.bf.unitController.getChessman(points[1]);
		// The fireball targets the detonating chessman at (2,2), not the protected one. The 9 hp
		// check on (3,2) comes after that.
		yield return useLeaderSkillOn(0, points[0]);
		test(c.hp, c.maxHp - damage, "Chessman should be attacked with 1 damage");
	}

	private IEnumerator testWhenAttackedByPoison()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
		};
		float damage = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();
		resetBattlefield(startData);

		Chessman c = gm.bf.unitController.getChessman(points[0]);
		// ChronicPoison with damage 5 is added after the reset, so the chessman has it when the
		// turn passes. The expected hp is 10 - 1 = 9.
		c.cm.addCondition(chronicPoisonData());
		yield return pass("heroIdle");
		test(c.hp, c.maxHp - damage, "Chessman should be poisoned with 1 damage");
	}

	private IEnumerator testWhenAttackedByHeroSkill()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
		};
		float damage = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();
		resetBattlefield(startData);
		List<ChessmanData> leaderList = new List<ChessmanData>();
		leaderList.Add(fireBallLeaderData());
		resetHeroHand(null, leaderList);

		Chessman c = gm.bf.unitController.getChessman(points[0]);
		// Here the power 5 fireball hits the protected chessman directly, and 9 hp is expected.
		yield return useLeaderSkillOn(0, points[0]);
		test(c.hp, c.maxHp - damage, "Chessman should be attacked with 1 damage");
	}

	private IEnumerator testWhenAttackedByCriticalStrike()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
			new Vector3(3, 2),
		};
		float damage = 1;
		float power = 5;
		float percent = 100;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2, 10, 10).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();
		resetBattlefield(startData);

		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		// CriticalStrike with power 5 at percent 100 is put on the power 2 attacker.
		c1.cm.addCondition(criticalStrikeData(power, percent));
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);

		yield return pass("heroIdle");
		// The expected hp is 10 - 1 - 1 = 8, meaning two separate hits of 1 each rather than a
		// single one.
		test(c2.hp, c2.maxHp - damage - damage, "Chessman should be attacked with 1 damage twice");
	}

	private IEnumerator testWhenDispelled()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
			new Vector3(3, 2),
		};
		float damage = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(4, 10, 10).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();
		resetBattlefield(startData);
		List<ChessmanData> leaderList = new List<ChessmanData>();
		leaderList.Add(dispelLeaderData());
		resetHeroHand(null, leaderList);

		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);

		// The dispel is used on the protected chessman before the turn passes. The test then
		// expects the attack that follows to deal the attacker's full power: 10 - 4 = 6.
		yield return useLeaderSkillOn(0, points[1]);
		yield return pass("heroIdle");
		test(c2.hp, c2.maxHp - c1.power, "Chessman 2 should be attacked with normal damage");
	}

	private IEnumerator testWithDefense1()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
			new Vector3(3, 2),
		};
		float damage = 1;
		float reduceAmount = 1 ;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(4, 10, 10).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();
		resetBattlefield(startData);

		Chessman c = gm.bf.unitController.getChessman(points[1]);
		// Defense with reduceAmount 1, a damage value of 1 and attacker power 4 is expected to
		// give 10 - 1 = 9.
		c.cm.addCondition(defenseData(reduceAmount));
		yield return pass("heroIdle");
		test(c.hp, c.maxHp - damage, "Chessman should be attacked with 1 damage");
	}

	private IEnumerator testWithDefense2()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
			new Vector3(3, 2),
		};
		float damage = 3;
		float reduceAmount = 2;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(4, 10, 10).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();
		resetBattlefield(startData);

		Chessman c1 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[1]);
		c2.cm.addCondition(defenseData(reduceAmount));
		yield return pass("heroIdle");
		// Power 4 minus reduceAmount 2 gives 2, below the damage value 3, so the expected hp is 10
		// - 4 + 2 = 8. The damage variable is not part of this check.
		test(c2.hp, c2.maxHp - c1.power + reduceAmount, "Chessman should attacked but defense some damage");
	}

	private IEnumerator testWithDefense3()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
			new Vector3(3, 2),
		};
		float damage = 3;
		float reduceAmount = 4;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(4, 10, 10).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();
		resetBattlefield(startData);

		Chessman c = gm.bf.unitController.getChessman(points[1]);
		// reduceAmount 4 equals the attacker's power of 4, so hp is expected to stay at 10.
		c.cm.addCondition(defenseData(reduceAmount));
		yield return pass("heroIdle");
		test(c.hp, c.maxHp, "Chessman shouldn't take damage");
	}

	private IEnumerator testWithDodging1()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
			new Vector3(3, 2),
		};
		float damage = 1;
		float percent = 100;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(4, 10, 10).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();
		resetBattlefield(startData);

		Chessman c = gm.bf.unitController.getChessman(points[1]);
		// At percent 100 the attack is expected to miss entirely, leaving 10 hp.
		c.cm.addCondition(dodgingData(percent));
		yield return pass("heroIdle");
		test(c.hp, c.maxHp, "Chessman should dodge attacking");
	}

	private IEnumerator testWithDodging2()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
			new Vector3(3, 2),
		};
		float damage = 1;
		float percent = 0;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(4, 10, 10).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = absoluteProtectionChessmanData(0, 10, 10, damage).toJson();
		resetBattlefield(startData);

		Chessman c = gm.bf.unitController.getChessman(points[1]);
		// At percent 0 the test expects no dodge, so the protection applies and hp ends at 9.
		c.cm.addCondition(dodgingData(percent));
		yield return pass("heroIdle");
		test(c.hp, c.maxHp - damage, "Chessman should be attacked with 1 damage");
	}

	private IEnumerator testMerge()
	{
		Vector3[] points = new Vector3[]
		{
			new Vector3(2, 2),
		};
		float damage = 2;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		// This chessman has no condition in its start data; both protections are added directly
		// below.
		startData[0].customize = defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);

		Chessman c = gm.bf.unitController.getChessman(points[0]);
		c.cm.addCondition(absoluteProtectionData(damage));
		c.cm.addCondition(absoluteProtectionData(damage));
		// Two identical AbsoluteProtection conditions are expected to appear as a single
		// ILateModifyDamage entry.
		test(c.cm.getConditions<ILateModifyDamage>().Count, 1, "Two conditions should be merged into one");
		// The check runs without waiting; the null yield keeps the method an iterator that
		// startTest can run as a coroutine.
		yield return null;
	}

	/// <summary>
	/// Builds a plain unit with id "0" and the AttackNearOne combat component, giving power and
	/// originalPower the same value.
	/// </summary>
	private ChessmanData defaultData(float power, float hp, float maxHp)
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
		return data;
	}

	/// <summary>
	/// Builds the same unit as defaultData, plus one AbsoluteProtection condition whose damage is
	/// stored as a string parameter.
	/// </summary>
	private ChessmanData absoluteProtectionChessmanData(float power, float hp, float maxHp, float damage)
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
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "AbsoluteProtection";
		data.conditions[0].param = new Dictionary<string, string>();
		data.conditions[0].param["damage"] = damage.ToString();
		return data;
	}

	/// <summary>
	/// Builds a card with MoveToBattlefield, AttackNearOne and, on DidEnterBattlefield, Assault
	/// with minPower "3" and maxPower "5".
	/// </summary>
	private ChessmanData assaultChessmanData(float power, float hp, float maxHp)
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		data.components = new ChessmanComponentData[3];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.UnitCombat;
		data.components[1].name = "AttackNearOne";
		data.components[2] = new ChessmanComponentData();
		data.components[2].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[2].name = "Assault";
		data.components[2].param = new Dictionary<string,string>();
		data.components[2].param["minPower"] = "3";
		data.components[2].param["maxPower"] = "5";
		return data;
	}

	/// <summary>
	/// Builds a unit whose DidDie component runs Detonation with power "5".
	/// </summary>
	private ChessmanData detonationChessmanData(float power, float hp, float maxHp)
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
		data.components[1].type = ChessmanComponent.Type.DidDie;
		data.components[1].name = "Detonation";
		data.components[1].param = new Dictionary<string,string>();
		data.components[1].param["power"] = "5";
		return data;
	}

	/// <summary>
	/// Builds a standalone condition for cases that add it at runtime instead of through chessman
	/// start data.
	/// </summary>
	private ConditionData absoluteProtectionData(float damage)
	{
		ConditionData data = new ConditionData();
		data.name = "AbsoluteProtection";
		data.param = new Dictionary<string, string>();
		data.param.Add("damage", damage.ToString());
		return data;
	}

	private ConditionData chronicPoisonData()
	{
		ConditionData data = new ConditionData();
		data.name = "ChronicPoison";
		data.param = new Dictionary<string, string>();
		// The poison damage of 5 is fixed here and is larger than the protection value of 1 used
		// in the poison case.
		data.param.Add("damage", "5");
		return data;
	}

	private ConditionData defenseData(float reduceAmount)
	{
		ConditionData data = new ConditionData();
		data.name = "Defense";
		data.param = new Dictionary<string, string>();
		data.param.Add("reduceAmount", reduceAmount.ToString());
		return data;
	}

	private ConditionData criticalStrikeData(float power, float percent)
	{
		ConditionData data = new ConditionData();
		data.name = "CriticalStrike";
		data.param = new Dictionary<string, string>();
		data.param.Add("power", power.ToString());
		data.param.Add("percent", percent.ToString());
		return data;
	}

	private ConditionData dodgingData(float percent)
	{
		ConditionData data = new ConditionData();
		data.name = "Dodging";
		data.param = new Dictionary<string, string>();
		data.param.Add("percent", percent.ToString());
		return data;
	}

	/// <summary>
	/// Builds a leader with sp and maxSp at 99 and an ActionOnPoint component that runs
	/// ImpFireball. Its nested param is a JSON string with actionSP 1 and power 5, so the sp easily
	/// covers the cost.
	/// </summary>
	private ChessmanData fireBallLeaderData()
	{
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
		data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\": \"5\"}";

		return data;
	}

	/// <summary>
	/// Builds the same leader shape as fireBallLeaderData, but it runs ImpDispel, and its JSON
	/// param carries only actionSP 1.
	/// </summary>
	private ChessmanData dispelLeaderData()
	{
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
		data.components[0].param["name"] = "ImpDispel";
		data.components[0].param["param"] = "{\"actionSP\": \"1\"}";

		return data;
	}
}
