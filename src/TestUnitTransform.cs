/*
 * Gameplay tests for a component that, by the assertions here, turns its piece into another
 * chessman id when it enters the battlefield. Every case builds DungeonChessmanStartData whose
 * customize field holds JSON from one of the ChessmanData builders at the bottom. It then resets
 * the battlefield with that data, passes to the heroIdle state, and only then looks pieces up by
 * position and asserts. The cases check the id swap itself, that BattleEnd and DidEnterBattlefield
 * events still reach other pieces around the swap, and that auras work both onto and from the
 * replacing piece.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public class TestUnitTransform : GamePlayTestScript
{
	/// <summary>
	/// Each case is awaited through StartCoroutine, so the next case resets the battlefield only
	/// after the previous one has finished its assertions.
	/// </summary>
	public override IEnumerator startTest()
	{
		// No setup starts until the game first reaches heroIdle.
		yield return waitForState("heroIdle");

		startTestCaseGroup("Base test");
		yield return StartCoroutine(testBase());
		endTestCaseGroup();

		startTestCaseGroup("Test events");
		yield return StartCoroutine(testEventBlocking());
		yield return StartCoroutine(testDidEnterBattlefieldEvent());
		yield return StartCoroutine(testInsertEventListener());
		endTestCaseGroup();

		startTestCaseGroup("Test aura");
		yield return StartCoroutine(testAura());
		yield return StartCoroutine(testNewAura());
		endTestCaseGroup();
	}

	private IEnumerator testBase()
	{
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", Vector3.zero, DCPlayer.Camp.Hero);
		// The piece starts as id "0" and its UnitTransform component is given "12", so finding id
		// "12" at the origin after the pass shows the swap happened.
		startData[0].customize = transformData("12").toJson();

		resetBattlefield(startData);
		yield return pass("heroIdle");

		// The lookup comes after the pass so it reads whatever piece stands at the origin once the
		// entry events have run.
		Chessman c0 = gm.bf.unitController.getChessman(Vector3.zero);
		test(c0.id, "12", "Should transform to other chessman");
	}

	private IEnumerator testEventBlocking()
	{
		// Three hero pieces: the transformer at the origin, a Heal piece at (2,2), and at (3,2) a
		// target that starts at hp 1 of maxHp 99.
		Vector3[] points = new Vector3[]{ Vector3.zero, new Vector3(2, 2), new Vector3(3, 2) };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = transformData("12").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = healData().toJson();
		startData[2] = new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero);
		startData[2].customize = defaultData(1, 99).toJson();

		resetBattlefield(startData);
		yield return pass("heroIdle");

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		Chessman c2 = gm.bf.unitController.getChessman(points[2]);
		test(c0.id, "12", "Should transform to other chessman");
		// Getting from hp 1 to maxHp 99 needs the 99-point BattleEnd heal, so equality shows the
		// healer still got the event even though a transform ran earlier in the same battle.
		test(c2.hp, c2.maxHp, "Heal should receive BattleEnd event");
	}

	private IEnumerator testDidEnterBattlefieldEvent()
	{
		Vector3[] points = new Vector3[]{ Vector3.zero, new Vector3(4, 4) };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = transformData("12").toJson();
		// The Alert piece is in the Dungeon camp, opposite the hero transformer, with power 1 and
		// percent 100.
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = alertData(1).toJson();

		resetBattlefield(startData);
		yield return pass("heroIdle");

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		// c0 is read after the swap, so hp below maxHp means the alert's hit landed on the piece
		// that exists after the transform.
		test(c0.hp < c0.maxHp, true, "Alert(DidEnterBattlefield) should be triggered");
	}

	private IEnumerator testInsertEventListener()
	{
		Vector3[] points = new Vector3[]{ new Vector3(2, 2), new Vector3(3, 2) };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = transformData("10").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		startData[1].customize = defaultData(1, 4).toJson();

		resetBattlefield(startData);

		// c1 is taken before the pass so oldHp is its starting hp of 1 (of maxHp 4, leaving room
		// to rise); read after the pass it would already include the battle-end change. The same
		// reference is read again afterwards.
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		float oldHp = c1.hp;

		yield return pass("heroIdle");

		// c1 carries only MoveToBattlefield, so by the test's message the rise is expected from
		// the listener that the piece transformed into id "10" brings in mid-battle.
		test(c1.hp > oldHp, true, "New event listener should receive battle end event");
	}

	private IEnumerator testAura()
	{
		Vector3[] points = new Vector3[]{ new Vector3(2, 2), new Vector3(3, 2) };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = transformData("12").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		// The PowerAura piece at (3,2) is on the board before the piece at (2,2) turns into "12";
		// it adds power 9.
		startData[1].customize = auraData().toJson();

		resetBattlefield(startData);
		yield return pass("heroIdle");

		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		// Power above originalPower means the existing aura also covers the replacing chessman.
		test(c0.power > c0.originalPower, true, "New chessman should get aura effect");
	}

	private IEnumerator testNewAura()
	{
		Vector3[] points = new Vector3[]{ new Vector3(2, 2), new Vector3(3, 2) };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = transformData("14").toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero);
		// The neighbour starts at power 0 with no aura of its own, so a rise in its power has to
		// come from the chessman "14" that the transformer becomes.
		startData[1].customize = defaultData(1, 1).toJson();
							
		resetBattlefield(startData);
		yield return pass("heroIdle");

		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		test(c1.power > c1.originalPower, true, "New chessman should activate aura effect");
	}

	/// <summary>
	/// Plain unit whose only component is MoveToBattlefield; hp and maxHp are separate so a case
	/// can start a piece below full health, e.g. hp 1 of maxHp 4 or 99.
	/// </summary>
	private ChessmanData defaultData(float hp, float maxHp)
	{
		ChessmanData ret = new ChessmanData();
		ret.id = "0";
		ret.type = Chessman.ChessmanType.Unit;
		ret.atlas = "chessman atlas 0";
		ret.sprite = "chessman 0";
		ret.power = 0;
		ret.originalPower = 0;
		ret.hp = hp;
		ret.maxHp = maxHp;
		ret.components = new ChessmanComponentData[1];
		ret.components[0] = new ChessmanComponentData();
		ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
		ret.components[0].name = "MoveToBattlefield";
		return ret;
	}

	/// <summary>
	/// Same base unit at hp 1 of 1, plus a DidEnterBattlefield UnitTransform component whose
	/// transformId param carries the target id as a string.
	/// </summary>
	private ChessmanData transformData(string id)
	{
		ChessmanData ret = new ChessmanData();
		ret.id = "0";
		ret.type = Chessman.ChessmanType.Unit;
		ret.atlas = "chessman atlas 0";
		ret.sprite = "chessman 0";
		ret.power = 0;
		ret.originalPower = 0;
		ret.hp = 1;
		ret.maxHp = 1;
		ret.components = new ChessmanComponentData[2];
		ret.components[0] = new ChessmanComponentData();
		ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
		ret.components[0].name = "MoveToBattlefield";
		ret.components[1] = new ChessmanComponentData();
		ret.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		ret.components[1].name = "UnitTransform";
		ret.components[1].param = new Dictionary<string, string>();
		ret.components[1].param["transformId"] = id;
		return ret;
	}

	/// <summary>
	/// The Heal component is of type BattleEnd, so it acts when the battle ends rather than on
	/// entry; amount is fixed at "99".
	/// </summary>
	private ChessmanData healData()
	{
		ChessmanData ret = new ChessmanData();
		ret.id = "0";
		ret.type = Chessman.ChessmanType.Unit;
		ret.atlas = "chessman atlas 0";
		ret.sprite = "chessman 0";
		ret.power = 0;
		ret.originalPower = 0;
		ret.hp = 1;
		ret.maxHp = 1;
		ret.components = new ChessmanComponentData[2];
		ret.components[0] = new ChessmanComponentData();
		ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
		ret.components[0].name = "MoveToBattlefield";
		ret.components[1] = new ChessmanComponentData();
		ret.components[1].type = ChessmanComponent.Type.BattleEnd;
		ret.components[1].name = "Heal";
		ret.components[1].param = new Dictionary<string, string>();
		ret.components[1].param["amount"] = "99";
		return ret;
	}

	/// <summary>
	/// The damage argument becomes the Alert power param through ToString, e.g. 1 becomes "1";
	/// percent is fixed at "100".
	/// </summary>
	private ChessmanData alertData(float damage)
	{
		ChessmanData ret = new ChessmanData();
		ret.id = "0";
		ret.type = Chessman.ChessmanType.Unit;
		ret.atlas = "chessman atlas 0";
		ret.sprite = "chessman 0";
		ret.power = 0;
		ret.originalPower = 0;
		ret.hp = 1;
		ret.maxHp = 1;
		ret.components = new ChessmanComponentData[2];
		ret.components[0] = new ChessmanComponentData();
		ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
		ret.components[0].name = "MoveToBattlefield";
		ret.components[1] = new ChessmanComponentData();
		ret.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		ret.components[1].name = "Alert";
		ret.components[1].param = new Dictionary<string, string>();
		ret.components[1].param["power"] = damage.ToString();
		ret.components[1].param["percent"] = "100";
		return ret;
	}

	/// <summary>
	/// Unlike the other builders, MoveToBattlefield here also gets an id param of "0"; the Aura
	/// component's additionPower of "9" is the rise the aura tests look for.
	/// </summary>
	private ChessmanData auraData()
	{
		ChessmanData ret = new ChessmanData();
		ret.id = "0";
		ret.type = Chessman.ChessmanType.Unit;
		ret.atlas = "chessman atlas 0";
		ret.sprite = "chessman 0";
		ret.power = 0;
		ret.originalPower = 0;
		ret.hp = 1;
		ret.maxHp = 1;
		ret.components = new ChessmanComponentData[2];
		ret.components[0] = new ChessmanComponentData();
		ret.components[0].type = ChessmanComponent.Type.ChessmanAction;
		ret.components[0].name = "MoveToBattlefield";
		ret.components[0].param = new Dictionary<string, string>();
		ret.components[0].param["id"] = "0";
		ret.components[1] = new ChessmanComponentData();
		ret.components[1].type = ChessmanComponent.Type.Aura;
		ret.components[1].name = "PowerAura";
		ret.components[1].param = new Dictionary<string, string>();
		ret.components[1].param.Add("additionPower", "9");
		return ret;
	}
}
