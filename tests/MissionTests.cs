using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A lobby test for missions. The seed's welcome message is left out, so the news leads to the missions page.
/// </summary>
public abstract class MissionTest : LobbyTest
{
	protected MissionTest(Action<JObject> seedChange) : base(seed => {
		seed["messages"] = new JArray();
		seedChange(seed);
	}) { }

	/// <summary>Signs in, closes the news and is on the missions page.</summary>
	protected LobbyManager enterMissions() {
		LobbyManager lm = enterLobby();
		run("tap button 1", "wait 2");
		Assert.Equal("missions", pageName());
		return lm;
	}

	protected static LobbyMissionButton[] rows(string page) {
		return LobbyManager.instance.getPage(page).GetComponentsInChildren<LobbyMissionButton>();
	}

}

/// <summary>
/// A mission picked on the missions pages with the seed's stranger as companion,
/// its battle, the verified result and the friend request. The player has passed the group's first
/// mission, is ten exp short of rank 2 and has a second team led by hero_1; the second mission drops
/// its chest on the first turn and its dungeon's camp falls at the first combat.
/// </summary>
public class MissionTests : MissionTest
{
	public MissionTests() : base(seed => {
		seed["player"]["exp"] = 50;
		seed["player"]["_achievement"]["mission"] = JArray.Parse("[{'groupId': 'g1', 'passed': ['m1'], 'played': ['m1']}]");
		((JArray)seed["player"]["_box"]["chesspieces"]).Add(JObject.Parse("{'_id': 'p30', 'chessId': 'hero_1'}"));
		seed["player"]["_box"]["teams"][1]["leader"] = JObject.Parse("{'_id': 'p30'}");
		seed["dungeons"]["mission/g1/m2"]["dungeon"]["dropChest"][0]["chestId"] = "1";
		seed["dungeons"]["mission/g1/m2"]["dungeon"]["dungeonMaxCampHp"] = 1;
	}) { }

	/// <summary>From the missions page: the group, its last mission (the first row), the stranger, the team page.</summary>
	static void toTeamConfirm() {
		run("tap row 0", "wait 2", "tap row 0", "wait 2", "tap row 0", "wait 2", "tap button 1", "wait 2");
		Assert.Equal("team confirm", pageName());
	}

	static GamePlayManager startBattle() {
		run("tap mainButton");
		GamePlayManager gm = null;
		Assert.True(EngineLoop.RunUntil(() => (gm = GamePlayManager.instance) != null && showing("bf_redraw_title"), 20f), "no battle");
		return gm;
	}

	[Fact]
	public void pickAMissionAndACompanionThenStartWithTheOtherTeam() {
		enterMissions();
		run("tap row 0", "wait 2");
		// The group's missions, last first: the second is new, the first passed; each costs 5 of the 20 stamina.
		LobbyMissionButton[] missions = rows("sub missions");
		Assert.Equal(new[] { "Watchtower", "Outpost" }, new[] { missions[0].mainLabel.text, missions[1].mainLabel.text });
		Assert.Equal("mission new", missions[0].stateIcon.spriteName);
		Assert.Equal("mission clear", missions[1].stateIcon.spriteName);
		Assert.Equal(5, missions[0].getSubMissionData().stamina);
		Assert.True(missions[0].isEnabled);

		// The companions: the seed's one player, a stranger; its dialog selects it.
		run("tap row 0", "wait 2");
		CompanionButton companion = LobbyManager.instance.getPage("companion").GetComponentInChildren<CompanionButton>();
		Assert.Equal("Traveller", companion.subjectLabel.text);
		Assert.Equal("companion_stranger", companion.commentLabel.text);
		// Sorted strangers first, by the sort dialog's second choice.
		run("tap sort button", "tap 1", "tap button 1", "wait 1");
		Assert.Equal(FilterData.CompanionSorting.Stranger, FilterData.readSorting("sort companion", FilterData.CompanionSorting.Friend));
		run("tap row 0", "wait 2", "tap button 1", "wait 2");
		Assert.Equal("team confirm", pageName());
		Assert.True(showing("keeper_stranger_warn\nThe watchtower archer sees far."));

		// The second team, then start: the server selects it and builds the battle from it and the support leader.
		run("tap team 2");
		GamePlayManager gm = startBattle();
		Assert.Equal(1, PlayerPostman.instance.playerData._box.selectedTeam);
		Assert.Equal(15f, PlayerPostman.instance.playerData.lastStamina);
		BattlefieldData saved = DCIo.instance.readPersistentData<BattlefieldData>("d_2");
		Assert.Equal("mission_1_2", saved.missionName);
		Assert.Equal(200001, saved.stranger.displayId);
		// The battle scene reads the saved battle: the second mission's two dungeon pieces, the two leaders.
		Assert.Equal(2, gm.dungeonData.startPoints.Length);
		Assert.Equal(new[] { "hero_1", "hero_2" }, gm.dungeonData.heroLeaderList);
	}

