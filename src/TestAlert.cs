/*
 * Tests the Alert component, which the cases expect to strike chessmen as they enter the
 * battlefield, using the given percent and power. Each case places Alert chessmen built by
 * testData, loads hands, passes to heroIdle, then plays a hand chessman and checks hp or how many
 * chessmen are left. Cases cover camp filtering and a 0% miss, a played chessman facing one or
 * four Alerts, a chessman that summons retinue on entry, and a chessman carrying Trample.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestAlert : GamePlayTestScript {
	public override IEnumerator startTest(){
		yield return waitForState( "heroIdle");
		startTestCaseGroup( "Test alert" );
		yield return StartCoroutine( testAlert() );
		endTestCaseGroup();

		startTestCaseGroup( "Test alert skill chessman" );
		yield return StartCoroutine( testAlertKillChessman1() );
		yield return StartCoroutine( testAlertKillChessman2() );
		endTestCaseGroup();

		startTestCaseGroup( "Test alert with SummonRetinue" );
		yield return StartCoroutine( testWithRetinue1() );
		endTestCaseGroup();

		startTestCaseGroup( "Test alert with Trample" );
		yield return StartCoroutine( testWithTrample() );
		endTestCaseGroup();
	}

	IEnumerator testAlert(){
		float percent = 100;
		float power = 2;
		Vector3[] points = new Vector3[] { Vector3.zero, new Vector3( 2, 2 ), new Vector3( 4, 4 ), new Vector3( 1, 1 ) };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData( "0", points[0], DCPlayer.Camp.Hero );
		// The only Alert chessman is hero-camp at the origin, with percent 100 and power 2.
		startData[0].customize = testData( percent, power ).toJson();
		resetBattlefield( startData );

		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add( defaultData( 0f, 4f, 4f ) );
		resetHeroHand( hand );
		hand = new List<ChessmanData>();
		hand.Add( defaultData( 0f, 4f, 4f ) );
		hand.Add( defaultData( 0f, 4f, 4f ) );
		// The dungeon hand gets two plain 4-hp chessmen: index 0 is used in case 2 and index 1 in
		// case 3.
		resetDungeonHand( chessmen: hand );

		yield return pass( "heroIdle" );

		// case 1: allies shouldn't be attacked
		yield return playHandChessmanOn( 0, points[1], 0 );
		Chessman c1 = gm.bf.unitController.getChessman( points[1] );
		// A hero chessman entering at (2, 2) is an ally of the hero Alert and must keep its full 4
		// hp.
		test( c1.hp, c1.maxHp, "Should not attack allies" );

		// case 2: enemies should be attacked
		yield return playDungeonHandOn( 0, points[2], 0 );
		Chessman c2 = gm.bf.unitController.getChessman( points[2] );
		// A dungeon chessman entering at (4, 4) is an enemy and is expected to drop from 4 to 2.
		test( c2.hp, c2.maxHp - power, "Should attack enemies" );

		// case 3: miss the target with 0% percent
		startData[0].customize = testData( 0, power ).toJson();
		// Rebuilds the Alert with percent 0, with no hand reset after it, and plays the dungeon
		// card at index 1. The chessman at (1, 1) is expected to keep its 4 hp.
		resetBattlefield( startData );
		yield return playDungeonHandOn( 1, points[3], 0 );
		Chessman c3 = gm.bf.unitController.getChessman( points[3] );
		test( c3.hp, c3.maxHp, "Should miss" );
	}
	
	IEnumerator testAlertKillChessman1(){
		float percent = 100;
		float power = 99;
		// A single dungeon Alert with power 99 faces a 4-hp hero chessman played at the origin.
		Vector3 point = new Vector3( 2, 2 );
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData( "0", point, DCPlayer.Camp.Dungeon );
		startData[0].customize = testData( percent, power ).toJson();
		resetBattlefield( startData );
		
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add( defaultData( 0f, 4f, 4f ) );
		resetHeroHand( hand );
		
		Debug.LogWarning( "Waiting" );
		yield return pass( "heroIdle" );

		yield return playHandChessmanOn( 0, Vector3.zero, 0 );

		Debug.LogWarning( "Done" );
	}
	
	IEnumerator testAlertKillChessman2(){
		float percent = 100;
		float power = 2;
		// Four dungeon Alerts sit on the corners of a 4 by 4 square. A chessman played at the
		// centre (2, 2) faces four strikes of power 2, 8 in total against its 4 hp.
		Vector3[] points = new Vector3[] {  Vector3.zero, new Vector3( 4, 0 ), new Vector3( 4, 4 ), new Vector3( 0, 4 ) };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData( "0", points[0], DCPlayer.Camp.Dungeon );
		startData[0].customize = testData( percent, power ).toJson();
		startData[1] = new DungeonChessmanStartData( "0", points[1], DCPlayer.Camp.Dungeon );
		startData[1].customize = testData( percent, power ).toJson();
		startData[2] = new DungeonChessmanStartData( "0", points[2], DCPlayer.Camp.Dungeon );
		startData[2].customize = testData( percent, power ).toJson();
		startData[3] = new DungeonChessmanStartData( "0", points[3], DCPlayer.Camp.Dungeon );
		startData[3].customize = testData( percent, power ).toJson();
		resetBattlefield( startData );
		
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add( defaultData( 0f, 4f, 4f ) );
		resetHeroHand( hand );
		
		Debug.LogWarning( "Waiting" );
		yield return pass( "heroIdle" );
		
		yield return playHandChessmanOn( 0, new Vector3( 2, 2 ), 0 );
		
		Debug.LogWarning( "Done" );
	}
	
	IEnumerator testWithRetinue1(){
		float percent = 100;
		float power = 2;
		Vector3[] points = new Vector3[] {  Vector3.zero, new Vector3( 4, 0 ), new Vector3( 4, 4 ), new Vector3( 0, 4 ) };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData[0] = new DungeonChessmanStartData( "0", points[0], DCPlayer.Camp.Dungeon );
		startData[0].customize = testData( percent, power ).toJson();
		startData[1] = new DungeonChessmanStartData( "0", points[1], DCPlayer.Camp.Dungeon );
		startData[1].customize = testData( percent, power ).toJson();
		startData[2] = new DungeonChessmanStartData( "0", points[2], DCPlayer.Camp.Dungeon );
		startData[2].customize = testData( percent, power ).toJson();
		startData[3] = new DungeonChessmanStartData( "0", points[3], DCPlayer.Camp.Dungeon );
		startData[3].customize = testData( percent, power ).toJson();
		resetBattlefield( startData );
		
		List<ChessmanData> hand = new List<ChessmanData>();
		// The summoner has 2 hp, which a single Alert of power 2 matches.
		hand.Add( summonRetinueData() );
		resetHeroHand( hand );
		
		Debug.LogWarning( "Waiting" );
		yield return pass( "heroIdle" );
		
		yield return playHandChessmanOn( 0, new Vector3( 2, 2 ), 0 );
		
		Debug.LogWarning( "Done" );
		// Four is the number of dungeon Alert chessmen placed above. The test therefore expects
		// the summoner and every summoned chessman to be gone, leaving only the corners.
		test( gm.bf.unitController.getChessmanList( UnitController.CapabilityFilterLevel.ImmuneLeaderSkill ).Count, 4, "All chessman entered battlefield should be killed" );
	}

	IEnumerator testWithTrample(){
		float percent = 100;
		float power = 99;
		// A dungeon Alert of power 99 stands at (2, 2), and a hero Trample chessman with 4 hp and
		// power 4 is played at (1, 1).
		Vector3[] points = new Vector3[] { new Vector3( 2, 2 ), new Vector3( 1, 1 ) };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData( "0", points[0], DCPlayer.Camp.Dungeon );
		startData[0].customize = testData( percent, power ).toJson();
		resetBattlefield( startData );

		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add( trampleChessmanData( 4, 4, 4 ) );
		resetHeroHand( hand );

		Debug.LogWarning( "Waiting" );
		yield return pass( "heroIdle" );
		
		yield return playHandChessmanOn( 0, points[1], 0 );

		Chessman c = gm.bf.unitController.getChessman( points[1] );
		// Reads whichever chessman stands at (1, 1) after the play and expects it at full hp. Per
		// the message, Trample should not attack once its own hp has reached 0.
		test( c.hp, c.maxHp, "Shouldn't attack when self HP is 0" );
	}

	#region Utils
	/// <summary>
	/// Plain unit with only a MoveToBattlefield action, used for hand cards.
	/// </summary>
	ChessmanData defaultData( float power, float hp, float maxHp ){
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
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		return data;
	}

	/// <summary>
	/// Starts from defaultData but replaces its components, dropping MoveToBattlefield, so the
	/// chessman has only the Alert. Percent and power are written as strings, so 100 becomes "100",
	/// and a Taunt condition is added as well.
	/// </summary>
	ChessmanData testData( float percent, float power ){
		ChessmanData data = defaultData( 0f, 4f, 4f );

		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[0].name = "Alert";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["percent"] = percent.ToString();
		data.components[0].param["power"] = power.ToString();

		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Taunt";
		return data;
	}

	/// <summary>
	/// Keeps MoveToBattlefield so the chessman can be played from the hand, and adds a
	/// SummonRetinue component with range "Near".
	/// </summary>
	ChessmanData summonRetinueData(){
		ChessmanData data = defaultData( 0f, 2f, 2f );

		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[1].name = "SummonRetinue";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param[ "range" ] =  "Near";
		data.components[1].param[ "summonData" ] = @"[[""0""], [""0""]]";
		return data;
	}

	/// <summary>
	/// Same stats layout as defaultData, with Trample added as a DidEnterBattlefield component
	/// after MoveToBattlefield.
	/// </summary>
	ChessmanData trampleChessmanData( float power, float hp, float maxHp ){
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
		data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[1].name = "Trample";
		return data;
	}
	#endregion
}
