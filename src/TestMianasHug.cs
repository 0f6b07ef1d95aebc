/*
 * Checks the Mianas hug leader skill, which is cast on a point. Scenarios cover an enemy target,
 * which takes damage and has its combat area changed for a turn, and an allied target, which gains
 * power. A further scenario has a hero cast followed by a dungeon cast on the same unit, and the
 * last targets a unit with no combat component. Each scenario rebuilds the board and hands, casts,
 * then advances turns with pass to check attacks afterwards. combatData adds a UnitCombat
 * component on top of defaultData, and leaderData passes damage and additionPower through a JSON
 * string.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestMianasHug: GamePlayTestScript {
	
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
		
		startTestCaseGroup("Test cast on enemy");
		yield return StartCoroutine(testCastOnEnemy());
		endTestCaseGroup();

		startTestCaseGroup("Test cast on ally");
		yield return StartCoroutine(testCastOnAlly());
		endTestCaseGroup();

		startTestCaseGroup("Test merge");
		yield return StartCoroutine(testMerge());
		endTestCaseGroup();

		startTestCaseGroup("Test cast on no combat target");
		yield return StartCoroutine(testCastOnNoCombat());
		endTestCaseGroup();
	}

	/// <summary>
	/// A dungeon RemoteAttack unit with power 1 stands at (2, 2), and a hero unit with 4 of 4 HP
	/// stands at (3, 3). Damage 2 should bring the target from 4 to 2 HP. After one pass, the hero
	/// unit is expected to be untouched. After a second pass, it is expected to have 4 - 1 = 3 HP.
	/// </summary>
	IEnumerator testCastOnEnemy() {
		float damage = 2;
		float power = 1;

		Vector3[] points = {
			new Vector3(2f, 2f), 
			new Vector3(3f, 3f)
		};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = combatData(
			"RemoteAttack",
			1f, // Power
			4f, // HP
			4f // Max HP
			).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData(
			0f, // Power
			4f, // HP
			4f // Max HP
			).toJson();
		resetBattlefield(startData);
		
		var heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData(damage, power));
		resetHeroHand(null, heroHand);
		
		var c0 = gm.bf.unitController.getChessman(points[0]);
		var c1 = gm.bf.unitController.getChessman(points[1]);
		yield return useLeaderSkillOn(0, points[0], 0);
		test(c0.hp, c0.maxHp - damage, "Should take damage");
		yield return pass("heroIdle");

		test(c1.hp, c1.maxHp, "Cannot attack chessman 1 sinece combat area was changed");
		// The skill is expected to replace the combat behaviour rather than stack a second
		// IUnitCombat component.
		test(c0.getComponents<IUnitCombat>().Count, 1, "Should have only one combat");
		yield return pass("heroIdle");

		test(c1.hp, c1.maxHp - c0.power, "Should revert combat area"); // C0 attacks c1

	}

	/// <summary>
	/// A hero AttackNearOne unit with power 1 receives additionPower 1, so its power is expected to
	/// be 1 + 1 = 2. Damage is not checked for an ally.
	/// </summary>
	IEnumerator testCastOnAlly() {
		float damage = 2;
		float power = 1;

		Vector3[] points = {new Vector3(2f, 2f)};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = combatData(
			"AttackNearOne",
			1f, // Power
			4f, // HP
			4f // Max HP
			).toJson();
		resetBattlefield(startData);
		
		var heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData(damage, power));
		resetHeroHand(null, heroHand);

		var c0 = gm.bf.unitController.getChessman(points[0]);
		yield return useLeaderSkillOn(0, points[0], 0);
		test(c0.power, c0.originalPower + power, "Should add power");
	}

	/// <summary>
	/// The hero and dungeon hands each hold the same skill. The hero cast comes first and should
	/// add power while keeping a single combat component. The dungeon cast on the same unit should
	/// then still leave one component, whose action area from the unit's point is expected to
	/// contain 4 points.
	/// </summary>
	IEnumerator testMerge() {
		Vector3 point = new Vector3(2f, 2f);
		float damage = 1;
		float power = 1;

		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", point, DCPlayer.Camp.Hero);
		startData[0].customize = combatData(
			"AttackNearOne",
			1f, // Power
			10f, // HP
			10f // Max HP
			).toJson();
		resetBattlefield(startData);
		
		var heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData(damage, power));
		resetHeroHand(null, heroHand);

		var dungeonHand = new List<ChessmanData>();
		dungeonHand.Add(leaderData(damage, power));
		resetDungeonHand(null, dungeonHand);

		var c0 = gm.bf.unitController.getChessman(point);
		yield return useLeaderSkillOn(0, point, 0);
		test(c0.power, c0.originalPower + power, "Should add power");
		test(c0.getComponents<IUnitCombat>().Count, 1, "Should change combat area");

		yield return useDungeonSkillOn(0, point, 0);
		test(c0.power, c0.power, "Should revert power");
		test(c0.getComponents<IUnitCombat>().Count, 1, "Should keep only one combat component");
		// The area is computed from the unit's current point, so the count of 4 depends on the
		// unit staying at (2, 2).
		test(c0.getComponents<IUnitCombat>()[0].getActionArea(c0.point).Count, 4, "Should reduce action area");

		yield return pass("heroIdle");
		test(c0.getComponents<IUnitCombat>().Count, 1, "Should have only one combat");
	}

	/// <summary>
	/// Neither unit has a combat component; the hero is at (2, 2) and the dungeon unit is at (2,
	/// 3). The cast targets the hero. After the first pass, the dungeon unit is expected to have
	/// lost 1 HP, which is power 0 plus additionPower 1. After the second pass, it should still
	/// have 3 HP, so the granted attack lasts only one round.
	/// </summary>
	IEnumerator testCastOnNoCombat() {
		Vector3[] points = {
			new Vector3(2f, 2f), 
			new Vector3(2f, 3f)
		};
		var startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(
			0f, // Power
			4f, // HP
			4f // Max HP
			).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(
			0f, // Power
			4f, // HP
			4f // Max HP
			).toJson();
		resetBattlefield(startData);
		
		var heroHand = new List<ChessmanData>();
		heroHand.Add(leaderData(1f, 1f));
		resetHeroHand(null, heroHand);

		var c1 = gm.bf.unitController.getChessman(points[1]);
		yield return useLeaderSkillOn(0, points[0], 0);
		yield return pass("heroIdle"); // No attack. C0 attacks C1.
		test(c1.hp, c1.maxHp - 1, "Chessman 0 should attack chessman 1");
		yield return pass("heroIdle"); // C0 doesn't have attack anymore.
		test(c1.hp, c1.maxHp - 1, "Chessman 0 should not attack chessman 1");
	}
	
	ChessmanData defaultData(float power, float hp, float maxHp) {
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;
		
		return data;
	}

	/// <summary>
	/// Every combat unit gets range "2" and effect "arrow"; only the component name changes between
	/// scenarios.
	/// </summary>
	ChessmanData combatData(string combatName, float power, float hp, float maxHp) {
		ChessmanData data = defaultData(power, hp, maxHp);
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.UnitCombat;
		data.components[0].name = combatName;
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["range"] = "2";
		data.components[0].param["effect"] = "arrow";
		
		return data;
	}
	
	/// <summary>
	/// The power argument is stored under the additionPower key. For example, (2, 1) gives
	/// {"actionSP": "1", "damage": "2", "additionPower": "1"}.
	/// </summary>
	ChessmanData leaderData(float damage, float power) {
		var data = new ChessmanData();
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
		data.components[0].param["name"] = "ImpMianasHug";
		data.components[0].param["param"] = "{\"actionSP\": \"1\", \"damage\": \"" + damage + "\", \"additionPower\": \"" + power + "\"}";
		
		return data;
	}
}
