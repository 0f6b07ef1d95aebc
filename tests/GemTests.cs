using UnityEngine;
using Xunit;

/// <summary>The poke board and its bonus board.</summary>
public class PokeTests : FreshLobbyTest
{
	public PokeTests() : base(seed => {
		seed["player"]["gem"] = 125;
		seed["player"]["_box"]["space"] = 100;
	}) { }

	[Fact]
	public void twentyFivePokesOpenTheBonusBoardThenTheGemsRunShort() {
		LobbyManager lm = enter();
		run("tap tab Chesspieces", "wait 2", "tap row 4", "wait 3");
		Assert.Equal("poke", pageName());
		PagePoke page = (PagePoke)lm.getCurrentPage();
		for (int i = 0; i < 25; i++) {
			run("tap hole " + i, "tap button 1", "wait 5");
			// The new piece (the server's first is a "3") in the detail panel; the hole stays open.
			if (i == 0) Assert.Equal("chessman_name_3", lm.detailPanel.nameLabel.text);
			Assert.True(page.holds[i].sprite.gameObject.activeSelf);
			run("tap backButtonSprite");
		}
		Assert.Equal("0", gem());
		Assert.True(page.bonusButton.isEnabled);
		// The bonus hole pokes without a confirmation or gems; then the board starts again.
		run("tap bonusButton", "wait 2", "tap bonus hole 12", "wait 6");
		Assert.Equal(29 + 26, PlayerPostman.instance.playerData._box.chesspieces.Length);
		Assert.False(page.holds[0].sprite.gameObject.activeSelf);
		run("tap backButtonSprite", "tap hole 0", "wait 1");
		Assert.True(showing("dialog_msg_poke_not_enough_gem"));
		run("tap button 1", "wait 2");
		Assert.Equal("mid gem", pageName());
	}
}

/// <summary>Spending gems.</summary>
public class GemTests : FreshLobbyTest
{
	public GemTests() : base(seed => {
		seed["player"]["gem"] = 29;
		seed["player"]["lastStamina"] = 5;
	}) { }

	[Fact]
	public void gemsRechargeStaminaAndExtendTheBoxAndTheFriendList() {
		LobbyManager lm = enter();
		run("tap tab Gem", "wait 2", "tap row 1", "wait 1", "tap button 1", "wait 2");
		Assert.True(showing("dialog_msg_did_recharge_stamina"));
		Assert.Equal("24", gem());
		// The top frame counts from the refill's server time by the device's clock, which the
		// request's own latency puts a moment behind: it reads full once that moment has passed.
		System.Threading.Thread.Sleep(1000);
		run("wait 1");
		Assert.Equal("20/20", lm.topFrame.staminaLabel.text);
		run("tap button 1", "wait 1", "tap row 3", "wait 1", "tap button 1", "wait 2");
		Assert.Equal(45, PlayerPostman.instance.playerData._box.space);
		run("tap button 1", "wait 1", "tap row 4", "wait 1", "tap button 1", "wait 2");
		Assert.Equal("4", gem());
		// No friend is cooling down: the server says there is nothing to reset, and keeps the gems.
		run("tap button 1", "wait 1", "tap row 2", "wait 1", "tap button 1", "wait 2");
		Assert.True(showing("dialog_msg_no_need_to_reset_cooldown"));
		Assert.Equal("4", gem());
		run("tap button 1", "wait 1", "tap tab Friends", "wait 2");
		Assert.NotNull(row("0/25"));
	}
}

/// <summary>Buying gems from the Google store stand-in.</summary>
public class StoreTests : FreshLobbyTest
{
	public StoreTests() : base(seed => {
		seed["player"]["gem"] = 3;
		seed["player"]["lastStamina"] = 5;
	}) { }

	/// <summary>Too few gems for a recharge leads to the store, which answers unpaid; a purchase that the test reports is validated and consumed.</summary>
	[Fact]
	public void theStoreAnswersUnpaidUntilAPurchaseIsReported() {
		enter();
		run("tap tab Gem", "wait 2", "tap row 1", "wait 1");
		Assert.True(showing("dialog_msg_not_enough_gem"));
		run("tap button 1", "wait 2");
		Assert.Equal("gem store", pageName());
		run("tap " + row("150 gems "), "wait 2");
		Assert.True(showing("dialog_msg_google_play_service_unavailable"));
		run("tap button 1", "wait 1");
		GoogleIAB.ReportPurchase("com.nomads.dungeonclash.150gems", DCIAPAndroid.getPayload());
		run("wait 2");
		Assert.True(showing("dialog_msg_valid_purchase_and_consume_ok"));
		Assert.Equal("153", gem());
	}
}
