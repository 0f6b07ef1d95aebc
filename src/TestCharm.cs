/*
 * Runs play-mode checks of the Charm effect through the GamePlayTestScript flow. startTest waits
 * for heroIdle, then runs each scenario coroutine to the end inside a named test case group, so
 * the scenarios run one after another on the shared gm battlefield. Each scenario builds units
 * from the private ChessmanData builders at the end, serialized with toJson into a start entry's
 * customize field or dealt into a hand. It then places or plays them, advances the game with pass,
 * and compares outcomes with test(actual, expected, message). Scenarios set the hands, battlefield
 * and, where they read it, camp hp themselves before acting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

public class TestCharm : GamePlayTestScript {
	
	/// <summary>
	/// Each nested StartCoroutine is yielded, so a scenario finishes before its group is closed and
	/// the next group opens. The groups only label results.
	/// </summary>
	public override IEnumerator startTest() {
		// No scenario starts until the game reaches heroIdle, the same state every pass in the
		// scenarios advances to.
		yield return waitForState("heroIdle");
		
		startTestCaseGroup("Test combat");
		yield return StartCoroutine(testCombat());
		endTestCaseGroup();

		startTestCaseGroup("Test two turns");
		yield return StartCoroutine(testTwoTurns());
		endTestCaseGroup();

		startTestCaseGroup("Test double charm");
		yield return StartCoroutine(testDoubleCharm());
		endTestCaseGroup();

		// The three target checks share one group. Each plays a charm next to a unit that is an
		// ally, an elite or a mascot, and expects no BattleEnd component on that unit afterwards.
		startTestCaseGroup("Test target");
		yield return StartCoroutine(testAlly());
		yield return StartCoroutine(testElite());
		yield return StartCoroutine(testMoscot());
		endTestCaseGroup();

		startTestCaseGroup("Test camp hp");
		yield return StartCoroutine(testLoseMorale());
		endTestCaseGroup();

		startTestCaseGroup("Test aura");
		yield return StartCoroutine(testAura());
		yield return StartCoroutine(testAuraEffect());
		endTestCaseGroup();


	}


	/// <summary>
	/// Test the charm behavior in the middle of combat
	/// </summary>
	/// <returns></returns>
	IEnumerator testCombat() {
		// Generate positions
		Vector3[] points = { new Vector3(2, 2), new Vector3(3, 2), new Vector3(1, 1) };

		// Generate locals
		Chessman chessman;
		
		// Fill in hero, dungeon hand
		List<ChessmanData> chessmanData = new List<ChessmanData>();
		// Two charm cards are dealt because the scenario plays one for each layout, from hand
		// slots 0 and 1.
		chessmanData.Add(charmData());
		chessmanData.Add(charmData());
		resetHeroHand(chessmanData);

		// Make the battle start first
		yield return pass("heroIdle");
		
		// Initial battlefield
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		// Both enemies are hp 1 units with AttackNearOne, so a hit from either is expected to kill
		// the other. points[0] at (2,2) touches both the charm cell (1,1) and points[1] at (3,2).
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(1).toJson();
		resetBattlefield(startData);

		// Two hero units are expected here: the charmer that was just played plus the one enemy it
		// turned.
		yield return playHandChessmanOn(0, points[2], 0);
		test(gm.bf.unitController.getChessmanList(DCPlayer.Camp.Hero).Count, 2, "Should charm an enemy");
		// After one pass the turned unit is expected to have killed the unit at points[1] and then
		// gone back to the dungeon camp.
		yield return pass("heroIdle");
		test(gm.bf.unitController.tryGetChessman(points[1], out chessman), false, "Charmed unit should kill its ally");
		test(gm.bf.unitController.getChessman(points[0]).camp, DCPlayer.Camp.Dungeon, "Should return to dungeon camp");

		// Flip the position
		startData = new DungeonChessmanStartData[2];
		// The same two cells are filled, but the entries go to resetBattlefield in reverse order.
		// With that as the only change, the unit at points[0] is now expected to be the one that
		// dies.
		startData[0] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(1).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(1).toJson();
		resetBattlefield(startData);

		// Play cards second time
		yield return playHandChessmanOn(1, points[2], 0);
		yield return pass("heroIdle");
		test(gm.bf.unitController.tryGetChessman(points[0], out chessman), false, "Charmed unit should be killed by its ally");
	}



	/// <summary>
	/// Test whether camp can charm the unit for one turn
	/// </summary>
	/// <returns></returns>
	IEnumerator testTwoTurns() {
		// Generate positions
		Vector3[] points = { Vector3.zero };
		
		// Initial battlefield
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(1).toJson();
		resetBattlefield(startData);

		// Bind battle end
		ChessmanComponentData data = new ChessmanComponentData();
		// The Charmed component is attached directly instead of playing a charm card, so the camp
		// switch and its expiry can be checked on a lone unit with no combat. Adding it is
		// expected to switch the unit to the hero camp at once.
		data.type = ChessmanComponent.Type.BattleEnd;
		data.name = "Charmed";
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		c0.addComponent(data);
		test(c0.camp, DCPlayer.Camp.Hero, "Should change camp to hero");

		// Make the battle start first
		yield return pass("heroIdle");
		// The first pass is expected to end the charm and send the unit back to the dungeon camp.
		test(c0.camp, DCPlayer.Camp.Dungeon, "Should return to dungeon camp");

		// Make the battle start second
		yield return pass("heroIdle");
		// The second pass checks that the unit does not switch again and that no BattleEnd
		// component is left on it.
		test(c0.camp, DCPlayer.Camp.Dungeon, "Charmed should work for only one turn");
		test(c0.getComponents<IBattleEnd>().Count, 0, "Charmed should be removed");
		// In a Unity coroutine, yielding null resumes on the next frame before the scenario
		// returns.
		yield return null;
	}



	/// <summary>
	/// Test whether camp can charm the unit without double charm bug
	/// </summary>
	/// <returns></returns>
	IEnumerator testDoubleCharm() {
		// Generate positions
		Vector3[] points = { Vector3.zero };
		
		// Initial battlefield
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(1).toJson();
		resetBattlefield(startData);

		// Bind battle end
		ChessmanComponentData data = new ChessmanComponentData();
		data.type = ChessmanComponent.Type.BattleEnd;
		data.name = "Charmed";
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		c0.addComponent(data);
		test(c0.camp, DCPlayer.Camp.Hero, "Should change to hero camp");
		// Adding the same Charmed data a second time is expected to switch the camp back instead
		// of stacking, so two charms cancel out. The pass afterwards must not flip the unit again.
		c0.addComponent(data);
		test(c0.camp, DCPlayer.Camp.Dungeon, "Should change to dungeon camp");

		// Make the battle start first
		yield return pass("heroIdle");
		test(c0.camp, DCPlayer.Camp.Dungeon, "Should revert to dungeon camp");
	}



	/// <summary>
	/// Test whether camp can charm an ally in the middle of combat
	/// </summary>
	/// <returns></returns>
	IEnumerator testAlly() {
		// Clears the board before the hand is set and the pass runs. testElite, testMoscot,
		// testLoseMorale and both aura scenarios do the same.
		resetBattlefield(null);

		// Generate positions
		Vector3[] points = { new Vector3(2, 2), new Vector3(1, 1) };

		// Fill in hero, dungeon hands
		List<ChessmanData> chessmanData;
		chessmanData = new List<ChessmanData>();
		chessmanData.Add(charmData());
		resetHeroHand(chessmanData);

		// Make the battle start first
		yield return pass("heroIdle");
		
		// Initial battlefield
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		// The only unit already belongs to the hero camp, so the charm played at (1,1) finds no
		// enemy. The check expects getComponents to return null for it.
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = defaultData(1).toJson();
		resetBattlefield(startData);

		yield return playHandChessmanOn(0, points[1], 0);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		test(c0.getComponents<IBattleEnd>(), null, "Charm should not apply to an ally");
	}
	


	/// <summary>
	/// Test whether camp cannot charm an elite in the middle of combat
	/// </summary>
	/// <returns></returns>
	IEnumerator testElite() {
		resetBattlefield(null);

		// Generate positions
		Vector3[] points = { new Vector3(2, 2), new Vector3(1, 1) };

		// Fill in hero, dungeon hands
		List<ChessmanData> chessmanData;
		chessmanData = new List<ChessmanData>();
		chessmanData.Add(charmData());
		resetHeroHand(chessmanData);

		// Make the battle start first
		yield return pass("heroIdle");
		
		// Initial battlefield
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		// eliteData carries an Elite condition and has no combat component. A charm played at the
		// adjacent cell (1,1) is expected to leave the unit with no BattleEnd component.
		startData[0].customize = eliteData().toJson();
		resetBattlefield(startData);

		yield return playHandChessmanOn(0, points[1], 0);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		test(c0.getComponents<IBattleEnd>(), null, "Charm should not apply to an elite");
	}
	


	/// <summary>
	/// Test whether camp cannot charm a mascot in the middle of combat
	/// </summary>
	/// <returns></returns>
	IEnumerator testMoscot() {
		resetBattlefield(null);

		// Generate positions
		Vector3[] points = { new Vector3(2, 2), new Vector3(1, 1) };

		// Fill in hero, dungeon hands
		List<ChessmanData> chessmanData;
		chessmanData = new List<ChessmanData>();
		chessmanData.Add(charmData());
		resetHeroHand(chessmanData);

		// Make the battle start first
		yield return pass("heroIdle");
		
		// Initial battlefield
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		// Same setup as testElite, but with the Mascot condition from mascotData on the target.
		startData[0].customize = mascotData().toJson();
		resetBattlefield(startData);

		yield return playHandChessmanOn(0, points[1], 0);
		Chessman c0 = gm.bf.unitController.getChessman(points[0]);
		test(c0.getComponents<IBattleEnd>(), null, "Charm should not apply to a mascot");
	}



	/// <summary>
	/// Test whether charm will lose morale of charmer
	/// </summary>
	/// <returns></returns>
	IEnumerator testLoseMorale() {
		// This is the score given to LoseMoraleOnLeave. The hero camp is expected to drop by
		// exactly this amount.
		const float loseScore = 10f;
		// Generate positions
		Vector3[] points = { new Vector3(2, 2), new Vector3(3, 3), new Vector3(1, 1) };

		// Execute resets
		gm.hero.campHp = 200;
		gm.dungeon.campHp = 200;
		resetBattlefield(null);

		// Fill in hero, dungeon hands
		List<ChessmanData> chessmanData;
		chessmanData = new List<ChessmanData>();
		chessmanData.Add(charmData());
		resetHeroHand(chessmanData);
		
		// Let the battle start first
		yield return pass("heroIdle");

		// Set an score cost manually immediately after the lose morale component
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		// The unit at (2,2), next to the charm cell (1,1), has only a LeaveBattlefield component.
		// The hp 1 default unit at (3,3) with AttackNearOne is placed beside it so the turned unit
		// can leave the battlefield during the pass.
		startData[0].customize = loseMoraleData(loseScore).toJson();
		startData[1] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[1].customize = defaultData(1).toJson();
		resetBattlefield(startData);

		// Play the chessman
		yield return playHandChessmanOn(0, points[2], 0);
		yield return pass("heroIdle");

		// Expect hero hp
		test(gm.hero.campHp, gm.hero.maxCampHp - loseScore, "Charm should apply to lose morale");
	}



	/// <summary>
	/// Test whether camp aura that applies to the source changes will affect the new camp
	/// </summary>
	/// <returns></returns>
	IEnumerator testAura() {
		// Generate positions
		Vector3[] points = { new Vector3(2, 2), new Vector3(3, 2), new Vector3(1, 2) };

		// Execute resets
		resetBattlefield(null);

		// Fill in dungeon hand
		List<ChessmanData> chessmanData;
		chessmanData = new List<ChessmanData>();
		// The dungeon hand holds one PowerAura unit granting +1 power. It is played only after the
		// battlefield is reset, so it lands beside the unit placed at (3,2).
		chessmanData.Add(powerAuraChessmanData(1));
		resetDungeonHand(chessmanData);

		// Fill in hero hand
		chessmanData = new List<ChessmanData>();
		chessmanData.Add(charmData());
		resetHeroHand(chessmanData);
		
		// Make the battle start first
		yield return pass("heroIdle");

		// Generate battlefield
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(1).toJson();
		resetBattlefield(startData);

		// Play cards
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		// With the aura owner at (2,2) next to c1 at (3,2), c1 is expected at originalPower + 1,
		// so 1 + 1 = 2.
		yield return playDungeonHandOn(0, points[0], 0);
		test(c1.power, c1.originalPower + 1, "C1 should power up by power aura");
		// The charmer at (1,2) is next to the aura owner at (2,2), not to c1. The checks expect
		// the aura to follow its owner to the hero camp, so c1 drops back to 1 and the charmer c2
		// rises to 2.
		yield return playHandChessmanOn(0, points[2], 0);
		Chessman c2 = gm.bf.unitController.getChessman(points[2]);
		test(c1.power, c1.originalPower, "Power aura effect should be removed since power aura owner was changed");
		test(c2.power, c2.originalPower + 1, "C2 should power up by power aura (charmed)");
		// After the pass the charm is expected to end and the +1 to move from c2 back to c1.
		yield return pass("heroIdle");
		test(c1.power, c1.originalPower + 1, "Aura effect should return to its owner");
		test(c2.power, c2.originalPower, "Aura effect should return to its owner");
	}



	/// <summary>
	/// Mirrors testAura, but the charmer is placed at (4,2), next to c1 at (3,2) rather than next
	/// to the aura owner. Here c1 is expected to change camp, lose the dungeon aura's +1 while
	/// charmed, and regain it after the pass.
	/// </summary>
	IEnumerator testAuraEffect() {
		// Generate positions
		Vector3[] points = { new Vector3(2, 2), new Vector3(3, 2), new Vector3(4, 2) };

		// Execute resets
		resetBattlefield(null);

		// Fill in dungeon hand
		List<ChessmanData> chessmanData = new List<ChessmanData>();
		chessmanData.Add(powerAuraChessmanData(1));
		resetDungeonHand(chessmanData);

		// Fill in hero hand
		chessmanData = new List<ChessmanData>();
		chessmanData.Add(charmData());
		resetHeroHand(chessmanData);
		
		// Make the battle start first
		yield return pass("heroIdle");

		// Generate battlefield
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[1], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(1).toJson();
		resetBattlefield(startData);

		// Play cards
		Chessman c1 = gm.bf.unitController.getChessman(points[1]);
		yield return playDungeonHandOn(0, points[0], 0);
		test(c1.power, c1.originalPower + 1, "C1 should power up by power aura");
		yield return playHandChessmanOn(0, points[2], 0);
		test(c1.power, c1.originalPower, "Power aura effect should be removed since camp was changed");
		yield return pass("heroIdle");
		test(c1.power, c1.originalPower + 1, "Aura effect should return to its owner");
	}


	/// <summary>
	/// Builds a plain unit with power 1, hp and maxHp both set to the argument, and
	/// MoveToBattlefield plus AttackNearOne. Every scenario here passes 1, so a single hit of power
	/// 1 is expected to remove it, which testCombat relies on.
	/// </summary>
	private ChessmanData defaultData(float hp) {
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = 1;
		chessmanData.hp = chessmanData.maxHp = hp;
		chessmanData.components = new ChessmanComponentData[2];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "MoveToBattlefield";
		chessmanData.components[1] = new ChessmanComponentData();
		chessmanData.components[1].type = ChessmanComponent.Type.UnitCombat;
		chessmanData.components[1].name = "AttackNearOne";
		return chessmanData;
	}



	/// <summary>
	/// Same base unit as defaultData at hp 1, plus a Charm component on the DidEnterBattlefield
	/// trigger. The charm is therefore expected to fire when the card is played onto the board in
	/// the middle of combat.
	/// </summary>
	private ChessmanData charmData() {
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = 1;
		chessmanData.hp = chessmanData.maxHp = 1;
		chessmanData.components = new ChessmanComponentData[3];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "MoveToBattlefield";
		chessmanData.components[1] = new ChessmanComponentData();
		chessmanData.components[1].type = ChessmanComponent.Type.UnitCombat;
		chessmanData.components[1].name = "AttackNearOne";
		chessmanData.components[2] = new ChessmanComponentData();
		chessmanData.components[2].type = ChessmanComponent.Type.DidEnterBattlefield;
		chessmanData.components[2].name = "Charm";
		return chessmanData;
	}



	/// <summary>
	/// Has only MoveToBattlefield and an Elite condition, with no UnitCombat component, so the
	/// target itself does not attack during the target checks.
	/// </summary>
	private ChessmanData eliteData() {
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = 1;
		chessmanData.hp = chessmanData.maxHp = 1;
		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "MoveToBattlefield";
		chessmanData.conditions = new ConditionData[1];
		chessmanData.conditions[0] = new ConditionData();
		chessmanData.conditions[0].name = "Elite";
		return chessmanData;
	}



	/// <summary>
	/// Same as eliteData, but with a Mascot condition in place of Elite.
	/// </summary>
	private ChessmanData mascotData() {
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = 1;
		chessmanData.hp = chessmanData.maxHp = 1;
		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "MoveToBattlefield";
		chessmanData.conditions = new ConditionData[1];
		chessmanData.conditions[0] = new ConditionData();
		chessmanData.conditions[0].name = "Mascot";
		return chessmanData;
	}



	/// <summary>
	/// LoseMoraleOnLeave on the LeaveBattlefield trigger is the only component. Its loseScore param
	/// is stored as a string, so 10f becomes "10".
	/// </summary>
	private ChessmanData loseMoraleData(float loseScore) {
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = 1;
		chessmanData.hp = chessmanData.maxHp = 1;
		chessmanData.components = new ChessmanComponentData[1];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.LeaveBattlefield;
		chessmanData.components[0].name = "LoseMoraleOnLeave";
		chessmanData.components[0].param = new Dictionary<string, string>();
		chessmanData.components[0].param.Add("loseScore", loseScore.ToString());
		return chessmanData;
	}

	/// <summary>
	/// The power argument goes only into PowerAura's additionPower param, so 1 becomes "1". The
	/// unit's own power stays 1, its hp is 4 rather than 1, and its MoveToBattlefield component
	/// gets an id param of "0".
	/// </summary>
	private ChessmanData powerAuraChessmanData(float power) {
		ChessmanData chessmanData = new ChessmanData();
		chessmanData.id = "0";
		chessmanData.type = Chessman.ChessmanType.Unit;
		chessmanData.atlas = "chessman atlas 0";
		chessmanData.sprite = "chessman 0";
		chessmanData.power = chessmanData.originalPower = 1;
		chessmanData.hp = chessmanData.maxHp = 4;
		chessmanData.components = new ChessmanComponentData[2];
		chessmanData.components[0] = new ChessmanComponentData();
		chessmanData.components[0].type = ChessmanComponent.Type.ChessmanAction;
		chessmanData.components[0].name = "MoveToBattlefield";
		chessmanData.components[0].param = new Dictionary<string,string>();
		chessmanData.components[0].param["id"] = "0";
		chessmanData.components[1] = new ChessmanComponentData();
		chessmanData.components[1].type = ChessmanComponent.Type.Aura;
		chessmanData.components[1].name = "PowerAura";
		chessmanData.components[1].param = new Dictionary<string, string>();
		chessmanData.components[1].param.Add("additionPower", power.ToString());
		return chessmanData;
	}
}
