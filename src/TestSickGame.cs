/*
 * Runs a scripted gameplay test of the SickGame component, using test calls to check the state,
 * position and power of a hero piece and the dungeon camp hp. startTest waits for heroIdle, then
 * runs each case coroutine in turn inside named groups for movement, state effects, auras, castles
 * and chests, and castle animation. Each case rebuilds the board with resetBattlefield and
 * resetHeroHand, plays a hero piece from testData, passes from heroIdle, and checks the result.
 * testData is the only builder here that attaches SickGame, so enemies and helpers built by
 * defaultData, powerAuraChessmanData or mascotChessmanData never change state themselves. Builders
 * return ChessmanData that cases serialise with toJson into start-data customize fields or put
 * straight into a hand list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestSickGame : GamePlayTestScript {
	
	/// <summary>
	/// Each StartCoroutine is yielded, so one case finishes before the next starts, and each
	/// group's start and end calls bracket only the cases between them.
	/// </summary>
	public override IEnumerator startTest()
	{
		// No case starts until the game reaches heroIdle, the same state that every case later
		// passes from.
		yield return waitForState("heroIdle");
		
		startTestCaseGroup("Test move");
		yield return StartCoroutine(testMove());
		yield return StartCoroutine(testCurrentPoint());
		yield return StartCoroutine(testNoEnemy());
		yield return StartCoroutine(testMascot());
		yield return StartCoroutine(testNoValidPoint());
		endTestCaseGroup();
		
		startTestCaseGroup("Test change state");
		yield return StartCoroutine(testState());
		endTestCaseGroup();
		
		startTestCaseGroup("Test aura");
		yield return StartCoroutine(testEnterAura());
		yield return StartCoroutine(testLeaveAura());
		yield return StartCoroutine(testCurrentPointAura());
		endTestCaseGroup();
		
		startTestCaseGroup("Test castle and chest");
		yield return StartCoroutine(testTakeCastle());
		yield return StartCoroutine(testLeaveCastle());
		yield return StartCoroutine(testChest());
		endTestCaseGroup();
		
		startTestCaseGroup("Test castle animation");
		yield return StartCoroutine(testCastleAnimation(DCPlayer.Camp.Dungeon));
		yield return StartCoroutine(testCastleAnimation(DCPlayer.Camp.Hero));
		endTestCaseGroup();
	}
	
	IEnumerator testMove()
	{
		Vector3[] points = new Vector3[2]
		{
			new Vector3(1,1),
			new Vector3(2,2)
		};
		
		// The dungeon enemy sits at (2,2) and the SickGame piece is played at (1,1).
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1]
		{
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon)
		};
		// The enemy is built with defaultData, so it has no SickGame component; only the played
		// hero piece carries one.
		startData[0].customize = this.defaultData(0, 4, 4).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> handA = new List<ChessmanData>();
		handA.Add(testData(0, 3, 4));
		resetHeroHand(handA);
		
		// One pass from heroIdle comes before the hand play; the piece is then read back from the
		// point it was played on.
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[0]);
		
		Chessman chessman = (Chessman)gm.bf.unitController.getChessman(points[0]);
		// Takes the first IDidEnterBattlefield component, which this case expects to be SickGame
		// because testData lists SickGame as its only DidEnterBattlefield entry; if the as cast
		// gave null, the getState call below would throw a NullReferenceException.
		SickGame sick = chessman.getComponents<IDidEnterBattlefield>()[0] as SickGame;
		// The state is captured right after the play so that the state after the next pass can be
		// compared with it.
		SickGame.SickState oldState = sick.getState();
		
		yield return pass("heroIdle");
		test(oldState != sick.getState(), true, "Should change state on the next round");
	}
	
	IEnumerator testCurrentPoint()
	{
		// The four cells form a 2x2 block: the dungeon piece is at (0,0), hero pieces are at (0,1)
		// and (1,1), and the SickGame piece takes the last cell, (1,0).
		Vector3[] points = new Vector3[4]
		{
			new Vector3(0, 0),
			new Vector3(0, 1),
			new Vector3(1, 1),
			new Vector3(1, 0),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3]
		{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero),
			new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero)
		};
		startData[0].customize = this.defaultData(0, 4, 4).toJson();
		startData[1].customize = this.defaultData(0, 4, 4).toJson();
		startData[2].customize = this.defaultData(0, 4, 4).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> handA = new List<ChessmanData>();
		handA.Add(testData(0, 3, 4));
		resetHeroHand(handA);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[3]);
		
		Chessman chessman = (Chessman)gm.bf.unitController.getChessman(points[3]);
		SickGame sick = chessman.getComponents<IDidEnterBattlefield>()[0] as SickGame;
		SickGame.SickState oldState = sick.getState();
		
		yield return pass("heroIdle");
		test(oldState != sick.getState(), true, "Should change state on the next round");
		// Unity's Vector3 == compares approximately, so this passes only if the piece is still at
		// (1,0) after the turn while its state has changed.
		test(chessman.point == points[3], true, "Should keep in current position");
	}
	
	IEnumerator testNoEnemy()
	{
		Vector3[] points = new Vector3[1]
		{
			new Vector3(2,2)
		};
		// A null start list gives a board with no dungeon piece, and the case expects the SickGame
		// state to be unchanged after the pass.
		resetBattlefield(null);
		
		List<ChessmanData> handA = new List<ChessmanData>();
		handA.Add(testData(0, 3, 4));
		resetHeroHand(handA);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[0]);
		
		Chessman chessman = (Chessman)gm.bf.unitController.getChessman(points[0]);
		SickGame sick = chessman.getComponents<IDidEnterBattlefield>()[0] as SickGame;
		SickGame.SickState oldState = sick.getState();
		
		yield return pass("heroIdle");
		test(oldState == sick.getState(), true, "Should not change sick state if it didn't move");
	}
	
	IEnumerator testMascot()
	{
		Vector3[] points = new Vector3[2]
		{
			new Vector3(0,0),
			new Vector3(2,2)
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1]
		{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon)
		};
		// The lone dungeon piece has no components, only a Mascot condition; the SickGame piece at
		// (2,2) is expected to keep both its state and its point.
		startData[0].customize = this.mascotChessmanData().toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> handA = new List<ChessmanData>();
		handA.Add(testData(0, 3, 4));
		resetHeroHand(handA);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[1]);
		
		Chessman chessman = (Chessman)gm.bf.unitController.getChessman(points[1]);
		SickGame sick = chessman.getComponents<IDidEnterBattlefield>()[0] as SickGame;
		SickGame.SickState oldState = sick.getState();
		
		yield return pass("heroIdle");
		test(oldState == sick.getState(), true, "Should not change state when there's no valid points");
		test(chessman.point == points[1], true, "Should keep in current position");
	}
	
	IEnumerator testNoValidPoint()
	{
		Vector3[] points = new Vector3[5]
		{
			new Vector3(0,0),
			new Vector3(0,1),
			new Vector3(1,1),
			new Vector3(1,0),
			new Vector3(2,2)
		};
		
		// The dungeon piece at (0,0) has hero pieces on the other three cells of its 2x2 block,
		// while the SickGame piece enters at (2,2) and is expected neither to move nor to change
		// state.
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[4]
		{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero),
			new DungeonChessmanStartData("0", points[2], DCPlayer.Camp.Hero),
			new DungeonChessmanStartData("0", points[3], DCPlayer.Camp.Hero)
		};
		startData[0].customize = this.defaultData(0, 4, 4).toJson();
		startData[1].customize = this.defaultData(0, 4, 4).toJson();
		startData[2].customize = this.defaultData(0, 4, 4).toJson();
		startData[3].customize = this.defaultData(0, 4, 4).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> handA = new List<ChessmanData>();
		handA.Add(testData(0, 3, 4));
		resetHeroHand(handA);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[4]);
		
		Chessman chessman = (Chessman)gm.bf.unitController.getChessman(points[4]);
		SickGame sick = chessman.getComponents<IDidEnterBattlefield>()[0] as SickGame;
		SickGame.SickState oldState = sick.getState();
		
		yield return pass("heroIdle");
		test(oldState == sick.getState(), true, "Should not change state when there's no valid points");
		test(chessman.point == points[4], true, "Should keep in current position");
	}

	IEnumerator testState()
	{
		Vector3[] points = new Vector3[2]
		{
			new Vector3(1,1),
			new Vector3(2,2)
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1]
		{
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon)
		};
		startData[0].customize = this.defaultData(0, 4, 4).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> handA = new List<ChessmanData>();
		handA.Add(testData(0, 3, 4));
		resetHeroHand(handA);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[0]);
		
		Chessman chessman = (Chessman)gm.bf.unitController.getChessman(points[0]);
		SickGame sick = chessman.getComponents<IDidEnterBattlefield>()[0] as SickGame;
		// Order and conditions are checked right after entering and again after each of two
		// passes, each time against whatever state getState reports at that moment.
		testChessmanState(chessman, sick.getState());
		
		yield return pass("heroIdle");
		// testData(0, 3, 4) enters with hp 3 of max 4, so this expects hp at 4 after one pass.
		test(chessman.hp == chessman.maxHp, true, "Should recover hp");
		testChessmanState(chessman, sick.getState());
		
		yield return pass("heroIdle");
		testChessmanState(chessman, sick.getState());
	}
	
	/// <summary>
	/// Maps a SickState to its expected effects. Excited means order 0, a FirstAttack condition and
	/// no Stealth; any other state means order 1, a Stealth condition and no FirstAttack.
	/// </summary>
	void testChessmanState(Chessman chessman, SickGame.SickState state)
	{
		// ConditionData objects that carry only a name are used as lookup keys for findCondition.
		ConditionData con0 = new ConditionData();
		con0.name = "FirstAttack";
		
		ConditionData con1 = new ConditionData();
		con1.name = "Stealth";
		
		if(state == SickGame.SickState.Excited)
		{
			test(chessman.order == 0, true, "Order should be 0");
			test(chessman.cm.findCondition(con0) != null, true, "Should find a first attack condition");
			test(chessman.cm.findCondition(con1) == null, true, "Should not find any stealth condition");
		}
		else
		{
			test(chessman.order == 1, true, "Order should be 1");
			test(chessman.cm.findCondition(con0) == null, true, "Should not find a first attack condition");
			test(chessman.cm.findCondition(con1) != null, true, "Should find a stealth condition");
		}
	}

	IEnumerator testEnterAura()
	{
		Vector3[] points = new Vector3[3]
		{
			new Vector3(0,0),
			new Vector3(1,1),
			new Vector3(3,3)
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1]
		{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon)
		};
		startData[0].customize = this.defaultData(0, 4, 4).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> handA = new List<ChessmanData>();
		// Hand index 0 is the aura piece and index 1 is the SickGame piece, and they are played in
		// that order with a pass between them.
		handA.Add(powerAuraChessmanData(1));
		handA.Add(testData(0, 3, 4));
		resetHeroHand(handA);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[1]);
		yield return pass("heroIdle");
		yield return playHandChessmanOn(1, points[2]);
		
		Chessman chessman = (Chessman)gm.bf.unitController.getChessman(points[2]);
		yield return pass("heroIdle");
		// With additionPower 1, power is expected to be originalPower + 1; testData sets
		// originalPower to 0, so the expected power is 1.
		test(chessman.power, chessman.originalPower + 1, "Aura should apply to chessman");
	}
	
	IEnumerator testLeaveAura()
	{
		// The dungeon piece is at (0,0), the aura piece at (4,0) and the SickGame piece at (4,1);
		// after the pass, power is expected back at originalPower with no aura bonus.
		Vector3[] points = new Vector3[3]
		{
			new Vector3(0,0),
			new Vector3(4,0),
			new Vector3(4,1)
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1]
		{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon)
		};
		startData[0].customize = this.defaultData(0, 4, 4).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> handA = new List<ChessmanData>();
		handA.Add(powerAuraChessmanData(1));
		handA.Add(testData(0, 3, 4));
		resetHeroHand(handA);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[1]);
		yield return pass("heroIdle");
		yield return playHandChessmanOn(1, points[2]);
		
		Chessman chessman = (Chessman)gm.bf.unitController.getChessman(points[2]);
		yield return pass("heroIdle");
		test(chessman.power, chessman.originalPower, "Aura effect should disappear");
	}
	
	IEnumerator testCurrentPointAura()
	{
		// This uses the same 2x2 block as testCurrentPoint, but with one hero blocker at (0,1) and
		// the aura piece at (1,1). The SickGame piece at (1,0) is expected to keep its +1 aura
		// power after the pass.
		Vector3[] points = new Vector3[4]
		{
			new Vector3(0,0),
			new Vector3(0,1),
			new Vector3(1,1),
			new Vector3(1,0),
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2]
		{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Hero)
		};
		startData[0].customize = this.defaultData(0, 4, 4).toJson();
		startData[1].customize = this.defaultData(0, 4, 4).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> handA = new List<ChessmanData>();
		handA.Add(powerAuraChessmanData(1));
		handA.Add(testData(0, 3, 4));
		resetHeroHand(handA);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[2]);
		yield return pass("heroIdle");
		yield return playHandChessmanOn(1, points[3]);
		
		Chessman chessman = (Chessman)gm.bf.unitController.getChessman(points[3]);
		yield return pass("heroIdle");
		test(chessman.power, chessman.originalPower + 1, "Should keep aura effect");
	}
	
	IEnumerator testTakeCastle()
	{
		Vector3[] castlePoints = new Vector3[3]
		{
			new Vector3(1,0),
			new Vector3(0,1),
			new Vector3(1,1)
		};
		
		Vector3[] points = new Vector3[1]
		{
			new Vector3(0,0)
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1]
		{
			new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon)
		};
		startData[0].customize = this.defaultData(0, 4, 4).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> handA = new List<ChessmanData>();
		handA.Add(testData(0, 4, 4));
		resetHeroHand(handA);
		
		// Castles fill the three cells next to the dungeon piece at (0,0), each created with the
		// arguments 10 and 10.
		for(int i = 0 ; i < castlePoints.Length ; i++)
		{
			createCastle(castlePoints[i], 10, 10);
		}
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, new Vector3(2, 2));
		
		yield return pass("heroIdle");
		// After the SickGame piece entered at (2,2), the dungeon camp hp is expected to read 190
		// once the turn has passed.
		test(gm.dungeon.campHp, 190f, "Should take castle after moved");
	}
	
	IEnumerator testLeaveCastle()
	{
		Vector3 castlePoint = Vector3.zero;
		
		Vector3[] points = new Vector3[1]
		{
			new Vector3(4,4)
		};
		
		// The board starts empty. The hero hand and the dungeon hand each hold a testData piece,
		// so both pieces carry SickGame.
		resetBattlefield(null);
		
		List<ChessmanData> handA = new List<ChessmanData>();
		handA.Add(testData(0, 4, 4));
		resetHeroHand(handA);
		
		handA = new List<ChessmanData>();
		handA.Add(testData(0, 4, 4));
		resetDungeonHand(handA);
		
		createCastle(castlePoint, 10, 10);
		
		yield return pass("heroIdle");
		// The hero SickGame piece is played directly onto the castle cell at the origin.
		yield return playHandChessmanOn(0, castlePoint);
		
		yield return pass("heroIdle");
		test(gm.dungeon.campHp, 190f, "Should take castle");
		
		// The dungeon piece is played right after the first campHp check, with no pass in between.
		yield return playDungeonHandOn(0, points[0]);
		yield return pass("heroIdle");
		test(gm.dungeon.campHp, 190f, "Shold release castle after moved");
	}
	
	IEnumerator testChest()
	{
		Vector3[] chestPoints = new Vector3[]
		{
			new Vector3(1,0),
			new Vector3(0,1),
			new Vector3(1,1)
		};
		
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1]
		{
			new DungeonChessmanStartData("0", Vector3.zero, DCPlayer.Camp.Dungeon)
		};
		startData[0].customize = this.defaultData(0, 4, 4).toJson();
		
		resetBattlefield(startData);
		// Chests occupy the three cells next to the dungeon piece at the origin; the SickGame
		// piece enters at (2,2) and one turn is passed.
		resetChestMap(chestPoints);
		
		List<ChessmanData> handA = new List<ChessmanData>();
		handA.Add(testData(0, 4, 4));
		resetHeroHand(handA);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, new Vector3(2, 2));
		
		yield return pass("heroIdle");
	}
	
	/// <summary>
	/// Runs once per camp. The piece on the castle cell (0,0) belongs to the given camp, a dungeon
	/// piece stands at (1,0), and the SickGame piece enters at (0,1).
	/// </summary>
	IEnumerator testCastleAnimation(DCPlayer.Camp camp)
	{
		Vector3[] castlePoints = new Vector3[]
		{
			new Vector3(0,0)
		};
		
		Vector3[] points = new Vector3[]
		{
			new Vector3(0,0),
			new Vector3(1,0),
			new Vector3(0,1)
		};
		
		DungeonChessmanStartData[] startPoints = new DungeonChessmanStartData[2]
		{
			new DungeonChessmanStartData("0", points[0], camp),
			new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon)
		};
		startPoints[0].customize = this.defaultData(0, 4, 4).toJson();
		startPoints[1].customize = this.defaultData(0, 4, 4).toJson();
		resetBattlefield(startPoints);
		
		List<ChessmanData> handA = new List<ChessmanData>();
		handA.Add(testData(0, 4, 4));
		resetHeroHand(handA);
		
		createCastle(castlePoints[0], 10, 10);
		GamePlayCastle castle = null;
		gm.bf.castleController.tryGetCastle(castlePoints[0], out castle);
		
		yield return pass("heroIdle");
		yield return playHandChessmanOn(0, points[2]);
		
		yield return pass("heroIdle");
	}
	
	/// <summary>
	/// Builds a plain unit whose only component is the MoveToBattlefield action; power and
	/// originalPower start equal, and hp may be set below maxHp.
	/// </summary>
	private ChessmanData defaultData(float power, float hp, float maxHp)
	{
		ChessmanData cd = new ChessmanData();
		cd.id = "0";
		cd.type = Chessman.ChessmanType.Unit;
		cd.atlas = "chessman atlas 0";
		cd.sprite = "chessman 0";
		cd.power = cd.originalPower = power;
		cd.hp = hp;
		cd.maxHp = maxHp;
		
		cd.components = new ChessmanComponentData[1];
		cd.components[0] = new ChessmanComponentData();
		cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
		cd.components[0].name = "MoveToBattlefield";
		
		return cd;
	}
	
	/// <summary>
	/// Builds the same unit as defaultData plus a DidEnterBattlefield component named SickGame,
	/// which the cases later fetch and cast to SickGame.
	/// </summary>
	private ChessmanData testData(float power, float hp, float maxHp)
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
		cd.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		cd.components[1].name = "SickGame";
		
		return cd;
	}

	/// <summary>
	/// The power argument sets only the aura's additionPower, which is stored as a string through
	/// ToString; the piece's own power is fixed at 1 and its hp at 4 of 4.
	/// </summary>
	private ChessmanData powerAuraChessmanData(float power)
	{
		ChessmanData cd = new ChessmanData();
		cd.id = "0";
		cd.type = Chessman.ChessmanType.Unit;
		cd.atlas = "chessman atlas 0";
		cd.sprite = "chessman 0";
		cd.power = cd.originalPower = 1;
		cd.hp = cd.maxHp = 4;
		cd.components = new ChessmanComponentData[2];
		
		cd.components[0] = new ChessmanComponentData();
		cd.components[0].type = ChessmanComponent.Type.ChessmanAction;
		cd.components[0].name = "MoveToBattlefield";
		cd.components[0].param = new Dictionary<string, string>();
		cd.components[0].param["id"] = "0";
		
		cd.components[1] = new ChessmanComponentData();
		cd.components[1].type = ChessmanComponent.Type.Aura;
		cd.components[1].name = "PowerAura";
		cd.components[1].param = new Dictionary<string, string>()
		{
			{"additionPower", power.ToString()}
		};
		
		return cd;
	}

	/// <summary>
	/// Builds a unit with no components and a single Mascot condition.
	/// </summary>
	private ChessmanData mascotChessmanData()
	{
		ChessmanData cd = new ChessmanData();
		cd.id = "0";
		cd.type = Chessman.ChessmanType.Unit;
		cd.atlas = "chessman atlas 0";
		cd.sprite = "chessman 0";
		cd.power = cd.originalPower = 1;
		cd.hp = cd.maxHp = 4;
		
		cd.conditions = new ConditionData[1];
		cd.conditions[0] = new ConditionData();
		cd.conditions[0].name = "Mascot";
		
		return cd;
	}
}
