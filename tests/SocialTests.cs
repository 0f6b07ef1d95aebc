using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// A lobby test of the social, gem and system pages.
/// </summary>
public abstract class FreshLobbyTest : LobbyTest
{
	protected FreshLobbyTest(Action<JObject> seedChange) : base(seedChange) { }

	/// <summary>Into the lobby, past the news and the prompt for unread messages (to the inbox).</summary>
	protected LobbyManager enter(string name = "tester") {
		LobbyManager lm = enterLobby(name);
		// If the news page is still showing after the first tap, one more tap gets past it.
		run("tap button 1", "wait 2");
		if (pageName() == "news") run("tap button 1", "wait 2");
		return lm;
	}


	/// <summary>The list row (its name) whose label shows this text.</summary>
	protected static string row(string text) {
		foreach (UILabel label in LobbyManager.instance.getCurrentPage().GetComponentsInChildren<UILabel>())
			if (label.text == text) return label.transform.parent.name;
		return null;
	}

	protected static string gem() {
		return LobbyManager.instance.topFrame.gemLabel.text;
	}
}

/// <summary>Friends, the inbox, and the system page's rows.</summary>
public class SocialTests : FreshLobbyTest
{
	/// <summary>
	/// Every test here starts from a seed with communityEnabled set to true.
	/// </summary>
	public SocialTests() : base(seed => seed["settings"]["communityEnabled"] = true) { }

	/// <summary>Two accounts on one server (two devices): one invites the other by display ID, the other accepts in its inbox, each lists the other, and one removes the other.</summary>
	[Fact]
	public void twoPlayersBefriendThroughTheInboxThenOneRemovesTheOther() {
		enter();
		// The display ID is shown with thousands commas; they are stripped so the ID can be typed
		// into the input.
		string alice = PlayerData.getDisplayId(PlayerPostman.instance.getDisplayId()).Replace(",", "");
		// Another data folder acts as a second device, so bob gets an account of his own on the
		// same server.
		onDevice(System.IO.Path.Combine(dataFolder, "device 2"));
		enter("bob");
		run("tap tab Friends", "wait 2");
		Assert.Equal("mid social", pageName());
		// A new account has no friends yet, and its count label reads 0/20.
		Assert.NotNull(row("0/20"));
		run("tap row 2", "wait 1");
		Assert.True(showing("Your ID: " + PlayerData.getDisplayId(PlayerPostman.instance.getDisplayId())));
		// No account is expected to have the display ID 999999.
		run("type friend id input 999999", "tap button 1", "wait 2");
		Assert.True(showing("dialog_msg_invite_target_not_found"));
		// ConnectionOK closes the error dialog before the real ID is typed in.
		run("tap " + ConnectionOK, "wait 1", "type friend id input " + alice, "tap button 1", "wait 2");
		Assert.True(showing("dialog_msg_invite_ok"));

		onDevice(dataFolder);
		// Back on the first device, and the two taps take it to the inbox with bob's request.
		startAgain();
		run("tap button 1", "wait 2", "tap button 1", "wait 2");
		Assert.Equal("messages", pageName());
		run("tap " + row("Friend request from bob"), "wait 2", "tap button 1", "wait 2");
		Assert.True(showing("bob is now your friend."));
		run("tap button 1", "wait 2", "tap tab Friends", "wait 2", "tap row 1", "wait 2");
		Assert.Equal("friends", pageName());
		Assert.NotNull(row("bob"));

		onDevice(System.IO.Path.Combine(dataFolder, "device 2"));
		startAgain();
		run("tap button 1", "wait 2", "tap button 1", "wait 2", "tap tab Friends", "wait 2", "tap row 1", "wait 2");
		Assert.NotNull(row("tester"));
		// This removes tester from bob's list, which leaves bob with no friends.
		run("tap row 0", "wait 1", "tap button 1", "wait 1", "tap button 1", "wait 2");
		Assert.True(showing("dialog_msg_no_friend"));
	}

	[Fact]
	public void theInboxGivesTheGiftThenDeletesIt() {
		enter();
		Assert.Equal("messages", pageName());
		run("tap " + row("Welcome"), "wait 2");
		// 55 gems is the 50 a new account has (60 − 10 in the gift code test) plus the Welcome
		// gift's 5.
		Assert.Equal("55", gem());
		Assert.Equal("5,100", LobbyManager.instance.topFrame.coinLabel.text);
		// After the gift is taken, the same row is opened again and deleted, which leaves the
		// inbox empty.
		run("tap button 2", "wait 1", "tap " + row("Welcome"), "wait 1", "tap button 1", "wait 1", "tap button 1", "wait 2");
		Assert.True(showing("dialog_msg_no_message"));
	}

