using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>J11: a battle in the "game play" scene, played with taps as the player does.</summary>
public class BattleTests : ServerTest
{
	static GamePlayFlag flagAt(GamePlayManager gm, Vector3 point, GamePlayFlag.Style style) {
		foreach (GamePlayFlag flag in gm.bf.flagFolder.GetComponentsInChildren<GamePlayFlag>())
			if (flag.point == point && flag.style == style) return flag;
		return null;
	}

	[Fact]
	public void playAPieceThenPassGoesRoundTheTurn() {
		signIn();
		Random.InitState(1);
		SceneTable.Register(new List<string>());
		Scenes.Load("game play");
		GamePlayManager gm = null;
		Assert.True(EngineLoop.RunUntil(() => (gm = GamePlayManager.instance) != null && gm.fsm != null && gm.fsm.currentState() == "heroIdle", 60f));

		// The demo battle: two dungeon units, the hero's hand and leaders, the pass button.
		Assert.Equal(2, gm.bf.unitController.getChessmanList(DCPlayer.Camp.Dungeon).Count);
		Assert.NotNull(gm.hero.hand[0]);
		Assert.Equal(2, gm.hero.leader.Count);
		Assert.True(gm.uiController.passButton.GetComponent<Collider>().enabled);
		Assert.Equal(1, gm.currentTurnNumber);

		// A tap on empty space cancels a half-made move.
		Chessman card = gm.hero.hand[0];
		Assert.True(UICamera.Tap(card.gameObject));
		EngineLoop.Run(0.5f);
		Assert.NotEmpty(gm.bf.flagFolder.GetComponentsInChildren<GamePlayFlag>());
		UICamera.TapNothing();
		EngineLoop.Run(0.5f);
		Assert.Empty(gm.bf.flagFolder.GetComponentsInChildren<GamePlayFlag>());

		// Tap the first card, its flag on (2,2), then the confirm flag: the piece enters the board.
		Assert.True(UICamera.Tap(card.gameObject));
		EngineLoop.Run(0.5f);
		Vector3 target = new Vector3(2, 2);
		Assert.True(UICamera.Tap(flagAt(gm, target, GamePlayFlag.Style.Enable).gameObject));
		EngineLoop.Run(0.5f);
		Assert.True(UICamera.Tap(flagAt(gm, target, GamePlayFlag.Style.Confirm).gameObject));
		Assert.True(EngineLoop.RunUntil(() => gm.bf.unitController.getChessman(target) == card, 10f));

		// Pass, once the play is over: the dungeon plays, the battle runs, and the hero's next turn begins.
		Collider pass = gm.uiController.passButton.GetComponent<Collider>();
		Assert.True(EngineLoop.RunUntil(() => pass.enabled, 10f));
		Assert.True(UICamera.Tap(gm.uiController.passButton));
		Assert.True(EngineLoop.RunUntil(() => gm.fsm.currentState() == "heroIdle" && gm.currentTurnNumber == 2, 120f));
	}
}
