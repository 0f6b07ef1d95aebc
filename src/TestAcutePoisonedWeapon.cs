/*
 * Tests the AcutePoisonedWeapon component, attached as a DidTakeDamage component next to a
 * UnitCombat component on a hero-camp attacker. Each case places an attacker and one or two
 * dungeon targets of hp 10, passes a turn back to heroIdle, and checks the targets' hp and IPoison
 * conditions. The expected hp subtracts the attack power of 1 and, when poisoned, the weapon
 * damage of 1. Later cases check that an out-of-reach target is untouched, that a dispel cast on
 * the attacker beforehand stops the poison, and that damage from an Alert component, which is not
 * UnitCombat, adds no poison.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestAcutePoisonedWeapon : GamePlayTestScript {
	public override IEnumerator startTest(){
		yield return waitForState( "heroIdle");
		
		startTestCaseGroup( "Test with attacking" );
		yield return StartCoroutine( testWithAttackNearOne() );
		yield return StartCoroutine( testWithPenetrationAttack() );
		endTestCaseGroup();
		
		startTestCaseGroup( "Test without attacking" );
		yield return StartCoroutine( testWithoutAttacking() );
		endTestCaseGroup();
		
		startTestCaseGroup( "Test when dispelled" );
		yield return StartCoroutine( testWhenDispelled() );
		endTestCaseGroup();
		
		startTestCaseGroup( "Test other damages" );
		yield return StartCoroutine( testOtherDamages() );
		endTestCaseGroup();
	}
	
	IEnumerator testWithAttackNearOne(){
		Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(1, 0) };
		float damage = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData( "0", points[0], DCPlayer.Camp.Hero );
		startData[0].customize = acutePoisonedWeaponChessmanData( 1, 4, 4, damage, "AttackNearOne" ).toJson();
		startData[1] = new DungeonChessmanStartData( "0", points[1], DCPlayer.Camp.Dungeon );
		startData[1].customize = defaultData( 2, 10, 10 ).toJson();
		resetBattlefield( startData );
		
		Chessman chessman = gm.bf.unitController.getChessman( points[1] );
		float oldHp = chessman.hp;
		
		yield return pass( "heroIdle" );
		// The expected hp is 10 - 1 (attack) - 1 (poison) = 8. The pass both resolves combat and
		// ticks the poison, after which no IPoison condition should remain.
		test( chessman.hp, oldHp - 1 - damage, "Should take damage and be poisoned when battle end" );
		test( chessman.cm.getConditions<IPoison>().Count, 0, "Should remove poison" );
	}
	
	IEnumerator testWithPenetrationAttack(){
		// The targets sit in a row at distances 2 and 4 from the attacker, and the
		// PenetrationAttack range param is 4, so both are expected to be hit and poisoned.
		Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(2, 0), new Vector3( 4, 0 ) };
		float damage = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
		startData[0] = new DungeonChessmanStartData( "0", points[0], DCPlayer.Camp.Hero );
		startData[0].customize = acutePoisonedWeaponChessmanData( 1, 4, 4, damage, "PenetrationAttack" ).toJson();
		startData[1] = new DungeonChessmanStartData( "0", points[1], DCPlayer.Camp.Dungeon );
		startData[1].customize = defaultData( 2, 10, 10 ).toJson();
		startData[2] = new DungeonChessmanStartData( "0", points[2], DCPlayer.Camp.Dungeon );
		startData[2].customize = defaultData( 2, 10, 10 ).toJson();
		resetBattlefield( startData );
		
		Chessman chessman1 = gm.bf.unitController.getChessman( points[1] );
		float oldHp1 = chessman1.hp;
		Chessman chessman2 = gm.bf.unitController.getChessman( points[2] );
		float oldHp2 = chessman2.hp;
		
		yield return pass( "heroIdle" );
		test( chessman1.hp, oldHp1 - 1 - damage, "Chessman 1 should take damage and be poisoned when battle end" );
		test( chessman2.hp, oldHp2 - 1 - damage, "Chessman 2 should take damage and be poisoned when battle end" );
		test( chessman1.cm.getConditions<IPoison>().Count, 0, "Chessman 1 should remove poison" );
		test( chessman2.cm.getConditions<IPoison>().Count, 0, "Chessman 2 should remove poison" );
	}
	
	
	IEnumerator testWithoutAttacking(){
		// The target at (4, 0) is expected to be out of AttackNearOne's reach, so it is neither
		// damaged nor poisoned.
		Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(4, 0) };
		float damage = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData( "0", points[0], DCPlayer.Camp.Hero );
		startData[0].customize = acutePoisonedWeaponChessmanData( 1, 4, 4, damage, "AttackNearOne" ).toJson();
		startData[1] = new DungeonChessmanStartData( "0", points[1], DCPlayer.Camp.Dungeon );
		startData[1].customize = defaultData( 2, 10, 10 ).toJson();
		resetBattlefield( startData );
		
		Chessman chessman = gm.bf.unitController.getChessman( points[1] );
		float oldHp = chessman.hp;
		
		yield return pass( "heroIdle" );
		// Here getConditions is expected to return null, not an empty list, when no poison was
		// ever added.
		test( chessman.cm.getConditions<IPoison>(), null, "Shouldn't be poisoned" );
		test( chessman.hp, oldHp, "Shouldn't take damage and be poisoned when battle end" );
	}
	
	IEnumerator testWhenDispelled(){
		Vector3[] points = new Vector3[] { new Vector3(0, 0), new Vector3(1, 0) };
		float damage = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData[0] = new DungeonChessmanStartData( "0", points[0], DCPlayer.Camp.Hero );
		startData[0].customize = acutePoisonedWeaponChessmanData( 1, 4, 4, damage, "AttackNearOne" ).toJson();
		startData[1] = new DungeonChessmanStartData( "0", points[1], DCPlayer.Camp.Dungeon );
		startData[1].customize = defaultData( 2, 10, 10 ).toJson();
		resetBattlefield( startData );
		
		List<ChessmanData> leaders = new List<ChessmanData>();
		leaders.Add( dispelLeaderData() );
		// Only the leader list is replaced; the named argument leaves the hand chessmen at the
		// method's default.
		resetHeroHand( leaders: leaders );

		// Casts the dispel leader skill on the attacker at points[0], not on the target, before
		// combat. The test expects the weapon to lose its poison effect as a result.
		yield return useLeaderSkillOn( 0, points[0], 0 );
		
		Chessman chessman = gm.bf.unitController.getChessman( points[1] );
		float oldHp = chessman.hp;
		
		yield return pass( "heroIdle" );
		test( chessman.cm.getConditions<IPoison>(), null, "Should be dispelled" );
		// The expected hp is 10 - 1 = 9, because the attack lands but adds no poison.
		test( chessman.hp, oldHp - 1, "Should take damage but not be poisoned when battle end" );
	}
	
	IEnumerator testOtherDamages(){
		float alertPower = 1;
		Vector3[] points = new Vector3[] { Vector3.zero, new Vector3( 4, 4 ) };
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData( "0", points[0], DCPlayer.Camp.Dungeon );
		// c0 has power 0 and a poison damage of 1, so the Alert component added below is the only
		// source of damage in this case.
		startData[0].customize = acutePoisonedWeaponChessmanData( 0, 1, 1, 1, "AttackNearOne" ).toJson();
		resetBattlefield( startData );
		
		Chessman c0 = gm.bf.unitController.getChessman( points[0] );
		ChessmanComponentData alertData = new ChessmanComponentData();
		alertData.type = ChessmanComponent.Type.DidEnterBattlefield;
		alertData.name = "Alert";
		alertData.param = new Dictionary<string, string>();
		alertData.param["percent"] = "100";
		alertData.param["power"] = alertPower.ToString();
		// Alert is attached at runtime after the battlefield is built, with percent 100 and power
		// 1.
		c0.addComponent( alertData );

		List<ChessmanData> cs = new List<ChessmanData>();
		cs.Add( defaultData( 0f, 99f, 99f ) );
		resetHeroHand( chessmen: cs );
		yield return heroDrawFullHand();

		// Playing the 99-hp hero chessman at (4, 4) triggers c0's Alert. The test expects 99 - 1 =
		// 98 hp right after the play.
		yield return playHandChessmanOn( 0, points[1], 0 );
		
		Chessman c1 = gm.bf.unitController.getChessman( points[1] );
		test( c1.hp, c1.maxHp - alertPower, "C1 should take damage from alert of c0" );
		test( c1.cm.getConditions<IPoison>(), null, "Should not add poison to c1 since it isn't an UnitCombat" );

		yield return pass( "heroIdle" );

		// After a full pass, hp is still expected to be 98, which confirms that no poison tick
		// follows Alert damage.
		test( c1.hp, c1.maxHp - alertPower, "No poison on c1, should keep its hp" );
	}
	
	#region Utils
	/// <summary>
	/// Plain target unit with a MoveToBattlefield action, so it can also be played from a hand, as
	/// in testOtherDamages.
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
	/// Component 0 is the UnitCombat named by combatName, and component 1 is AcutePoisonedWeapon
	/// with its damage stored as a string. Only PenetrationAttack gets a range param, set to "4";
	/// AttackNearOne is built with no param dictionary.
	/// </summary>
	ChessmanData acutePoisonedWeaponChessmanData( float power, float hp, float maxHp, float damage, string combatName ){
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
		data.components[0].name = combatName;
		if( combatName == "PenetrationAttack" ){
			data.components[0].param = new Dictionary<string, string>();
			data.components[0].param["range"] = "4";
		}

		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.DidTakeDamage;
		data.components[1].name = "AcutePoisonedWeapon";
		data.components[1].param = new Dictionary<string, string>();
		data.components[1].param["damage"] = damage.ToString();
		return data;
	}
	
	/// <summary>
	/// The 99 sp easily covers the actionSP of 1 given in the nested JSON of the ImpDispel action.
	/// </summary>
	ChessmanData dispelLeaderData(){
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;

		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		
		data.sp = data.maxSp = 99f;
		data.components = new ChessmanComponentData[1];
		
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnPoint";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["name"] = "ImpDispel";
		data.components[0].param["param"] = @"{""actionSP"": ""1""}";
		return data;
	}
	#endregion
}
