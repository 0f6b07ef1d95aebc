using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>A battle in the "game play" scene, played with taps as the player does.</summary>
public class BattleTests : ServerTest
{
	/// <summary>Taps the button whose label reads that text (labels show their keys).</summary>
	static void tapLabel(string text) {
		GameObject button = null;
		Assert.True(EngineLoop.RunUntil(() => (button = labelled(text)) != null, 10f), "no button " + text);
		Assert.True(UICamera.Tap(button));
		EngineLoop.Run(1f);
	}

	static GameObject labelled(string text) {
		UILabel label = labelReading(text);
		return label != null && label.transform.parent.GetComponent<Collider>() != null ? label.transform.parent.gameObject : null;
	}

	/// <summary>The active label that reads that text.</summary>
	static UILabel labelReading(string text) {
		foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
			foreach (UILabel label in root.GetComponentsInChildren<UILabel>())
				if (label.text == text) return label;
		return null;
	}

	static void tap(GameObject go) {
		Assert.True(UICamera.Tap(go), "cannot tap " + go.name);
		EngineLoop.Run(1f);
	}

	/// <summary>Starts mission g1/m1 on the server and saves it as the lobby does (d_2, status Init), after change edits its dungeon.</summary>
	BattlefieldData saveMission(System.Action<DungeonData> change) {
		signIn();
		BattlefieldData bd = new BattlefieldData();
		bd.missionName = "mission_1_1";
		MissionPostman.instance.requestPlayMission("mission", "g1", "m1", (id, data) => { bd.battleId = id; bd.dungeonData = data; }, (e, code, message) => Assert.Fail(message));
		Assert.True(EngineLoop.RunUntil(() => bd.battleId != null, 10f));
		if (change != null) change(bd.dungeonData);
		DCIo.instance.writePersistentData("d_2", bd);
		return bd;
	}

	static void load(string scene) {
		SceneTable.Register(new List<string>());
		Scenes.Load(scene);
	}

	static GamePlayManager heroTurn() {
		GamePlayManager gm = null;
		Assert.True(EngineLoop.RunUntil(() => (gm = GamePlayManager.instance) != null && gm.fsm != null && gm.fsm.currentState() == "heroIdle", 60f));
		return gm;
	}

	/// <summary>Loads the saved battle, answers the redraw offer with "don't redraw" and waits for the hero's first turn.</summary>
	static GamePlayManager startBattle() {
		load("game play");
		tapLabel("bf_btn_dont_redraw");
		return heroTurn();
	}

	static BattlefieldData saved() {
		return DCIo.instance.readPersistentData<BattlefieldData>("d_2");
	}

	static bool inLobby() {
		return EngineLoop.RunUntil(() => Object.FindObjectOfType<LobbyManager>() != null, 60f);
	}

	/// <summary>Plays a card onto a point: the card, its flag there, then the confirm flag.</summary>
	static void play(GamePlayManager gm, Chessman card, Vector3 point) {
		tap(card.gameObject);
		tap(flagAt(gm, point, GamePlayFlag.Style.Enable).gameObject);
		tap(flagAt(gm, point, GamePlayFlag.Style.Confirm).gameObject);
		Assert.True(EngineLoop.RunUntil(() => gm.bf.unitController.getChessman(point) == card, 10f));
	}

	[Fact]
	public void playAPieceThenPassGoesRoundTheTurn() {
		signIn();
		load("game play");
		GamePlayManager gm = heroTurn();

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
		play(gm, card, new Vector3(2, 2));

		// Pass, once the play is over: the dungeon plays, the battle runs, and the hero's next turn begins.
		Collider pass = gm.uiController.passButton.GetComponent<Collider>();
		Assert.True(EngineLoop.RunUntil(() => pass.enabled, 10f));
		Assert.True(UICamera.Tap(gm.uiController.passButton));
		Assert.True(EngineLoop.RunUntil(() => gm.fsm.currentState() == "heroIdle" && gm.currentTurnNumber == 2, 120f));
	}

