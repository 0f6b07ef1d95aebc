/*
 * Checks ChronicPoison, a condition added directly through a chessman's condition manager with a
 * damage param. It is expected to cost hp once each time play passes back to heroIdle. The four
 * cases cover repeated ticks, no ticks after removal, death when damage reaches current hp, and
 * two instances stacking. Each case rebuilds a single Dungeon unit with power 2 and hp 4, so the
 * hp arithmetic starts from a known value.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestChronicPoison : GamePlayTestScript
{
	#region implemented abstract members of TestScript
	
	public override IEnumerator startTest ()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test with adding condition");
		yield return StartCoroutine(testWithAddingCondition());
		endTestCaseGroup();

		startTestCaseGroup("Test with removing condition");
		yield return StartCoroutine(testWithRemovingCondition());
		endTestCaseGroup();

		startTestCaseGroup("Test with poisoned to die");
		yield return StartCoroutine(testWithPoisonedToDie());
		endTestCaseGroup();

		startTestCaseGroup("Test merge");
		yield return StartCoroutine(testMerge());
		endTestCaseGroup();
	}

	#endregion

	IEnumerator testWithAddingCondition ()
	{
		var points = new Vector3[] {new Vector3(2, 2)};
		float damage = 1;
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);

		Chessman chessman = gm.bf.unitController.getChessman(points[0]);
		chessman.cm.addCondition(chronicPoisonData(damage));

		// With hp 4 and damage 1, hp should read 3 after this pass and 2 after the next.
		float oldHp = chessman.hp;
		yield return pass("heroIdle");
		test(chessman.hp, oldHp-damage, "Should take damage when battle end");

		oldHp = chessman.hp;
		yield return pass("heroIdle");
		test(chessman.hp, oldHp-damage, "Should take damage when battle end");
	}

	IEnumerator testWithRemovingCondition ()
	{
		var points = new Vector3[] {new Vector3(2, 2)};
		float damage = 1;
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);
		
		Chessman chessman = gm.bf.unitController.getChessman(points[0]);
		// The returned condition is kept so that this exact instance can be removed later.
		var chronicPoison = chessman.cm.addCondition(chronicPoisonData(damage));

		float oldHp = chessman.hp;
		yield return pass("heroIdle");
		test(chessman.hp, oldHp-damage, "Should take damage when battle end");

		oldHp = chessman.hp;
		// Removed before the next pass, so hp should stay at the 3 left by the first tick.
		chessman.cm.removeCondition(chronicPoison);
		yield return pass("heroIdle");
		test(chessman.hp, oldHp, "Shouldn't take damage when battle end");
	}

	IEnumerator testWithPoisonedToDie ()
	{
		var points = new Vector3[] {new Vector3(2, 2)};
		// Damage 4 equals the unit's hp of 4, so one tick should leave it at 0.
		float damage = 4;
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);
		
		Chessman chessman = gm.bf.unitController.getChessman(points[0]);
		chessman.cm.addCondition(chronicPoisonData(damage));
		
		yield return pass("heroIdle");
		// Success means the cell no longer holds a chessman and getChessman returns null.
		test(gm.bf.unitController.getChessman(points[0]), null, "Should take damage when battle end");
	}

	IEnumerator testMerge ()
	{
		var points = new Vector3[] {new Vector3(2, 2)};
		float damage = 1;
		var startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Dungeon);
		startData[0].customize = defaultData(2, 4, 4).toJson();
		resetBattlefield(startData);
		
		Chessman chessman = gm.bf.unitController.getChessman(points[0]);
		chessman.cm.addCondition(chronicPoisonData(damage));
		// Two separate conditions with equal damage are expected to stay two IPoison conditions
		// rather than merge, each ticking once: 4 - 1 - 1 = 2.
		chessman.cm.addCondition(chronicPoisonData(damage));

		float oldHp = chessman.hp;
		yield return pass("heroIdle");
		test(chessman.hp, oldHp-damage-damage, "Should take damage when battle end");
		test(chessman.cm.getConditions<IPoison>().Count, 2, "Should exist 2 conditions");
	}

	/// <summary>
	/// No components or conditions, so ChronicPoison is the only effect on the unit.
	/// </summary>
	private ChessmanData defaultData (float power, float hp, float maxHp)
	{
		var data = new ChessmanData();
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
	/// damage is stored as its string form; for example, 1 becomes "1".
	/// </summary>
	private ConditionData chronicPoisonData (float damage)
	{
		var data = new ConditionData();
		data.name = "ChronicPoison";
		data.param = new Dictionary<string, string>();
		data.param.Add("damage", damage.ToString());
		return data;
	}
}
