/*
 * Checks the PowerAura component: a hero unit carrying it raises the power of adjacent allies by
 * its additionPower. The bonus should go away when the aura unit is destroyed or its components
 * are cleared. Tests place units through start data and by playing cards from the hero hand, then
 * compare power with originalPower. A fireball leader removes aura units so their lasting effect
 * can be checked.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TestPowerAura : GamePlayTestScript
{
	public override IEnumerator startTest ()
	{
		yield return waitForState ("heroIdle");
		
		startTestCaseGroup ("Test Aura");
				yield return StartCoroutine (testPowerAura1 ());
		yield return StartCoroutine (testPowerAura2 ());
		endTestCaseGroup ();

		startTestCaseGroup ("Test remove power aura effect");
		yield return StartCoroutine (testRemoveCondition1 ());
		endTestCaseGroup ();
		
	}
	
	/// <summary>
	/// Lays three points in a row with an aura unit already at (1,2). Playing a plain unit at (2,2)
	/// should raise its power by 1, and playing a second aura at (3,2) raises it by 2 in total. Two
	/// fireballs on the aura points should step it back to its original power with no IModifyPower
	/// condition left.
	/// </summary>
	IEnumerator testPowerAura1 ()
	{
		float powerUp = 1f;
		Vector3[] points = new Vector3[] {
			new Vector3 (1, 2), 	//0 
			new Vector3 (2, 2),		//1
			new Vector3 (3, 2)	//2
		}; 
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
		startData [0].customize = powerAuraChessmanData (powerUp).toJson ();
		
		resetBattlefield (startData);
		resetHeroHand (new List<ChessmanData> () {
			defaultData (),
			powerAuraChessmanData (powerUp)
		}, new List<ChessmanData> (){
			leaderData()
		});
		yield return pass ("heroIdle");
		
		// Test power aura
		yield return playHandChessmanOn (0, points [1], 0);
		// The variable named leader holds the plain unit played at points[1].
		Chessman leader = gm.bf.unitController.getChessman (points [1]);
		test (leader.power, leader.originalPower + powerUp, "Play a chessman close to aura should work");
		
		yield return pass ("heroIdle");
		yield return playHandChessmanOn (1, points [2], 0);
		test (leader.power, leader.originalPower + powerUp * 2, "Play a aura close to chessman should work");
		
		// Test remove power aura effect
		yield return useLeaderSkillOn (0, points [0], 0);
		test (leader.power, leader.originalPower + powerUp, "Remove power aura effect when be destroied");
		
		yield return pass ("heroIdle");
		yield return useLeaderSkillOn (0, points [2], 0);
		test (leader.power, leader.originalPower, "Remove power aura effect when be destroied");
		test(leader.cm.getConditions<IModifyPower>().Count, 0, "No power conditions");
	}
	
	/// <summary>
	/// Plays an aura between two hero units and one dungeon unit. Only the two allies should gain 1
	/// power, and the dungeon unit should keep its original power.
	/// </summary>
	IEnumerator testPowerAura2 ()
	{
		float powerUp = 1f;
		Vector3[] points = new Vector3[] {
			new Vector3 (2, 2), 	//0 
			new Vector3 (3, 2),		//1
			new Vector3 (1, 2),		//2
			new Vector3 (2, 3)		//3
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
		// Start data indices are offset from point indices, so points[0] is left empty for the
		// aura played from the hand.
		startData [0] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Hero);
		startData [0].customize = defaultData ().toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [2], DCPlayer.Camp.Hero);
		startData [1].customize = defaultData ().toJson ();
		startData [2] = new DungeonChessmanStartData ("0", points [3], DCPlayer.Camp.Dungeon);
		startData [2].customize = defaultData ().toJson ();
		
		resetBattlefield (startData);
		resetHeroHand (new List<ChessmanData> () {
			powerAuraChessmanData (powerUp)
		});
		yield return pass ("heroIdle");
		
		yield return playHandChessmanOn (0, points [0], 0);
		Chessman c1 = gm.bf.unitController.getChessman (points [1]);
		Chessman c2 = gm.bf.unitController.getChessman (points [2]);
		Chessman c3 = gm.bf.unitController.getChessman (points [3]);
		test (c1.power, c1.originalPower + powerUp, "Allies should powerup");
		test (c2.power, c2.originalPower + powerUp, "Allies should powerup");
		test (c3.power, c3.originalPower, "Enemy shouldn't power up");
	}
	
	/// <summary>
	/// clearConditions(false) on the neighbour should leave the aura bonus in place.
	/// clearComponents(false) on the aura unit should remove the aura and, with it, the bonus on
	/// the neighbour.
	/// </summary>
	IEnumerator testRemoveCondition1 ()
	{
		float powerUp = 1f;
		Vector3[] points = new Vector3[] {
			new Vector3 (2, 2), 	//0 
			new Vector3 (3, 2)		//1
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData [0] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Hero);
		startData [0].customize = defaultData ().toJson ();
		
		resetBattlefield (startData);
		resetHeroHand (new List<ChessmanData> () {
			powerAuraChessmanData (powerUp)
		});
		yield return pass ("heroIdle");
		
		yield return playHandChessmanOn (0, points [0], 0);
		Chessman c0 = gm.bf.unitController.getChessman (points [0]);
		Chessman c1 = gm.bf.unitController.getChessman (points [1]);
		test (c1.power, c1.originalPower + powerUp, "Power aura should work with allies");
		
		c1.cm.clearConditions (false);
		test (c1.power, c1.originalPower + powerUp, "Clear condition without force option cannot remove power aura effect");
		
		c0.clearComponents (false);
		test (c1.power, c1.originalPower, "Clear condition can remove power aura and remove power aura effect of near by allies");
	}
	
	/// <summary>
	/// The power argument sets the aura's bonus through additionPower. The unit's own power is
	/// fixed at 1 and its hp at 4.
	/// </summary>
	ChessmanData powerAuraChessmanData (float power)
	{
		ChessmanData data = new ChessmanData ();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 1;
		data.hp = data.maxHp = 4;
		data.components = new ChessmanComponentData[2];
		
		data.components [0] = new ChessmanComponentData ();
		data.components [0].type = ChessmanComponent.Type.ChessmanAction;
		data.components [0].name = "MoveToBattlefield";
		data.components [0].param = new Dictionary<string, string> ();
		data.components [0].param ["id"] = "0";
		
		data.components [1] = new ChessmanComponentData ();
		data.components [1].type = ChessmanComponent.Type.Aura;
		data.components [1].name = "PowerAura";
		data.components [1].param = new Dictionary<string, string> ();
		data.components [1].param.Add ("additionPower", power.ToString ());
		
		return data;
	}
	
	/// <summary>
	/// A plain unit with power 1 and 10 hp whose only component moves it onto the battlefield when
	/// played.
	/// </summary>
	ChessmanData defaultData ()
	{
		ChessmanData data = new ChessmanData ();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 1;
		data.hp = data.maxHp = 10;
		data.components = new ChessmanComponentData[1];
		
		data.components [0] = new ChessmanComponentData ();
		data.components [0].type = ChessmanComponent.Type.ChessmanAction;
		data.components [0].name = "MoveToBattlefield";
		data.components [0].param = new Dictionary<string, string> ();
		data.components [0].param ["id"] = "0";
		
		return data;
	}
	
	/// <summary>
	/// Builds a leader whose ActionOnPoint runs ImpFireball with power 20, passed in the nested
	/// JSON string.
	/// </summary>
	ChessmanData leaderData ()
	{
		ChessmanData data = new ChessmanData ();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.type = Chessman.ChessmanType.Leader;
		data.sp = data.maxSp = 99;
		data.components = new ChessmanComponentData[1];
		
		data.components [0] = new ChessmanComponentData ();
		data.components [0].type = ChessmanComponent.Type.ChessmanAction;
		data.components [0].name = "ActionOnPoint";
		data.components [0].param = new Dictionary<string, string> () {
			{"name", "ImpFireball"},
			{"param", "{\"actionSP\": \"1\", \"iconSprite\": \"action fireball\", \"power\": \"20\"}"}
		};
		
		return data;
	}
}
