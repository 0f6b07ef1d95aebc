/*
 * Tests the Absorb effect, which sits on a card with 0 power and 1 hp. When played from the hero
 * hand, the card is expected to take its amount from each hero leader's sp. When played from the
 * dungeon hand, it is expected to change no leader's sp. Each case resets the battlefield and
 * hands, plays the card, then compares leader sp with an expected value. startTest runs the cases
 * in order after waiting for heroIdle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TestAbsorb : GamePlayTestScript
{
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");

		startTestCaseGroup("Base test");
		yield return StartCoroutine(testNoLeaders());
		yield return StartCoroutine(testOneLeader());
		yield return StartCoroutine(testTwoLeaders());
		yield return StartCoroutine(testMinSp());
		yield return StartCoroutine(testDungeonCamp());
		endTestCaseGroup();
	}

	private IEnumerator testNoLeaders()
	{
		float amount = 2;
		resetBattlefield();
		List<ChessmanData> cardList = new List<ChessmanData>();
		cardList.Add(absorbData(amount));
		resetHeroHand(cardList);

		// This case makes no assertion; it plays the card with no leaders present and finishes.
		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, Vector3.zero);
	}

	private IEnumerator testOneLeader()
	{
		float amount = 2;
		resetBattlefield();
		List<ChessmanData> cardList = new List<ChessmanData>();
		cardList.Add(absorbData(amount));
		List<ChessmanData> leaderList = new List<ChessmanData>();
		leaderList.Add(leaderData(10, 10));
		resetHeroHand(cardList, leaderList);

		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, Vector3.zero);
		// The leader starts at sp 10 of 10, so the expected sp is 10 - 2 = 8.
		test(gm.hero.leader[0].sp, gm.hero.leader[0].maxSP - amount, "The leader should reduce sp");
	}

	private IEnumerator testTwoLeaders()
	{
		float amount = 2;
		resetBattlefield();
		List<ChessmanData> cardList = new List<ChessmanData>();
		cardList.Add(absorbData(amount));
		List<ChessmanData> leaderList = new List<ChessmanData>();
		leaderList.Add(leaderData(10, 10));
		leaderList.Add(leaderData(10, 10));
		resetHeroHand(cardList, leaderList);

		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, Vector3.zero);
		// Each leader is expected to lose the full 2, ending at 8, rather than the two splitting
		// the amount.
		test(gm.hero.leader[0].sp, gm.hero.leader[0].maxSP - amount, "Leader 0 should reduce sp");
		test(gm.hero.leader[1].sp, gm.hero.leader[1].maxSP - amount, "Leader 1 should reduce sp");
	}

	private IEnumerator testMinSp()
	{
		float amount = 2;
		resetBattlefield();
		List<ChessmanData> cardList = new List<ChessmanData>();
		cardList.Add(absorbData(amount));
		List<ChessmanData> leaderList = new List<ChessmanData>();
		leaderList.Add(leaderData(0, 1));
		resetHeroHand(cardList, leaderList);

		yield return heroDrawFullHand();
		yield return playHandChessmanOn(0, Vector3.zero);
		// The leader starts at sp 0 with max 1. Taking 2 would give -2, and the test expects the
		// result held at 0.
		test(gm.hero.leader[0].sp, 0f, "Sp should not less then 0");
	}

	private IEnumerator testDungeonCamp()
	{
		float amount = 2;
		resetBattlefield();
		List<ChessmanData> cardList = new List<ChessmanData>();
		cardList.Add(absorbData(amount));
		List<ChessmanData> dungeonLeaderList = new List<ChessmanData>();
		dungeonLeaderList.Add(leaderData(10, 10));
		resetDungeonHand(cardList, dungeonLeaderList);
		List<ChessmanData> heroLeaderList = new List<ChessmanData>();
		heroLeaderList.Add(leaderData(10, 10));
		resetHeroHand(null, heroLeaderList);

		yield return pass("heroIdle");
		// The card is played by the dungeon side, and both the hero leader and the dungeon leader
		// are expected to stay at their full sp of 10.
		yield return playDungeonHandOn(0, Vector3.zero);
		test(gm.hero.leader[0].sp, gm.hero.leader[0].maxSP, "Absorb on dungeon camp should do nothing");
		test(gm.dungeon.leader[0].sp, gm.dungeon.leader[0].maxSP, "Absorb on dungeon camp should do nothing");
	}

	/// <summary>
	/// Builds a card with power 0 and 1 hp that has MoveToBattlefield and, on DidEnterBattlefield,
	/// Absorb; the amount is stored as a string.
	/// </summary>
	private ChessmanData absorbData(float amount)
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = 1;
		data.maxHp = 1;
		data.components = new ChessmanComponentData[2];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";
		data.components[1] = new ChessmanComponentData();
		data.components[1].type = ChessmanComponent.Type.DidEnterBattlefield;
		data.components[1].name = "Absorb";
		data.components[1].param = new Dictionary<string,string>();
		data.components[1].param["amount"] = amount.ToString();
		return data;
	}

	/// <summary>
	/// Builds a leader with sp and maxSp set separately, so cases can start below the maximum. No
	/// case here uses its ImpFireball action.
	/// </summary>
	private ChessmanData leaderData(float sp, float maxSp)
	{
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";

		data.type = Chessman.ChessmanType.Leader;
		data.sp = sp;
		data.maxSp = maxSp;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnBattlefield";
		data.components[0].param = new Dictionary<string, string>();
		data.components[0].param["name"] = "ImpFireball";
		data.components[0].param["param"] = "{\"actionSP\": \"1\", \"power\":\"99\"}";

		return data;
	}
}