	[Fact]
	public void redrawOfferRedrawsTheHandOnceThenTheBattleStarts() {
		BattlefieldData bd = saveMission(null);
		load("game play");
		// "view battlefield" closes the offer; the start button brings it back.
		Assert.True(EngineLoop.RunUntil(() => tappable("view battlefield") != null, 10f));
		tap(tappable("view battlefield"));
		tap(tappable("startButton"));
		// The server grants the one redraw: the new hand is saved and the offer returns without "redraw".
		tapLabel("bf_btn_redraw");
		Assert.True(EngineLoop.RunUntil(() => labelReading("bf_redraw_finished_desc") != null, 10f));
		Assert.Null(labelled("bf_btn_redraw"));
		tapLabel("bf_btn_dont_redraw");
		GamePlayManager gm = heroTurn();
		DungeonData data = saved().dungeonData;
		Assert.Equal(1, data.redrawCount);
		// The new order is saved, the hand first, so a resumed battle deals the same cards.
		Assert.NotEqual(bd.dungeonData.heroChessmanList, data.heroChessmanList);
		Assert.Equal(gm.hero.hand.ConvertAll(c => c.id), new List<string>(data.heroChessmanList).GetRange(0, gm.hero.hand.Count));
	}

	[Fact]
	public void redrawWithTooFewPiecesToFillTheHandSavesThePiecesDrawn() {
		saveMission(d => d.heroChessmanList = new List<string>(d.heroChessmanList).GetRange(0, 2).ToArray());
		load("game play");
		tapLabel("bf_btn_redraw");
		Assert.True(EngineLoop.RunUntil(() => labelReading("bf_redraw_finished_desc") != null, 10f));
		Assert.Equal(2, saved().dungeonData.heroChessmanList.Length);
	}

	// A piece played by sacrificing one allied unit (the server's pieces have no such action).
	const string Sacrificer = "{\"id\":\"12\",\"components\":[{\"type\":\"ChessmanAction\",\"name\":\"SacrificeAndMoveToBattlefield\",\"param\":{\"amount\":\"1\"}}]}";

	[Fact]
	public void leaderSkillAndSacrificeArePlayedWithTaps() {
		// A hero unit stands on (1,1); every card in the hand needs one ally sacrificed.
		saveMission(d => {
			d.heroChessmanList = new[] { Sacrificer, Sacrificer, Sacrificer, Sacrificer };
			d.startPoints = new[] { d.startPoints[0], new DungeonChessmanStartData("1", new Vector3(1, 1), DCPlayer.Camp.Hero) };
		});
		GamePlayManager gm = startBattle();

		// The leader's fireball (3 SP), chosen in the skill dialog, on the dungeon unit at (2,4).
		Chessman leader = gm.hero.leader[0];
		Chessman enemy = gm.bf.unitController.getChessman(new Vector3(2, 4));
		float hp = enemy.hp;
		tap(leader.gameObject);
		tap(gm.uiController.skillIcons[0].gameObject);
		tap(flagAt(gm, enemy.point, GamePlayFlag.Style.Enable).gameObject);
		tap(flagAt(gm, enemy.point, GamePlayFlag.Style.Confirm).gameObject);
		Assert.True(EngineLoop.RunUntil(() => enemy.hp == hp - 2, 10f));
		Assert.Equal(0, leader.sp);

		// A card: its sacrifice flag on the unit at (1,1), then (2,2) and the confirm flag.
		Chessman card = gm.hero.hand[0];
		Vector3 ally = new Vector3(1, 1), target = new Vector3(2, 2);
		tap(card.gameObject);
		tap(flagAt(gm, ally, GamePlayFlag.Style.Sacrifice).gameObject);
		tap(flagAt(gm, target, GamePlayFlag.Style.Enable).gameObject);
		tap(flagAt(gm, target, GamePlayFlag.Style.Confirm).gameObject);
		Assert.True(EngineLoop.RunUntil(() => gm.bf.unitController.getChessman(target) == card, 10f));
		Assert.Null(gm.bf.unitController.getChessman(ally));
	}

