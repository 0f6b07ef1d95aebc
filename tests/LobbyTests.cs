using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>A later start signs in with the stored key and enters the lobby: the top frame, the news, the tabs.</summary>
public class LobbyTests : LobbyTest
{
	public LobbyTests() : base(seed => {
		seed["player"]["lastStamina"] = 5;
		seed["newsLifetimeSeconds"] = 5;
	}) { }

	[Fact]
	public void laterStartShowsTheNewsThenEachTabOpensItsPage() {
		LobbyManager lm = enterLobby();
		LobbyTopFrame top = lm.topFrame;
		Assert.Equal("tester", top.playerNameLabel.text);
		Assert.Equal("5,000", top.coinLabel.text);
		Assert.Equal("50", top.gemLabel.text);
		Assert.Equal("0%", top.expLabel.text);
		// Five points and a clock that counts down to the sixth (one point each 300 s).
		Assert.Equal("5/20", top.staminaLabel.text);
		string clock = top.staminaClockLabel.text;
		Assert.StartsWith("04:5", clock);
		// The clock reads the device's clock (less the server's offset), not game time.
		System.Threading.Thread.Sleep(1100);
		EngineLoop.Run(1f);
		Assert.NotEqual(clock, top.staminaClockLabel.text);

		// The news is out of date at the first entry: the page checks the data again and shows the news.
		Assert.Equal("news", pageName());
		Assert.Contains("Welcome to Nomads", lm.dialogController.GetComponentInChildren<DialogMedium>().description.text);
		// OK, then the prompt for the unread welcome message leads to the inbox.
		run("tap button 1", "wait 2", "tap button 1", "wait 2");
		Assert.Equal("messages", pageName());

		string[] pages = { "missions", "team", "mid chesspiece", "mid social", "mid gem", "system" };
		for (int i = 0; i < pages.Length; i++) {
			run("tap tab " + (LobbyBottomFrame.TabNames)i, "wait 2");
			Assert.Equal(pages[i], pageName());
		}

		// A new day (the news has expired, by the device's clock): the lobby offers the news again.
		System.Threading.Thread.Sleep(5000);
		run("wait 2", "tap button 1", "wait 2");
		Assert.Equal("news", pageName());
	}
}
