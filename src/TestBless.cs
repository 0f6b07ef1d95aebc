/*
 * Checks that max-hp and power bonuses, from conditions and from the ImpBless leader skill, add to
 * a unit and are taken back when removed. Each test puts one hero unit at (2,2) and adds ExtraHp
 * and ExtraPower conditions built by helpers at the bottom. It asserts the raised values, removes
 * the conditions and asserts how hp is restored or clamped. The leader-skill test instead gives
 * the hero hand an ImpBless leader and casts it on the unit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestBless : GamePlayTestScript
{
	public override IEnumerator startTest ()
	{
		yield return waitForState ("heroIdle");
		
		startTestCaseGroup ("Test max hp");		
		yield return StartCoroutine (testChangeMaxHp1 ());
		yield return StartCoroutine (testChangeMaxHp2 ());
		yield return StartCoroutine (testChangeMaxHp3 ());
		endTestCaseGroup ();

		startTestCaseGroup ("Test leader skill");		
		yield return StartCoroutine (testLeaderSkill ());
		endTestCaseGroup ();
		
	}

	/// <summary>
	/// Starts at full health, 4 of 4. Adding 2 should give hp 6, maxHp 6 and power 3. Removing both
	/// conditions should bring hp back to 4, so losing the max-hp bonus also takes away the hp it
	/// granted.
	/// </summary>
	IEnumerator testChangeMaxHp1 ()
	{
		float amount = 2;
		float hp = 4;
		
		Vector3[] points = new Vector3[] {
			new Vector3 (2, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
		startData [0].customize = defaultData (1, hp, hp).toJson ();
		resetBattlefield (startData);
		yield return pass ("heroIdle");
		yield return new WaitForSeconds (1f);
		
		Chessman chessman0 = gm.bf.unitController.getChessman (points [0]);
		float oldMaxHp = chessman0.maxHp;
		float oldHp = chessman0.hp;
		Condition extraHp = chessman0.cm.addCondition (extraHpData (amount));
		Condition extraPower = chessman0.cm.addCondition (extraPowerData (amount));
		test (chessman0.hp, (oldHp + amount), "Chessman0's hp should be increased");
		test (chessman0.maxHp, (oldMaxHp + amount), "Chessman0's max hp should be increased");
		test (chessman0.power, chessman0.originalPower + amount, "Chessman0's power should be increased");
		yield return new WaitForSeconds (1f);

		chessman0.cm.removeCondition (extraHp);
		chessman0.cm.removeCondition (extraPower);
		test (chessman0.hp, oldHp, "Chessman0's hp should be reverted");
		test (chessman0.maxHp, oldMaxHp, "Chessman0's max hp should be reverted");
		test (chessman0.power, chessman0.originalPower, "Chessman0's power should be reverted");

		yield return new WaitForSeconds (1f);
	}	
	
	/// <summary>
	/// Starts wounded at 1 of 4. Adding 2 gives hp 3 and maxHp 6; after removal hp should stay at 3
	/// because it does not exceed the restored max of 4.
	/// </summary>
	IEnumerator testChangeMaxHp2 ()
	{
		float amount = 2;
		float maxHp = 4;
		float hp = 1;
		
		Vector3[] points = new Vector3[] {
			new Vector3 (2, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
		startData [0].customize = defaultData (1, hp, maxHp).toJson ();
		resetBattlefield (startData);
		yield return pass ("heroIdle");
		
		Chessman chessman0 = gm.bf.unitController.getChessman (points [0]);
		float oldMaxHp = chessman0.maxHp;
		float oldHp = chessman0.hp;
		Condition extraHp = chessman0.cm.addCondition (extraHpData (amount));
		Condition extraPower = chessman0.cm.addCondition (extraPowerData (amount));
		yield return new WaitForSeconds (1f);
		test (chessman0.hp, (oldHp + amount), "Chessman0's hp should be increased");
		test (chessman0.maxHp, (oldMaxHp + amount), "Chessman0's max hp should be increased");
		
		chessman0.cm.removeCondition (extraHp);
		chessman0.cm.removeCondition (extraPower);
		// oldHp + amount is 1 + 2 = 3 here, the value reached while the bonus was active.
		test (chessman0.hp, (oldHp + amount), "Keep hp if it isn't larger than max hp");
		
		yield return new WaitForSeconds (1f);
	}	

	/// <summary>
	/// Starts at 1 of 4 with a bonus of 10, so hp rises to 11 while maxHp is 14. After removal 11
	/// exceeds the restored max of 4, and hp is expected to be clamped down to maxHp.
	/// </summary>
	IEnumerator testChangeMaxHp3 ()
	{
		float amount = 10;
		float maxHp = 4;
		float hp = 1;
		
		Vector3[] points = new Vector3[] {
			new Vector3 (2, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
		startData [0].customize = defaultData (1, hp, maxHp).toJson ();
		resetBattlefield (startData);
		yield return pass ("heroIdle");
		
		Chessman chessman0 = gm.bf.unitController.getChessman (points [0]);
		Condition extraHp = chessman0.cm.addCondition (extraHpData (amount));
		Condition extraPower = chessman0.cm.addCondition (extraPowerData (amount));
		yield return new WaitForSeconds (1f);
		chessman0.cm.removeCondition (extraHp);
		chessman0.cm.removeCondition (extraPower);
		// Compares against the live maxHp rather than a literal, so the check holds whatever value
		// maxHp returns to.
		test (chessman0.hp, chessman0.maxHp, "Clamp hp if it is larger than max hp");
		
		yield return new WaitForSeconds (1f);
	}

	/// <summary>
	/// The unit starts at 1 hp, 1 max hp and 1 power. ImpBless with 5 for both additions should
	/// leave hp at 6 and power at originalPower + 5.
	/// </summary>
	IEnumerator testLeaderSkill ()
	{
		float amount = 5;
		
		Vector3[] points = new Vector3[] {
			new Vector3 (2, 2)
		};
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[points.Length];
		startData [0] = new DungeonChessmanStartData ("0", points [0], DCPlayer.Camp.Hero);
		startData [0].customize = defaultData (1, 1, 1).toJson ();
		
		resetBattlefield (startData);
		resetHeroHand (null, new List<ChessmanData> (){
			leaderData (amount)
		});
		
		Chessman chessman0 = gm.bf.unitController.getChessman (points [0]);
		float oldHp = chessman0.hp;
		yield return useLeaderSkillOn (0, points [0], 0);
		test (chessman0.hp, (oldHp + amount), "ImpBless should work");
		test (chessman0.power, (chessman0.originalPower + amount), "ImpBless should work");
	}

	/// <summary>
	/// A bare unit with no components, so the only effects on it come from the conditions or skills
	/// each test adds.
	/// </summary>
	ChessmanData defaultData (float power, float hp, float maxHp)
	{
		ChessmanData data = new ChessmanData ();
		
		{ // Set Data
			data.id = "0";
			data.type = Chessman.ChessmanType.Unit;
			data.atlas = "chessman atlas 0";
			data.sprite = "chessman 0";
			data.power = data.originalPower = power;
			data.hp = hp;
			data.maxHp = maxHp;
		}
		
		return data;
	}
	
	/// <summary>
	/// The nested JSON is built by concatenating amount.ToString(); for 5 it reads {"actionSP":
	/// "1", "additionMaxHp": "5", "additionPower": "5"}, with every value quoted as a string.
	/// </summary>
	ChessmanData leaderData (float amount)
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
			{"name", "ImpBless"},
			{"param", "{\"actionSP\": \"1\", \"additionMaxHp\": \"" + amount.ToString () + "\", \"additionPower\": \"" + amount.ToString () + "\"}"}
		};
		
		return data;
	}

	/// <summary>
	/// Condition data named ExtraHp whose additionMaxHp param carries the amount as text;
	/// extraPowerData below follows the same pattern with additionPower.
	/// </summary>
	ConditionData extraHpData (float hp)
	{
		ConditionData data = new ConditionData ();
		data.name = "ExtraHp";
		data.param = new Dictionary<string, string> ();
		data.param ["additionMaxHp"] = hp.ToString ();
		return data;
	}

	ConditionData extraPowerData (float power)
	{
		ConditionData data = new ConditionData ();
		data.name = "ExtraPower";
		data.param = new Dictionary<string, string> ();
		data.param ["additionPower"] = power.ToString ();
		return data;
	}
}
