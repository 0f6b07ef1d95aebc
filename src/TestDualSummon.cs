/*
 * Checks the leader skill ImpDualSummon, which is expected to make the hand usable again after one
 * chessman has been played this turn. Each case rebuilds the battlefield and the hero's hand with
 * four identical units and one mage leader, and draws the full hand. It then reads the hand slot
 * masks and the leader action's canPlay. The two cases run one after the other once the game
 * reaches the heroIdle state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TestDualSummon : GamePlayTestScript
{
	public override IEnumerator startTest()
	{
		yield return waitForState("heroIdle");
			
		this.startTestCaseGroup("Base testing");
		yield return StartCoroutine(test1HandChesspieces());
		yield return StartCoroutine(test2HandChesspieces());
		this.endTestCaseGroup();
	}

	IEnumerator test1HandChesspieces()
	{
		resetBattlefield();
		List<ChessmanData> handData = new List<ChessmanData>() {
			this.defaultData(),
			this.defaultData(),
			this.defaultData(),
			this.defaultData()
		};
		List<ChessmanData> leaderData = new List<ChessmanData>() {this.leaderData()};
		resetHeroHand(handData, leaderData);
		yield return heroDrawFullHand();

		yield return playHandChessmanOn(0, new Vector3(), 0);

		// After one play, the mask over hand slot 1 is expected to be on, which the test reads as
		// that card being unusable.
		test(gm.hero.hand[1].maskSprite.enabled, true, "Hand 1 should be disabled after a chesspiece was played");

		// The leader data holds a single ChessmanAction component, so index 0 is the action that
		// wraps ImpDualSummon.
		List<IChessmanAction> actions = gm.hero.leader[0].getComponents<IChessmanAction>();
		test(actions[0].canPlay(), true, "Dual summon should be able to use when there is only one chesspiece in hand");

		// The skill's actionSP is 1 against the leader's 99 SP. After it resolves, hand slot 1 is
		// expected to lose its mask.
		yield return useLeaderSkillOn(0, new Vector3(), 0);

		test(gm.hero.hand[1].maskSprite.enabled, false, "Hand 1 should be able to use");
	}

	IEnumerator test2HandChesspieces()
	{
		resetBattlefield();
		List<ChessmanData> handData = new List<ChessmanData>() {
			this.defaultData(),
			this.defaultData(),
			this.defaultData(),
			this.defaultData()
		};
		List<ChessmanData> leaderData = new List<ChessmanData>() {this.leaderData()};
		resetHeroHand(handData, leaderData);
		yield return heroDrawFullHand();

		List<IChessmanAction> actions = gm.hero.leader[0].getComponents<IChessmanAction>();
		// Nothing has been played yet here, so the hand is still usable and the skill is expected
		// to report that it cannot be played.
		test(actions[0].canPlay(), false, "Dual summon shouldn't be able to use when there are two chesspieces in hand");
	}

	ChessmanData defaultData()
	{
		ChessmanData data = new ChessmanData();
		data.id = "0";
		data.type = Chessman.ChessmanType.Unit;
		data.atlas = "chessman atlas 0";
		data.sprite = "chessman 0";
		data.power = data.originalPower = 0;
		data.hp = 1;
		data.maxHp = 1;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "MoveToBattlefield";

		return data;
	}

	ChessmanData leaderData()
	{
		ChessmanData data = new ChessmanData();
		data.type = Chessman.ChessmanType.Leader;
		data.atlas = "chessman atlas 0";
		data.sprite = "head hero mage";
		data.sp = 99;
		data.maxSp = 99;
		data.components = new ChessmanComponentData[1];
		data.components[0] = new ChessmanComponentData();
		data.components[0].type = ChessmanComponent.Type.ChessmanAction;
		data.components[0].name = "ActionOnBattlefield";
		// The inner param is JSON kept as a dictionary value; the doubled quotes in the verbatim
		// string give {"actionSP": "1"}.
		data.components[0].param = new Dictionary<string, string>() {
			{"name", "ImpDualSummon"},
			{"param", @"{""actionSP"": ""1""}"}
		};

		return data;
	}
}