	[Fact]
	public void chestTakenThenBattleWonShowsTheWinScreenThenTheLobby() {
		// The chest drops in turn 1, and the dungeon's camp falls at the first combat.
		saveMission(d => { d.dropChest[0].chestId = "1"; d.dungeonMaxCampHp = 1; });
		GamePlayManager gm = startBattle();
		DungeonData.ChestData chest = gm.dungeonData.dropChest[0];
		Assert.Equal("battlefield", chest.state);

		// A piece played onto the chest takes it; the chest button lists it.
		play(gm, gm.hero.hand[0], chest.point);
		Collider pass = gm.uiController.passButton.GetComponent<Collider>();
		Assert.True(EngineLoop.RunUntil(() => pass.enabled, 10f));
		Assert.True(chest.got);
		tap(gm.uiController.chestButton.gameObject);
		DialogLarge list = (DialogLarge)gm.uiController.dialogController.getMostTopDialog();
		Assert.True(list.itemsChests[0].gameObject.activeInHierarchy);
		Assert.False(list.itemsChests[1].gameObject.activeInHierarchy);
		tapLabel("dialog_btn_ok");
		tap(gm.uiController.passButton);
		Assert.True(EngineLoop.RunUntil(() => gm.uiController.winAnimation.gameObject.activeSelf, 60f));
		Assert.Equal("heroWin", gm.fsm.currentState());
		tapLabel("dialog_btn_ok");
		Assert.True(inLobby());
		Assert.Equal(BattlefieldData.BattleStatus.Win, saved().status);
		Assert.True(saved().dungeonData.dropChest[0].got);
	}

	[Fact]
	public void passWarnedThenBattleLostShowsTheLoseScreenThenTheLobby() {
		saveMission(d => d.playerMaxCampHp = 1);
		GamePlayManager gm = startBattle();
		// Passing while a move is open asks first: "don't pass" keeps the turn.
		tap(gm.uiController.passButton);
		tapLabel("bf_btn_dont_pass");
		Assert.Equal("heroIdle", gm.fsm.currentState());
		// "Don't ask again" is kept; the pass ends the turn and the dungeon takes the hero's camp.
		tap(gm.uiController.passButton);
		tap(tappable("check box"));
		tapLabel("bf_btn_pass");
		Assert.Equal(0, PlayerPrefs.GetInt("warn pass", 1));
		Assert.True(EngineLoop.RunUntil(() => gm.uiController.loseAnimation.gameObject.activeSelf, 60f));
		Assert.Equal("heroLose", gm.fsm.currentState());
		tapLabel("dialog_btn_ok");
		Assert.True(inLobby());
		Assert.Equal(BattlefieldData.BattleStatus.Lose, saved().status);
	}

	[Fact]
	public void battleMenuKeepsTheSpeedAndRetreatLosesTheBattle() {
		saveMission(null);
		GamePlayManager gm = startBattle();
		tap(gm.uiController.menuButton.gameObject);
		Assert.NotNull(labelReading("mission_1_1"));
		tap(tappable("speed up"));
		Assert.Equal(1, PlayerPrefs.GetInt("game speed", 0));
		Assert.Equal(2f, Time.timeScale);
		tap(tappable("continue"));
		Assert.Null(tappable("retreat"));

		// The menu shows the kept speed; retreat asks, then records a loss and leaves for the lobby.
		tap(gm.uiController.menuButton.gameObject);
		Assert.True(tappable("speed up").GetComponent<UIToggle>().value);
		tap(tappable("retreat"));
		tapLabel("dialog_btn_confirm_quit_battle_command");
		Assert.True(inLobby());
		Assert.Equal(BattlefieldData.BattleStatus.Lose, saved().status);
	}

	[Fact]
	public void signInResumesAnUnfinishedBattle() {
		BattlefieldData bd = saveMission(null);
		// With the first tutorial done, the sign-in goes to the saved battle rather than tutorial 1.
		bool done = false;
		TutorialPostman.instance.finishTutorial(0, reward => done = true, (e, code, message) => Assert.Fail(message));
		Assert.True(EngineLoop.RunUntil(() => done, 10f));
		load("logo");
		waitForStartPrompt();
		tap(tappable("screen"));

		// The battle starts over from the saved dungeon, its chests cleared, with the redraw offer.
		tapLabel("bf_btn_dont_redraw");
		GamePlayManager gm = heroTurn();
		Assert.Equal(1, gm.currentTurnNumber);
		Assert.Equal(bd.battleId, saved().battleId);
		Assert.Null(gm.dungeonData.dropChest);
	}
}
