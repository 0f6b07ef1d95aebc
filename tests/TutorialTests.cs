using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The two scripted battles, followed by taps as the guide asks, back to the lobby.</summary>
public class TutorialTests : ServerTest
{
	GamePlayManager gm;
	DCTutorial tutorial;

	static void tap(GameObject go) {
		Assert.True(UICamera.Tap(go), "cannot tap " + (go == null ? "null" : go.name));
		EngineLoop.Run(1f);
	}

	/// <summary>Waits for the guide to show that step, then taps its button.</summary>
	static void next(string key) {
		Assert.True(EngineLoop.RunUntil(() => showing(key) && tappable("button 1") != null, 60f), "no " + key);
		tap(tappable("button 1"));
	}

	GameObject flagAt(float x, float y, GamePlayFlag.Style style) {
		return flagAt(gm, new Vector3(x, y), style).gameObject;
	}

	/// <summary>The account's first start after it was made: the logo signs in (the lobby needs the player's data) and sends it to the first tutorial.</summary>
	void start(string scene) {
		signIn();
		SceneTable.Register(new List<string>());
		Scenes.Load("logo");
		waitForStartPrompt();
		tap(tappable("screen"));
		if (scene != "tutorial 1") Scenes.Load(scene);
		Assert.True(EngineLoop.RunUntil(() => showing("_step_1"), 60f));
		gm = GamePlayManager.instance;
		tutorial = Object.FindObjectOfType<DCTutorial>();
	}

	/// <summary>The guide's last button: the tutorial is noted as done and the lobby loads.</summary>
	void finish(string finalKey, string index) {
		next(finalKey);
		Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<LobbyManager>() != null, 5f));
		Assert.Null(Object.FindObjectOfType<DCTutorial>());
		Assert.Equal(index, Nomads.DataCenter.DefaultCenter().getData("finished tutorial"));
	}

	[Fact]
	public void firstTutorialPlaysAPieceAndPassesThenGoesToTheLobby() {
		start("tutorial 1");
		Assert.False(tutorial.finger.gameObject.activeSelf);
		next("tutorial_1_step_1");
		next("tutorial_1_step_2");
		Assert.True(tutorial.arrow.gameObject.activeSelf);
		Assert.True(tutorial.topMask.gameObject.activeSelf);
		next("tutorial_1_step_3");
		next("tutorial_1_step_4");
		next("tutorial_1_step_5");
		next("tutorial_1_step_6");

		// Only the first hand piece may be tapped: the colliders close in round it and the finger points at it.
		Assert.True(showing("tutorial_1_step_7"));
		Assert.True(tutorial.finger.gameObject.activeSelf);
		Assert.True(tutorial.leftCollider.gameObject.activeSelf);
		Chessman piece = gm.hero.hand[0];
		tap(piece.gameObject);
		Assert.True(showing("tutorial_1_step_8"));
		tap(flagAt(1, 3, GamePlayFlag.Style.Enable));
		Assert.True(showing("tutorial_1_step_9"));
		tap(flagAt(1, 3, GamePlayFlag.Style.Confirm));
		Assert.True(EngineLoop.RunUntil(() => gm.bf.unitController.getChessman(new Vector3(1, 3)) == piece, 5f));
		Assert.False(tutorial.finger.gameObject.activeSelf);

		next("tutorial_1_step_10");
		Assert.True(showing("tutorial_wait_pass"));
		tap(gm.uiController.passButton);
		// The dungeon's turn and the battle explain themselves, then the hero's second turn.
		next("tutorial_1_step_11");
		next("tutorial_1_step_12");
		next("tutorial_1_step_13");
		next("tutorial_1_step_14");
		Assert.Equal(2, gm.currentTurnNumber);
		finish("tutorial_1_step_final", "0");

		// The lobby's tutorial menu reports the step; the server's reward reaches the top frame.
		Assert.True(EngineLoop.RunUntil(() => showing("Tutorial reward: 500 coins and 5 gems."), 10f));
		LobbyManager lm = LobbyManager.instance;
		Assert.Equal("5,500", lm.topFrame.coinLabel.text);
		Assert.Equal("55", lm.topFrame.gemLabel.text);
		// The menu lists the five steps, the last first: the first is cleared, the second is next.
		MidTutorialButton[] rows = lm.getPage("tutorial menu").GetComponentsInChildren<MidTutorialButton>();
		Assert.Equal("mission clear", rows[4].stateIcon.spriteName);
		Assert.Equal("mission new", rows[3].stateIcon.spriteName);
	}

	[Fact]
	public void secondTutorialUsesTheLeaderSkillAndASacrificeThenGoesToTheLobby() {
		start("tutorial 2");
		for (int step = 1; step <= 5; step++) next("tutorial_2_step_" + step);

		// The leader with sp 3 opens its skills; the second icon holds the one aimed at (3,3).
		tap(gm.hero.leader[1].gameObject);
		Assert.True(showing("tutorial_2_step_7"));
		tap(gm.uiController.skillIcons[1].gameObject);
		tap(flagAt(3, 3, GamePlayFlag.Style.Enable));
		tap(flagAt(3, 3, GamePlayFlag.Style.Confirm));
		Assert.True(EngineLoop.RunUntil(() => gm.bf.unitController.getChessman(new Vector3(3, 3)) == null, 5f));

		// A hand piece goes onto the castle at (2,3) in exchange for the piece at (1,3).
		next("tutorial_2_step_10");
		Chessman piece = gm.hero.hand[0];
		Chessman oblation = gm.bf.unitController.getChessman(new Vector3(1, 3));
		tap(piece.gameObject);
		tap(flagAt(1, 3, GamePlayFlag.Style.Sacrifice));
		Assert.True(showing("tutorial_2_step_13"));
		tap(flagAt(2, 3, GamePlayFlag.Style.Enable));
		tap(flagAt(2, 3, GamePlayFlag.Style.Confirm));
		Assert.True(EngineLoop.RunUntil(() => showing("tutorial_wait_pass"), 10f));
		Assert.Equal(piece, gm.bf.unitController.getChessman(new Vector3(2, 3)));
		Assert.False(oblation.inBattle);

		tap(gm.uiController.passButton);
		next("tutorial_2_step_15");
		finish("tutorial_2_final", "1");
	}
}
