/*
 * Checks that units carrying a Backfire component lose hp whenever a leader skill is used, whether
 * the hero side or the dungeon side casts it. Each scenario rebuilds the battlefield from start
 * data and gives the casting side a one-skill leader built by a factory method at the bottom. It
 * then fires that skill at the first point and compares each unit's hp against maxHp. startTest
 * runs the scenarios one after another, since each StartCoroutine is awaited before the next
 * begins, and groups the results by case.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestBackfire : GamePlayTestScript
{
	public override IEnumerator startTest ()
	{
		// All scenarios assume the game has reached the hero's idle state before the first
		// battlefield reset.
		yield return waitForState ("heroIdle");
		
		startTestCaseGroup ("Test backfire when our hero uses skill");
		yield return StartCoroutine (testBackfireWhenOurHeroUsesSkill (false));
		endTestCaseGroup ();

		startTestCaseGroup ("Test backfire when enemy's hero uses skill");
		yield return StartCoroutine (testBackfireWhenEnemyHeroUsesSkill (false));
		endTestCaseGroup ();
		
		startTestCaseGroup ("Test backfire when dispelled");
		// The same two scenario methods run again with true, so a dispel replaces the taunt as the
		// leader skill.
		yield return StartCoroutine (testBackfireWhenOurHeroUsesSkill (true));
		yield return StartCoroutine (testBackfireWhenEnemyHeroUsesSkill (true));
		endTestCaseGroup ();
		

		startTestCaseGroup ("Test backfire when units dead");
		yield return StartCoroutine (testBackfireWhenUnitsDead (false));
		yield return StartCoroutine (testBackfireWhenUnitsDead (true));
		endTestCaseGroup ();
	}

	/// <summary>
	/// Places two dungeon units and one hero unit, each with 4 hp and a Backfire damage of 1, then
	/// uses a hero leader skill on the first point. With a taunt every unit is expected to drop
	/// from 4 to 3, so Backfire fires on both camps. With a dispel the skill is used twice: the
	/// target should keep the hp it had after the first use, while the other two drop by 2, from 4
	/// to 2.
	/// </summary>
	IEnumerator testBackfireWhenOurHeroUsesSkill (bool isDispelled)
	{
		Vector3[] points = new Vector3[] {
			new Vector3 (0, 0), 	//0 
			new Vector3 (0, 1),		//1
			new Vector3 (1, 0)		//2
		};
		float damage = 1;
		// All three entries share one template and differ only in position and camp, so any change
		// to the damage here must match the damage used in the expected values below.
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = chessmanData (0, 4, 4, damage).toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
		startData [1].customize = chessmanData (0, 4, 4, damage).toJson ();
		startData [2] = new DungeonChessmanStartData ("0", points [2], DCPlayer.Camp.Hero);
		startData [2].customize = chessmanData (0, 4, 4, damage).toJson ();
		
		resetBattlefield (startData);
		// References are taken once after the reset and read again after each skill, so the
		// assertions see the live hp of the same objects.
		Chessman chessman1 = gm.bf.unitController.getChessman (points [0]);
		Chessman chessman2 = gm.bf.unitController.getChessman (points [1]);
		Chessman chessman3 = gm.bf.unitController.getChessman (points [2]);
		if (isDispelled) {
			resetHeroHand (null, new List<ChessmanData> (){
				dispelLeaderData ()
			});
			yield return useLeaderSkillOn (0, points [0], 0);
			// Recording hp after the first dispel, instead of comparing with maxHp, keeps the
			// check independent of whether the target took damage during the dispel that hit it.
			float hp = chessman1.hp;
			yield return useLeaderSkillOn (0, points [0], 0);
			test (chessman1.hp, hp, "Chessman 1 shouldn't take damage after dispelled");
			test (chessman2.hp, chessman2.maxHp - damage * 2, "Chessman 2 should take damage after used leader skill");
			test (chessman3.hp, chessman3.maxHp - damage * 2, "Chessman 3 should take damage after used leader skill");
		} else {
			resetHeroHand (null, new List<ChessmanData> (){
				castTauntLeaderData ()
			});
			yield return useLeaderSkillOn (0, points [0], 0);
			test (chessman1.hp, chessman1.maxHp - damage, "Chessman 1 should take damage after used leader skill");
			test (chessman2.hp, chessman2.maxHp - damage, "Chessman 2 should take damage after used leader skill");
			test (chessman3.hp, chessman3.maxHp - damage, "Chessman 3 should take damage after used leader skill");
		}
	}

	/// <summary>
	/// Mirrors the hero-side scenario with the dungeon leader as the caster, using the same layout
	/// and expected numbers.
	/// </summary>
	IEnumerator testBackfireWhenEnemyHeroUsesSkill (bool isDispelled)
	{
		Vector3[] points = new Vector3[] {
			new Vector3 (0, 0), 	//0 
			new Vector3 (0, 1),		//1
			new Vector3 (1, 0)		//2
		};
		float damage = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[3];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = chessmanData (0, 4, 4, damage).toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Dungeon);
		startData [1].customize = chessmanData (0, 4, 4, damage).toJson ();
		startData [2] = new DungeonChessmanStartData ("0", points [2], DCPlayer.Camp.Hero);
		startData [2].customize = chessmanData (0, 4, 4, damage).toJson ();
		
		resetBattlefield (startData);
		// The hero hand is reset with null lists here, and the dungeon hand receives the only
		// leader skill in this scenario.
		resetHeroHand (null, null);
		Chessman chessman1 = gm.bf.unitController.getChessman (points [0]);
		Chessman chessman2 = gm.bf.unitController.getChessman (points [1]);
		Chessman chessman3 = gm.bf.unitController.getChessman (points [2]);
		if (isDispelled) {
			resetDungeonHand (null, new List<ChessmanData> (){
				dispelLeaderData ()
			});
			yield return useDungeonSkillOn (0, points [0], 0);
			float hp = chessman1.hp;
			yield return useDungeonSkillOn (0, points [0], 0);
			test (chessman1.hp, hp, "Chessman 1 shouldn't take damage after dispelled");
			test (chessman2.hp, chessman2.maxHp - damage * 2, "Chessman 2 should take damage after used leader skill");
			test (chessman3.hp, chessman3.maxHp - damage * 2, "Chessman 3 should take damage after used leader skill");
		} else {
			resetDungeonHand (null, new List<ChessmanData> (){
				castTauntLeaderData ()
			});
			yield return useDungeonSkillOn (0, points [0], 0);
			test (chessman1.hp, chessman1.maxHp - damage, "Chessman 1 should take damage after used leader skill");
			test (chessman2.hp, chessman2.maxHp - damage, "Chessman 2 should take damage after used leader skill");
			test (chessman3.hp, chessman3.maxHp - damage, "Chessman 3 should take damage after used leader skill");
		}
	}

	/// <summary>
	/// Gives one dungeon unit and one hero unit 1 hp and a Backfire damage of 1, so a single skill
	/// use should bring both to 0. The flag picks which side casts the taunt. The checks read
	/// references captured before the skill and expect 1 - 1 = 0 for each unit.
	/// </summary>
	IEnumerator testBackfireWhenUnitsDead (bool isTriggeredByDungeon)
	{
		Vector3[] points = new Vector3[] {
			new Vector3 (0, 0), 	//0 
			new Vector3 (0, 1)		//1
		};
		float damage = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[2];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Dungeon);
		startData [0].customize = chessmanData (0, 1, 1, damage).toJson ();
		startData [1] = new DungeonChessmanStartData ("0", points [1], DCPlayer.Camp.Hero);
		startData [1].customize = chessmanData (0, 1, 1, damage).toJson ();
		
		resetBattlefield (startData);
		Chessman chessman1 = gm.bf.unitController.getChessman (points [0]);
		Chessman chessman2 = gm.bf.unitController.getChessman (points [1]);
		if (isTriggeredByDungeon) {
			resetHeroHand (null, null);
			resetDungeonHand (null, new List<ChessmanData> (){
				castTauntLeaderData ()
			});
			yield return useDungeonSkillOn (0, points [0], 0);
		} else {
			resetHeroHand (null, new List<ChessmanData> (){
				castTauntLeaderData ()
			});
			yield return useLeaderSkillOn (0, points [0], 0);
		}
		test (chessman1.hp, chessman1.maxHp - damage, "Chessman 1 should take damage after used leader skill");
		test (chessman2.hp, chessman2.maxHp - damage, "Chessman 2 should take damage after used leader skill");
		
	}
	
	/// <summary>
	/// Builds unit data with a Backfire component that fires on leader skills and deals the given
	/// damage, passed as the string form of the float. An AttackNearOne combat component is added
	/// only when power is above 0; every call in this file passes 0, so the units here carry
	/// Backfire alone.
	/// </summary>
	ChessmanData chessmanData (float power, float hp, float maxHp, float damage)
	{
		ChessmanData data = new ChessmanData ();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = power;
		data.hp = hp;
		data.maxHp = maxHp;

		List<ChessmanComponentData> componentDataList = new List<ChessmanComponentData> ();
		{
			componentDataList.Add (new ChessmanComponentData ());
			componentDataList [componentDataList.Count - 1].type = ChessmanComponent.Type.OnLeaderSkill;
			componentDataList [componentDataList.Count - 1].name = "Backfire";
			componentDataList [componentDataList.Count - 1].param = new Dictionary<string, string> () {
				{"damage", damage.ToString ()}
			};
		}
		if (power > 0) {
			componentDataList.Add (new ChessmanComponentData ());
			componentDataList [componentDataList.Count - 1].type = ChessmanComponent.Type.UnitCombat;
			componentDataList [componentDataList.Count - 1].name = "AttackNearOne";
		}
		if (componentDataList.Count > 0) {
			data.components = componentDataList.ToArray ();
		}
		
		return data;
	}
	
	/// <summary>
	/// Builds a leader whose only component is an ActionOnPoint that runs ImpCastTaunt. The
	/// action's own settings travel as a nested JSON string under the "param" key, and sp and maxSp
	/// are both 99.
	/// </summary>
	ChessmanData castTauntLeaderData ()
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
			{"name", "ImpCastTaunt"},
			{"param", "{\"actionSP\": \"1\"}"}
		};
		
		return data;
	}
	
	/// <summary>
	/// Same leader shape as the taunt builder but naming ImpDispel, so the two kinds of scenario
	/// differ only in the action name.
	/// </summary>
	ChessmanData dispelLeaderData ()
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
			{"name", "ImpDispel"},
			{"param", "{\"actionSP\": \"1\"}"}
		};
		
		return data;
	}
}
