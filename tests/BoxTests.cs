using System;
using UnityEngine;
using Xunit;

/// <summary>Teams, the team editor, the box, selling, smelting and a piece's details, with the player's taps.</summary>
public class BoxTests : LobbyTest
{
	// The welcome message read already, so the news leads straight to the missions.
	public BoxTests() : base(seed => seed["messages"][0]["isRead"] = true) { }

	/// <summary>Into the lobby, past the news, then to a tab and a row of its page.</summary>
	LobbyManager open(string tab, string row) {
		LobbyManager lm = enterLobby();
		run("tap button 1", "wait 2", "tap tab " + tab, "wait 2");
		if (row != null) run("tap " + row, "wait 2");
		return lm;
	}

	static string cell(string page, int row, int piece) {
		return "tap UI Root/pages/" + page + "/scroll view/wrap content/row " + row + "/piece " + piece;
	}

	static BoxData box() {
		return PlayerPostman.instance.playerData._box;
	}

	[Fact]
	public void aTappedTeamStaysSelectedAfterANewStart() {
		LobbyManager lm = open("Team", null);
		run("tap team 2", "tap tab Dungeon", "wait 2");
		Assert.Equal(1, box().selectedTeam);

		onDevice(dataFolder);
		startAgain();
		Assert.Equal(1, box().selectedTeam);
		run("tap button 1", "wait 2", "tap tab Team", "wait 2");
		Assert.Equal("slider selected", ((PageTeam)lm.getPage("team")).dots[1].spriteName);
	}

	[Fact]
	public void anEditedTeamIsSavedOnlyWithTwentyMembers() {
		LobbyManager lm = open("Team", "mainButton");
		PageTeamEdit page = (PageTeamEdit)lm.getPage("team edit");
		// A member out: nineteen cannot be saved; a free "15" in makes twenty again.
		run(cell("PageTeamEdit", 0, 0));
		Assert.False(Commands.Run("tap saveButton"));
		run(cell("PageTeamEdit", 4, 3), "tap saveButton", "wait 2");
		Assert.Equal("dialog_msg_save_team_ok", lm.dialogController.GetComponentInChildren<UILabel>().text);
		Assert.Contains(box().teams[0].member, m => m.chessId == "15");
		run("tap button 1", "wait 1");

		// Leaving with a change unsaved asks first.
		run(cell("PageTeamEdit", 0, 1), "tap UI Root/top frame/titleBar/button", "wait 1");
		Assert.Contains("dialog_msg_not_save_team", lm.dialogController.GetComponentInChildren<DialogMedium>().description.text);
		run("tap button 1", "wait 2");
		Assert.Equal("team", pageName());
		Assert.Equal(20, box().teams[0].member.Length);
	}

	[Fact]
	public void theBoxSortsAndShowsAPiecesDetails() {
		LobbyManager lm = open("Chesspieces", "row 0");
		PageBox page = (PageBox)lm.getPage("box");
		DisplayChessman first = page.wrapContent.GetComponentInChildren<ChesspieceRow>().chesspieces[0];
		Assert.Equal(3, first.getChessmanData().rarity);
		Assert.Equal("29/40", page.boxNumberLabel.text);
		// The leader's details: its skill with its cost and power.
		run(cell("PageBox", 0, 0), "wait 1", "tap button 1", "wait 1");
		Assert.Equal("chessman_name_" + first.getChessmanData().id, lm.detailPanel.nameLabel.text);
		Assert.True(showing("(SP 3)\nDeals 2 damage to a unit."));
		run("tap backButtonSprite", "wait 1");
		Assert.False(lm.detailPanel.isOpen());

		// Rarity, lowest first.
		run("tap sort button", "wait 1", "tap 2", "tap button 1", "wait 1");
		Assert.Equal(1, first.getChessmanData().rarity);

		// In battle a long press on a board unit shows it.
		Scenes.Load("game play");
		GamePlayManager gm = null;
		Assert.True(EngineLoop.RunUntil(() => (gm = GamePlayManager.instance) != null && gm.fsm != null && gm.fsm.currentState() == "heroIdle", 60f));
		run("press Battlefield/unitFolder/1#1");
		Assert.True(gm.uiController.detailPanel.isOpen());
		Assert.Equal("chessman_name_1", gm.uiController.detailPanel.nameLabel.text);
	}

	[Fact]
	public void sellingTwoPiecesPaysTheirCoins() {
		LobbyManager lm = open("Chesspieces", "row 1");
		PageSell page = (PageSell)lm.getPage("sell");
		// A piece in a team is refused; a "15" and a "4" (rarity 3) are taken.
		run(cell("PageSell", 0, 0));
		Assert.Equal("0/10", page.sellNumberLabel.text);
		run(cell("PageSell", 1, 3), cell("PageSell", 4, 4));
		Assert.Equal("150", page.sellValueLabel.text);
		run("tap sellButton", "wait 1");
		Assert.Contains("rarity 3 or more", lm.dialogController.GetComponentInChildren<UILabel>().text);
		run("tap button 1", "wait 1");
		Assert.Contains("Sell these pieces for 150 coins?", lm.dialogController.GetComponentInChildren<UILabel>().text);
		run("tap button 1", "wait 2");
		Assert.Equal("5,150", lm.topFrame.coinLabel.text);
		Assert.Equal(27, box().chesspieces.Length);
		Assert.Equal("0/10", page.sellNumberLabel.text);
	}

	[Fact]
	public void smeltingFiveShowsTheNewPiece() {
		LobbyManager lm = open("Chesspieces", "row 2");
		PageSmelt page = (PageSmelt)lm.getPage("smelt");
		run(cell("PageSmelt", 1, 3), cell("PageSmelt", 1, 4), cell("PageSmelt", 2, 0), cell("PageSmelt", 2, 1), cell("PageSmelt", 2, 2));
		// Five "15": 5 x ceil(30 x 1 x 0.5).
		Assert.Equal("75", page.costLabel.text);
		Assert.True(page.qualityBar.qualityBar.value > 0);
		run("tap smeltButton", "wait 1");
		Assert.True(showing("Smelt these pieces for 75 coins?"));
		run("tap button 1", "wait 4");
		Assert.Equal("4,925", lm.topFrame.coinLabel.text);
		Assert.Equal(25, box().chesspieces.Length);
		Assert.True(lm.detailPanel.isOpen());
		Assert.Equal("chessman_name_2", lm.detailPanel.nameLabel.text);
	}

	[Fact]
	public void aSpecialSmeltMakesItsRecipesPiece() {
		LobbyManager lm = open("Chesspieces", "row 3");
		// The guide's recipe: "5" from a "2", a "3" and a "4" for 1,000 coins.
		run(cell("PageSpecialSmelt", 0, 0), "wait 1");
		DialogLarge dialog = lm.dialogController.GetComponentInChildren<DialogLarge>();
		Assert.Equal("[281e00]chessman_name_5[-]", dialog.portraitTitle.text);
		Assert.Contains("dialog_msg_special_smelt_ok", dialog.specialSmeltLabel.text);
		Assert.Equal("3", dialog.specialSmeltChesspieces[1].getChessmanData().id);
		run("tap button 1", "wait 4");
		Assert.Equal("4,000", lm.topFrame.coinLabel.text);
		Assert.Equal("5", box().chesspieces[box().chesspieces.Length - 1].chessId);
		Assert.Equal("chessman_name_5", lm.detailPanel.nameLabel.text);
	}
}