	[Fact]
	public void aNameWithASlashIsRefused() {
		LobbyManager lm = enter();
		run("tap tab Preference", "wait 2", "tap row 2", "wait 1", "type player name input a/b", "tap button 1", "wait 1");
		Assert.True(showing("dialog_msg_invalid_player_name"));
		run("tap button 1", "wait 1", "type player name input Bob", "tap button 1", "wait 2");
		Assert.Equal("Bob", lm.topFrame.playerNameLabel.text);
	}

	/// <summary>The code comes as a message; a new data folder (another device) takes the account with it.</summary>
	[Fact]
	public void aTransferCodeFromTheInboxMovesTheAccountToAnotherDevice() {
		enter();
		int displayId = PlayerPostman.instance.getDisplayId();
		run("tap tab Preference", "wait 2", "tap row 3", "wait 1", "tap button 1", "wait 2", "tap button 1", "wait 3");
		Assert.Equal("messages", pageName());
		run("tap " + row("Transfer code"), "wait 2");
		UILabel text = LobbyManager.instance.dialogController.GetComponentInChildren<DialogLarge>().descriptionLargeLabel;
		// The code is read from the message text, since it is only shown there.
		string code = Regex.Match(text.text, "Transfer code: (\\w+)").Groups[1].Value;
		// The expiry is shown as year-month-day hours:minutes.
		Assert.Matches("Valid until: \\d{4}-\\d\\d-\\d\\d \\d\\d:\\d\\d", text.text);

		onDevice(System.IO.Path.Combine(dataFolder, "device 2"));
		Scenes.Load("logo");
		waitForStartPrompt();
		// A fresh device goes from the logo through the EULA, and button 2 starts the transfer.
		run("tap screen", "wait 1", "tap I have read the EULA", "tap agree", "wait 1", "tap button 2", "wait 1",
			"type display id input " + PlayerData.getDisplayId(displayId), "type transfer code input WRONG", "tap button 1", "wait 2");
		// Only the start of the message is checked; the error number is not.
		Assert.True(showing("The transfer failed. (error "));
		run("tap " + ConnectionOK, "wait 1", "type transfer code input " + code, "tap button 1");
		// The lobby is given up to 30 s of game time to load after the transfer.
		Assert.True(EngineLoop.RunUntil(() => LobbyManager.instance != null && LobbyManager.instance.getCurrentPage() != null, 30f));
		Assert.Equal(displayId, PlayerPostman.instance.getDisplayId());
		// The name set on the first device comes with the account.
		Assert.Equal("tester", LobbyManager.instance.topFrame.playerNameLabel.text);
	}

	[Fact]
	public void giftCodesGiveOnceAndNotWhenExpired() {
		enter();
		run("tap tab Preference", "wait 2", "tap row 4", "wait 1", "type gift code input gift100");
		// The code is typed in lower case and shown in upper case.
		Assert.True(showing("GIFT100"));
		run("tap button 1", "wait 2");
		Assert.True(showing("Gems: 10"));
		run("tap button 1", "wait 2");
		Assert.Equal("60", gem());
		// The code is entered a second time in upper case; it counts as the same code and is
		// refused as used.
		run("tap " + ConnectionOK, "wait 1", "tap row 4", "wait 1", "type gift code input GIFT100", "tap button 1", "wait 2");
		Assert.True(showing("dialog_msg_gift_code_used"));
		run("tap " + ConnectionOK, "wait 1", "tap row 4", "wait 1", "type gift code input OLDGIFT", "tap button 1", "wait 2");
		Assert.True(showing("dialog_msg_gift_code_expire"));
	}

	[Fact]
	public void preferencesCreditsAndTheCommunityLink() {
		enter();
		run("tap tab Preference", "wait 2", "tap row 5", "wait 1", "tap music", "tap sound", "tap team reminder");
		Assert.False(DCAudioController.enableMusic);
		// Switching sound off sets the volume to 0.
		Assert.Equal(0f, NGUITools.soundVolume);
		// The default given is 1, so a 0 here means the switch was stored as off.
		Assert.Equal(0, PlayerPrefs.GetInt("enable team remind", 1));
		run("tap music", "tap button 1", "wait 1", "tap row 0", "wait 1");
		Assert.Equal("http://m.gamer.com.tw/forum/B.php?bsn=25664&nl=1", EtceteraAndroid.webViewUrls[EtceteraAndroid.webViewUrls.Count - 1]);
		run("tap row 1", "wait 1");
		Assert.True(showing("Support: support@harbor-studio.example"));
		Assert.True(showing("Made by Harbor Studio."));
		run("tap button 1", "wait 1");
		// Ten taps on the hidden button bring up the studio name.
		for (int i = 0; i < 10; i++) run("tap hidden button");
		Assert.True(showing("Harbor Studio"));
	}
}
