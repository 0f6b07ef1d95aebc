/*
 * Checks the Accumulate condition on a hand chessman against the leaders' sp. Each coroutine
 * resets the battlefield and loads a hand holding one Accumulate card of amount 3, plus any
 * leaders. It then draws the hand or passes the turn and asserts on checkActionConditions of the
 * first hand card. startTest waits for heroIdle first and runs the four cases in sequence inside
 * one test-case group, so each case relies on its own resetBattlefield call rather than on the
 * previous case's end state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestAccumulate : GamePlayTestScript {
	public override IEnumerator startTest(){
		yield return waitForState( "heroIdle");
		startTestCaseGroup( "Base test" );
		yield return StartCoroutine( testNoLeaders() );
		yield return StartCoroutine( testOneLeader() );
		yield return StartCoroutine( testTwoLeaders() );
		yield return StartCoroutine( testDungeon() );
		endTestCaseGroup();
	}
	IEnumerator testNoLeaders(){
		resetBattlefield();

		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add( accumulateData( 3 ) );
		resetHeroHand( hand );

		// The assertions read gm.hero.hand[0], so the Accumulate card has to be drawn into the
		// hand before anything is checked.
		yield return heroDrawFullHand();

		// With no leader list passed to resetHeroHand, the test expects the condition to hold
		// whatever the amount.
		test( gm.hero.hand[0].cm.checkActionConditions(), true, "Always pass if no leaders" );
	}
	
	IEnumerator testOneLeader(){
		resetBattlefield();

		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add( accumulateData( 3 ) );
		List<ChessmanData> leaders = new List<ChessmanData>();
		leaders.Add( leaderData( 3f ) );
		resetHeroHand( hand, leaders );
		
		yield return heroDrawFullHand();
		
		test( gm.hero.hand[0].cm.checkActionConditions(), true, "Should pass when there's only one leader and sp is enough" );

		// Lowers the only leader's sp from 3 to 2, below the amount of 3. The test expects the
		// re-run check to fail, so the condition reads the leader's current sp at check time.
		gm.hero.leader[0].sp--;
		test( gm.hero.hand[0].cm.checkActionConditions(), false, "Should not pass when the only one leader's sp is not enough" );
	}
	
	IEnumerator testTwoLeaders(){
		resetBattlefield();
		
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add( accumulateData( 3 ) );
		List<ChessmanData> leaders = new List<ChessmanData>();
		leaders.Add( leaderData( 3f ) );
		leaders.Add( leaderData( 3f ) );
		resetHeroHand( hand, leaders );
		
		yield return heroDrawFullHand();
		
		test( gm.hero.hand[0].cm.checkActionConditions(), true, "Should pass when all leaders' sp are ok" );
		
		// Only the second leader drops to 2 while the first keeps 3. Expecting failure means one
		// short leader is enough to block the card.
		gm.hero.leader[1].sp--;
		test( gm.hero.hand[0].cm.checkActionConditions(), false, "Not all leaders' sp are ok, should not pass" );
	}
	
	IEnumerator testDungeon(){
		resetBattlefield();
		
		List<ChessmanData> hand = new List<ChessmanData>();
		hand.Add( accumulateData( 3 ) );
		List<ChessmanData> leaders = new List<ChessmanData>();
		leaders.Add( leaderData( 1f ) );
		leaders.Add( leaderData( 1f ) );
		// Both dungeon leaders have sp 1, below the amount of 3, yet the check is expected to
		// pass, so the dungeon side is not held to the sp requirement.
		resetDungeonHand( hand, leaders );

		yield return pass("heroIdle");
		
		test( gm.dungeon.hand[0].cm.checkActionConditions(), true, "Dungeon should always be ok" );
	}
	
	/// <summary>
	/// Base unit with power 0 and hp 1, carrying a MoveToBattlefield action and an AttackNearOne
	/// combat component.
	/// </summary>
	ChessmanData defaultData(){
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
		data.components[1].type = ChessmanComponent.Type.UnitCombat;
		data.components[1].name = "AttackNearOne";
		return data;
	}
	
	/// <summary>
	/// Builds on defaultData and attaches one Accumulate condition. The amount is stored as a
	/// string param, so 3 becomes "3".
	/// </summary>
	ChessmanData accumulateData( int amount ){
		ChessmanData data = defaultData();
		data.conditions = new ConditionData[1];
		data.conditions[0] = new ConditionData();
		data.conditions[0].name = "Accumulate";
		data.conditions[0].param = new Dictionary<string, string>();
		data.conditions[0].param.Add( "amount", amount.ToString() );
		return data;
	}
	
	/// <summary>
	/// Builds a leader whose sp and maxSp are both set to the argument, with one ActionOnPoint
	/// action whose nested param is a JSON string. The cases only vary sp.
	/// </summary>
	ChessmanData leaderData( float sp ){
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		
		data.type = Chessman.ChessmanType.Leader;
		data.sp = data.maxSp = sp;
		data.components = new ChessmanComponentData[1];
		
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnPoint";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["name"] = "ImpFireball";
		
		data.components[0].param["param"] = @"{""actionSP"": ""1"", ""power"": ""1""}";
		return data;
	}
}
