/*
 * Tests the AcutePoison condition applied directly to a single dungeon chessman at (2, 2) with
 * power 2 and hp 4. Each case rebuilds the battlefield from start data and adds one or two
 * AcutePoison conditions through the chessman's condition manager. It then passes the turn back to
 * heroIdle and compares hp or the number of IPoison conditions. Each of the three cases runs in
 * its own test-case group after the initial wait for heroIdle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestAcutePoison : GamePlayTestScript {
	public override IEnumerator startTest(){
		yield return waitForState( "heroIdle");
		
		startTestCaseGroup( "Test with adding condition" );
		yield return StartCoroutine( testWithAddingCondition() );
		endTestCaseGroup();
		
		startTestCaseGroup( "Test with poisoned to die" );
		yield return StartCoroutine( testWithPoisonedToDie() );
		endTestCaseGroup();
		
		startTestCaseGroup( "Test merge" );
		yield return StartCoroutine( testMerge() );
		endTestCaseGroup();
	}

	IEnumerator testWithAddingCondition(){
		Vector3[] points = new Vector3[] { new Vector3( 2f, 2f ) };
		float damage = 1f;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData( "0", points[0], DCPlayer.Camp.Dungeon );
		startData[0].customize = defaultData( 2, 4, 4 ).toJson();
		resetBattlefield( startData );

		Chessman chessman = gm.bf.unitController.getChessman( points[0] );
		chessman.cm.addCondition( acutePoisonData( damage ) );
		// hp is captured after the condition is added, so the expected drop comes only from the
		// end-of-battle tick: 4 - 1 = 3.
		float oldHp = chessman.hp;
		
		yield return pass("heroIdle");
		test( chessman.hp, oldHp - damage, "Should take damage when battle end" );

		// A second pass is expected to cause no further loss and to leave no IPoison condition, so
		// the poison acts once and is then removed.
		oldHp = chessman.hp;
		yield return pass("heroIdle");
		test( chessman.hp, oldHp, "Shouldn't take damage" );
		test( chessman.cm.getConditions<IPoison>().Count, 0, "Should remove the condition" );
	}
	
	IEnumerator testWithPoisonedToDie(){
		Vector3[] points = new Vector3[] { new Vector3( 2f, 2f ) };
		float damage = 4f;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData( "0", points[0], DCPlayer.Camp.Dungeon );
		startData[0].customize = defaultData( 2, 4, 4 ).toJson();
		resetBattlefield( startData );
		
		Chessman chessman = gm.bf.unitController.getChessman( points[0] );
		chessman.cm.addCondition( acutePoisonData( damage ) );

		yield return pass("heroIdle");
		// A damage of 4 equals the starting hp of 4, so the chessman is expected to be gone and
		// getChessman to return null.
		test<Chessman>( gm.bf.unitController.getChessman( points[0] ), null, "Should take damage when battle end" );
	}
	
	IEnumerator testMerge(){
		Vector3[] points = new Vector3[] { new Vector3( 2f, 2f ) };
		float damage = 1f;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData( "0", points[0], DCPlayer.Camp.Dungeon );
		startData[0].customize = defaultData( 2, 4, 4 ).toJson();
		resetBattlefield( startData );

		Chessman chessman = gm.bf.unitController.getChessman( points[0] );
		chessman.cm.addCondition( acutePoisonData( damage ) );
		// Adding the same poison twice is expected to keep two separate conditions rather than
		// combine them. Both then apply: 4 - 1 - 1 = 2.
		chessman.cm.addCondition( acutePoisonData( damage ) );
		test( chessman.cm.getConditions<IPoison>().Count, 2, "Should exist 2 conditions" );

		float oldHp = chessman.hp;
		yield return pass("heroIdle");
		test( chessman.hp, oldHp - damage - damage, "Should take damage when battle end" );
	}
	
	#region utils
	/// <summary>
	/// Builds a unit without any components; only power, hp and maxHp come from the arguments.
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
		return data;
	}
	
	/// <summary>
	/// Damage is stored in string form under the "damage" key, so 1f becomes "1".
	/// </summary>
	ConditionData acutePoisonData( float damage ){
		ConditionData data = new ConditionData();
		data.name = "AcutePoison";
		data.param = new Dictionary<string, string>();
		data.param.Add( "damage", damage.ToString() );
		return data;
	}
	#endregion
}