	[Fact]
	public void verifyShowsTheServersRewardsThenTheMissionIsCleared() {
		LobbyManager lm = enterMissions();
		toTeamConfirm();
		GamePlayManager gm = startBattle();
		// No redraw; on the first turn a piece goes onto the chest's cell and takes it, then a pass: the
		// dungeon's camp falls at the first combat, the battle is won and saved, and the tip leads to the lobby.
		run("tap button 1");
		Assert.True(EngineLoop.RunUntil(() => gm.fsm.currentState() == "heroIdle", 30f));
		Vector3 chest = gm.dungeonData.dropChest[0].point;
		run("tap " + gm.hero.hand[0].name);
		Assert.True(UICamera.Tap(flagAt(gm, chest, GamePlayFlag.Style.Enable).gameObject));
		EngineLoop.Run(0.5f);
		Assert.True(UICamera.Tap(flagAt(gm, chest, GamePlayFlag.Style.Confirm).gameObject));
		Assert.True(EngineLoop.RunUntil(() => gm.dungeonData.dropChest[0].got, 10f));
		run("wait 3", "tap passButton");
		Assert.True(EngineLoop.RunUntil(() => gm.fsm.currentState() == "heroWin", 60f));
		run("wait 8", "tap button 1", "wait 8");

		lm = LobbyManager.instance;
		PageVerifyBattleResult page = (PageVerifyBattleResult)lm.getPage("verify battle result");
		Assert.Equal("verify battle result", pageName());
		Assert.Equal("Watchtower", page.missionNameLabel.text);
		Assert.Equal("150", page.coinLabel.text);
		Assert.Equal("60", page.expLabel.text);
		Assert.Equal("5,150", lm.topFrame.coinLabel.text);
		run("tap background", "wait 2");
		Assert.Equal("3", page.chesspieceGrid.GetComponentInChildren<DisplayChessman>().getChessmanData().id);
		run("tap background", "wait 2");
		Assert.True(page.rankUp.gameObject.activeSelf);
		Assert.Equal("2", lm.topFrame.rankLabel.text);
		run("tap background", "wait 2", "tap background", "wait 2");
		Assert.True(page.clear.gameObject.activeSelf);
		Assert.Equal("55", lm.topFrame.gemLabel.text);
		run("tap background", "wait 2");
		Assert.Equal("Gems +5\n", page.rewardDetail.text);

		// The companion was a stranger: the offer to ask it; declined, the missions show the group cleared.
		run("tap background", "wait 2");
		Assert.Equal("ask friend", pageName());
		Assert.Null(DCIo.instance.readPersistentData<BattlefieldData>("d_2"));
		run("tap button 2", "wait 3");
		Assert.Equal("missions", pageName());
		Assert.Equal("mission clear", rows("missions")[0].stateIcon.spriteName);
		Assert.Equal(31, PlayerPostman.instance.playerData._box.chesspieces.Length);
	}

	[Fact]
	public void askFriendSendsTheRequestAndTellsOfTheServersRefusal() {
		LobbyManager lm = enterMissions();
		RelationshipData.CompanionCandidates candidates = null;
		RelationshipPostman.instance.getCompanionCandidates(c => candidates = c, null);
		Assert.True(EngineLoop.RunUntil(() => candidates != null, 10f));

		// The stranger of a finished battle, as the verify page hands it on.
		lm.changePage(lm.getPage("ask friend"), new Dictionary<string, object> { { "stranger", candidates.strangers[0] } });
		run("wait 2", "tap button 1", "wait 2");
		Assert.True(showing("dialog_msg_invite_ok"));
		run("tap " + ConnectionOK, "wait 3");
		Assert.Equal("missions", pageName());

		// A stranger the server no longer knows: its code 60302 and the page's message for it.
		PlayerInfoData gone = new PlayerInfoData { displayId = 999, playerName = "Gone", supportLeader = new[] { "hero_2" } };
		lm.changePage(lm.getPage("ask friend"), new Dictionary<string, object> { { "stranger", gone } });
		run("wait 2", "tap button 1", "wait 2");
		Assert.True(showing("dialog_msg_invite_target_not_found"));
	}
}

/// <summary>The checks before a mission: the rank limit, the next mission type, too little stamina.</summary>
public class MissionCheckTests : MissionTest
{
	public MissionCheckTests() : base(seed => {
		seed["player"]["lastStamina"] = 2;
		JArray groups = (JArray)seed["missions"]["mission"];
		JObject ranked = (JObject)groups[0].DeepClone();
		ranked["groupId"] = "g2";
		ranked["rankLimit"] = 5;
		groups.Add(ranked);
		JObject special = (JObject)groups[0].DeepClone();
		special["groupId"] = "s1";
		special["subMissions"][0]["stamina"] = 30;
		((JArray)seed["missions"]["special"]).Add(special);
	}) { }

	[Fact]
	public void rankLimitAndTooLittleStaminaRefuseAndOfferARecharge() {
		LobbyManager lm = enterMissions();
		PageMissions missions = (PageMissions)lm.getPage("missions");
		// Row 0 is the group for rank 5.
		run("tap row 0", "wait 1");
		Assert.True(showing("You need rank 5."));
		run("tap button 1", "wait 1");
		Assert.Equal("btn_switch_special", missions.nextMissionLabel.text);
		run("tap nextMissionButton", "wait 3");
		Assert.Equal("lobby_ttl_special_missions", lm.topFrame.titleBar.label.text);

		// Two stamina: both missions are masked. One costs more than the most stamina there can be.
		run("tap row 0", "wait 2");
		Assert.Equal("sub missions", pageName());
		Assert.False(rows("sub missions")[0].isEnabled);
		Assert.False(rows("sub missions")[1].isEnabled);
		run("tap row 1", "wait 1");
		Assert.True(showing("dialog_msg_not_enough_max_stamina"));
		run("tap button 1", "wait 1");
		// The other one offers a recharge for gems.
		run("tap row 0", "wait 1");
		Assert.True(showing("Recharge stamina for 5 gems?"));
		Assert.Equal("sub missions", pageName());
	}
}

/// <summary>No mission type has an opened group, so there is no next type to switch to.</summary>
public class ClosedMissionTests : MissionTest
{
	public ClosedMissionTests() : base(seed => seed["missions"]["mission"][0]["limitedTime"] = true) { }

	[Fact]
	public void theMissionsPageOpensWithoutTheSwitchButton() {
		LobbyManager lm = enterMissions();
		Assert.False(((PageMissions)lm.getPage("missions")).nextMissionButton.gameObject.activeSelf);
	}
}
