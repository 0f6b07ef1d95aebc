/*
 * Checks that a Serene BattleEnd component on a hero unit raises each hero leader's SP by its
 * amount after a turn passes, and leaves SP unchanged once it is at the maximum. startTest waits
 * for heroIdle and then runs the empty-SP case and the full-SP case in that order, each in its own
 * group. Each case rebuilds the battlefield and the hero hand, records the leaders' SP, passes
 * back to heroIdle and compares the new SP with the recorded values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestSerene : GamePlayTestScript
{
	public override IEnumerator 	startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Test with empty SP");
		
		yield return StartCoroutine(testWithEmptySp());
		
		endTestCaseGroup();
		
		startTestCaseGroup("Test with full SP");
		
		yield return StartCoroutine(testWithFullSp());
		
		endTestCaseGroup();
	}

	/// <summary>
	/// Leaders start at SP 0 and 3 against a maxSp of 99, so with amount 1 the expected values
	/// after the pass are 1 and 4.
	/// </summary>
	IEnumerator 	testWithEmptySp()
	{
		Vector3[] points = 
		{ 
			new Vector3(2, 2),
		};

		float amount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = sereneChessmanData(2, 4, 4, amount).toJson();

		resetBattlefield(startData);
		
		List<ChessmanData> leaders = new List<ChessmanData>();
		leaders.Add(leaderData(0));
		leaders.Add(leaderData(3));

		resetHeroHand(null, leaders);

		// SP is read after resetHeroHand, so the baseline belongs to the leaders actually in play,
		// and before pass, so any change comes from that turn.
		Chessman leader1 = gm.hero.leader[0];
		float	oldSp1 = leader1.sp;
		Chessman leader2 = gm.hero.leader[1];
		float	oldSp2 = leader2.sp;

		yield return pass("heroIdle");

		test(leader1.sp, oldSp1 + amount, "Should add SP for leader 1");
		test(leader2.sp, oldSp2 + amount, "Should add SP for leader 2");
	}

	/// <summary>
	/// Both leaders start at 99, which equals leaderData's maxSp, so the expected SP after the pass
	/// is the unchanged baseline.
	/// </summary>
	IEnumerator 	testWithFullSp()
	{
		Vector3[] points = 
		{ 
			new Vector3(2, 2),
		};
		
		float amount = 1;
		DungeonChessmanStartData[] startData = new DungeonChessmanStartData[1];
		startData[0] = new DungeonChessmanStartData("0", points[0], DCPlayer.Camp.Hero);
		startData[0].customize = sereneChessmanData(2, 4, 4, amount).toJson();
		
		resetBattlefield(startData);
		
		List<ChessmanData> leaders = new List<ChessmanData>();
		leaders.Add(leaderData(99));
		leaders.Add(leaderData(99));
		
		resetHeroHand(null, leaders);
		
		Chessman leader1 = gm.hero.leader[0];
		float	oldSp1 = leader1.sp;
		Chessman leader2 = gm.hero.leader[1];
		float	oldSp2 = leader2.sp;
		
		yield return pass("heroIdle");
		
		test(leader1.sp, oldSp1, "Shouldn't add SP when SP is full");
		test(leader2.sp, oldSp2, "Shouldn't add SP when SP is full");
	}

	/// <summary>
	/// Builds a unit whose only component is a BattleEnd component named Serene. The amount is
	/// stored as text in param["amount"], so 1 becomes "1".
	/// </summary>
	ChessmanData	sereneChessmanData(float power, float hp, float maxHp, float amount)
	{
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
		data.components[0].type = ChessmanComponent.Type.BattleEnd;
		data.components[0].name = "Serene";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["amount"] = amount.ToString();

		return data;
	}

	/// <summary>
	/// Creates a leader with the given SP and a fixed maxSp of 99. Nothing here clamps sp to maxSp.
	/// </summary>
	ChessmanData	leaderData(float sp)
	{
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.type = Chessman.ChessmanType.Leader;
		data.sp = sp;
		data.maxSp = 99;

		return data;	
	}
}
