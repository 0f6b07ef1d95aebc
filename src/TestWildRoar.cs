/*
 * Gameplay tests for the WildRoar entry component, which is expected to pick a Bear or Leopard
 * form from the units beside the square it enters. Each case places neighbours one step either
 * side of (2,2) through resetBattlefield. It puts a single WildRoar card with power 0, hp 4 of 4
 * and amount 2 in the hero hand, passes to heroIdle and plays it on (2,2). A plain hero ally
 * nearby gives Bear, with hp and maxHp raised by amount and one IModifyCombatTarget (taunt)
 * condition. An enemy alone, a Mascot ally or no neighbour gives Leopard, with power raised by
 * amount and one IModifyBattleOrder (first attack) condition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestWildRoar : GamePlayTestScript
{
	/// <summary>
	/// Each case is awaited before the next one resets the board, so the cases never overlap.
	/// </summary>
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test when near allies");
		yield return StartCoroutine(testWhenNearAllies());
		endTestCaseGroup();
		
		startTestCaseGroup("Test when near allies and enemies");
		yield return StartCoroutine(testWhenNearAlliesAndEnemies());
		endTestCaseGroup();
		
		startTestCaseGroup("Test when near enemies");
		yield return StartCoroutine(testWhenNearEnemies());
		endTestCaseGroup();
		
		startTestCaseGroup("Test when near mascots");
		yield return StartCoroutine(testWhenNearMascots());
		endTestCaseGroup();

		startTestCaseGroup("Test when no near unit");
		yield return StartCoroutine(testWhenNoNearUnit());
		endTestCaseGroup();
	}

	private IEnumerator testWhenNearAllies()
	{
		Vector3[] points = new Vector3[]{ new Vector3(2, 2), new Vector3(3, 2) };
		float amount = 2;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		// Only (3,2) is filled, by a plain hero unit; (2,2) is left empty for the card.
		startData[0] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(0, 4, 4).toJson();

		resetBattlefield(startData);
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(wildRoarChessmanData(0, 4, 4, amount));
		// The hand is replaced after resetBattlefield and before the pass, so the card is ready to
		// play once heroIdle is reached.
		resetHeroHand(hand);
		yield return pass("heroIdle");

		// Plays hand slot 0 onto (2,2); the new piece is then found by that position.
		yield return playHandChessmanOn(0, points[0], 0);
		Chessman c = gm.bf.unitController.getChessman(points[0]);
		// Index 0 is the WildRoar component because wildRoarChessmanData gives the card no other
		// DidEnterBattlefield component.
		WildRoar wr = c.getComponents<IDidEnterBattlefield>()[0] as WildRoar;
		test(wr.getType(), WildRoar.WildRoarType.Bear, "Should be bear-type");
		// With hp 4 and amount 2 both hp checks expect 6; maxHp is compared with originalHp +
		// amount too, so the bonus must raise the cap, not only heal.
		test(c.hp, c.originalHp + amount, "Chessman should be added HP");
		test(c.maxHp, c.originalHp + amount, "Chessman should be added max HP");
		// The null check runs first so a missing list fails the test instead of throwing; Count ==
		// 1 requires exactly one such condition.
		test(c.cm.getConditions<IModifyCombatTarget>() != null && c.cm.getConditions<IModifyCombatTarget>().Count == 1, true, "Chessman should be added taunt");
	}

	private IEnumerator testWhenNearAlliesAndEnemies()
	{
		Vector3[] points = new Vector3[]{ new Vector3(2, 2), new Vector3(3, 2), new Vector3(1, 2) };
		float amount = 2;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(0, 4, 4).toJson();
		// The enemy at (1,2) and the ally at (3,2) both touch (2,2); a Bear result shows an
		// adjacent ally wins even when an enemy is adjacent as well.
		startData[1] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(0, 4, 4).toJson();

		resetBattlefield(startData);
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(wildRoarChessmanData(0, 4, 4, amount));
		resetHeroHand(hand);
		yield return pass("heroIdle");

		yield return playHandChessmanOn(0, points[0], 0);
		Chessman c = gm.bf.unitController.getChessman(points[0]);
		WildRoar wr = c.getComponents<IDidEnterBattlefield>()[0] as WildRoar;
		test(wr.getType(), WildRoar.WildRoarType.Bear, "Should be bear-type");
		test(c.hp, c.originalHp + amount, "Chessman should be added HP");
		test(c.maxHp, c.originalHp + amount, "Chessman should be added max HP");
		test(c.cm.getConditions<IModifyCombatTarget>() != null && c.cm.getConditions<IModifyCombatTarget>().Count == 1, true, "Chessman should be added taunt");
	}

	private IEnumerator testWhenNearEnemies()
	{
		Vector3[] points = new Vector3[]{ new Vector3(2, 2), new Vector3(3, 2) };
		float amount = 2;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		// The only neighbour is in the Dungeon camp, so no ally is adjacent.
		startData[0] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(0, 4, 4).toJson();

		resetBattlefield(startData);
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(wildRoarChessmanData(0, 4, 4, amount));
		resetHeroHand(hand);
		yield return pass("heroIdle");

		yield return playHandChessmanOn(0, points[0], 0);
		Chessman c = gm.bf.unitController.getChessman(points[0]);
		WildRoar wr = c.getComponents<IDidEnterBattlefield>()[0] as WildRoar;
		test(wr.getType(), WildRoar.WildRoarType.Leopard, "Should be leopard-type");
		// Power 0 plus amount 2 gives 2.
		test(c.power, c.originalPower + amount, "Chessman should be added power");
		test(c.cm.getConditions<IModifyBattleOrder>() != null && c.cm.getConditions<IModifyBattleOrder>().Count == 1, true, "Chessman should be added first attack");
	}

	private IEnumerator testWhenNearMascots()
	{
		Vector3[] points = new Vector3[]{ new Vector3(2, 2), new Vector3(3, 2) };
		float amount = 2;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		// The neighbour is in the Hero camp but carries the Mascot condition; a Leopard result
		// shows a mascot does not count as an ally for the Bear form.
		startData[0].customize = mascotData().toJson();
		
		resetBattlefield(startData);
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(wildRoarChessmanData(0, 4, 4, amount));
		resetHeroHand(hand);
		yield return pass("heroIdle");
		
		yield return playHandChessmanOn(0, points[0], 0);
		Chessman c = gm.bf.unitController.getChessman(points[0]);
		WildRoar wr = c.getComponents<IDidEnterBattlefield>()[0] as WildRoar;
		test(wr.getType(), WildRoar.WildRoarType.Leopard, "Should be leopard-type");
		test(c.power, c.originalPower + amount, "Chessman should be added power");
		test(c.cm.getConditions<IModifyBattleOrder>() != null && c.cm.getConditions<IModifyBattleOrder>().Count == 1, true, "Chessman should be added first attack");
	}

	private IEnumerator testWhenNoNearUnit()
	{
		Vector3[] points = new Vector3[] { new Vector3(2, 2) };
		float amount = 2;
		// Null start data leaves no pieces, so (2,2) has no neighbour at all and Leopard is the
		// expected outcome.
		resetBattlefield(null);
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add(wildRoarChessmanData(0, 4, 4, amount));
		resetHeroHand(hand);
		yield return pass("heroIdle");
		
		yield return playHandChessmanOn(0, points[0], 0);
		Chessman c = gm.bf.unitController.getChessman(points[0]);
		WildRoar wr = c.getComponents<IDidEnterBattlefield>()[0] as WildRoar;
		test(wr.getType(), WildRoar.WildRoarType.Leopard, "Should be leopard-type");
		test(c.power, c.originalPower + amount, "Chessman should be added power");
		test(c.cm.getConditions<IModifyBattleOrder>() != null && c.cm.getConditions<IModifyBattleOrder>().Count == 1, true, "Chessman should be added first attack");
	}

	/// <summary>
	/// Plain unit whose only component is MoveToBattlefield; originalPower is copied from power so
	/// later checks have a base to compare against.
	/// </summary>
	private ChessmanData defaultData(float power, float hp, float maxHp)
	{
		ChessmanData ret = new ChessmanData();
		ret.id = "0";
		ret.type = Chessman.ChessmanType.Unit;
		ret.atlas = "chessman atlas 0";
		ret.sprite = "chessman 0";
		ret.power = power;
		ret.originalPower = power;
		ret.hp = hp;
		ret.maxHp = maxHp;
		ret.components = new ChessmanComponentData[1];
		ret.components[0] = new ChessmanComponentData();
		ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
		ret.components[0].name = "MoveToBattlefield";
		return ret;
	}

	/// <summary>
	/// amount travels as the WildRoar string param, e.g. 2 becomes "2"; power, hp and maxHp fill
	/// the base stats, with originalPower copied from power.
	/// </summary>
	private ChessmanData wildRoarChessmanData(float power, float hp, float maxHp, float amount)
	{
		ChessmanData ret = new ChessmanData();
		ret.id = "0";
		ret.type = Chessman.ChessmanType.Unit;
		ret.atlas = "chessman atlas 0";
		ret.sprite = "chessman 0";
		ret.power = power;
		ret.originalPower = power;
		ret.hp = hp;
		ret.maxHp = maxHp;
		ret.components = new ChessmanComponentData[2];
		ret.components[0] = new ChessmanComponentData();
		ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
		ret.components[0].name = "MoveToBattlefield";
		ret.components[1] = new ChessmanComponentData();
		ret.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		ret.components[1].name = "WildRoar";
		ret.components[1].param = new Dictionary<string, string>();
		ret.components[1].param["amount"] = amount.ToString();
		return ret;
	}

	/// <summary>
	/// No components at all, just one Mascot condition and hp 99 of 99.
	/// </summary>
	private ChessmanData mascotData()
	{
		ChessmanData ret = new ChessmanData();
		ret.id = "0";
		ret.type = Chessman.ChessmanType.Unit;
		ret.atlas = "chessman atlas 0";
		ret.sprite = "chessman 0";
		ret.power = 0;
		ret.originalPower = 0;
		ret.hp = 99;
		ret.maxHp = 99;
		ret.conditions = new ConditionData[1];
		ret.conditions[0] = new ConditionData();
		ret.conditions[0].name = "Mascot";
		return ret;
	}
}
