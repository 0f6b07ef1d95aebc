using Newtonsoft.Json.Linq;
using Xunit;

/// <summary>
/// The lessons that run inside the lobby, each opened from the tutorial menu with
/// the steps before it done, followed by taps as the guide asks, back to the menu.
/// </summary>
public abstract class LobbyTutorialTest : LobbyTest
{
	protected LobbyTutorialTest(int done) : base(seed => {
		bool[] tutorial = new bool[5];
		for (int i = 0; i < done; i++) tutorial[i] = true;
		seed["player"]["_achievement"]["tutorial"] = JArray.FromObject(tutorial);
	}) { }

	protected static bool dialogSays(string key) {
		foreach (UILabel label in LobbyManager.instance.dialogController.GetComponentsInChildren<UILabel>())
			if (label.text.Contains(key)) return true;
		return false;
	}

	/// <summary>The guide's buttons, one tap each, until it shows that step.</summary>
	protected static void guideTo(string key) {
		for (int i = 0; i < 10 && !dialogSays(key); i++) run("tap button 1", "wait 1");
		Assert.True(dialogSays(key), "no " + key);
	}

	/// <summary>The guide's last OK: the menu reports the step, shows the server's reward and marks the row cleared.</summary>
	protected static void finished(int row) {
		run("tap button 1", "wait 3");
		Assert.Equal("tutorial menu", pageName());
		Assert.True(dialogSays("Tutorial reward: "));
		run("tap button 1", "wait 2");
		Assert.Null(UnityEngine.Object.FindObjectOfType<DCTutorial>());
		MidTutorialButton[] rows = LobbyManager.instance.getPage("tutorial menu").GetComponentsInChildren<MidTutorialButton>();
		Assert.Equal("mission clear", rows[row].stateIcon.spriteName);
	}
}

public class TeamEditTutorialTests : LobbyTutorialTest
{
	public TeamEditTutorialTests() : base(2) { }

	[Fact]
	public void thirdTutorialChoosesALeaderThenSavesAnEditedTeam() {
		enterLobby();
		run("tap row 2", "wait 2", "tap button 1", "wait 3");
		// The panel's arrow moves on to the second leader, whom the dialog then confirms.
		run("tap right arrow", "tap select button");
		Assert.True(dialogSays("tutorial_3_leader_desc_1"));
		run("tap button 1", "wait 5");
		Assert.Equal("team edit", pageName());
		guideTo("tutorial_3_step_10");
		run("tap button 1");

		// A member out; piece "15" in is refused, the spare of the member's kind is taken.
		string box = "UI Root/pages/PageTeamEdit/scroll view/wrap content/";
		run("tap member 4", "tap " + box + "row 4/piece 3", "tap saveButton");
		Assert.True(dialogSays("tutorial_3_invalid_team"));
		run("tap button 1", "tap " + box + "row 4/piece 3", "tap " + box + "row 1/piece 3", "tap saveButton", "wait 2");
		Assert.True(dialogSays("tutorial_3_final"));
		BoxData.TeamData team = PlayerPostman.instance.playerData._box.teams[0];
		Assert.Equal("hero_2", team.leader.chessId);
		Assert.Contains(team.member, m => m._id == "p27");
		finished(2);
	}
}

public class PokeTutorialTests : LobbyTutorialTest
{
	public PokeTutorialTests() : base(3) { }

	[Fact]
	public void fourthTutorialKeepsTheFirstPokeAfterTheCountdown() {
		enterLobby();
		run("tap row 1", "wait 3");
		Assert.Equal("poke", pageName());
		guideTo("tutorial_4_step_4");
		run("tap button 1", "tap hole 12", "tap button 1", "wait 6");
		// The piece drawn, kept or poked again: poking again waits for the countdown.
		Assert.True(dialogSays("tutorial_4_step_5\n("));
		Assert.False(Commands.Run("tap button 2"));
		run("wait 16");
		Assert.False(dialogSays("tutorial_4_step_5\n("));
		Assert.True(LobbyManager.instance.dialogController.GetComponentInChildren<DialogLarge>().mediumButtons[1].isEnabled);
		run("tap button 1", "wait 2");
		Assert.True(dialogSays("tutorial_4_final"));
		Assert.True(PlayerPostman.instance.playerData._achievement.firstPokeFinished);
		finished(1);
	}
}

public class SmeltTutorialTests : LobbyTutorialTest
{
	public SmeltTutorialTests() : base(4) { }

	[Fact]
	public void fifthTutorialSmeltsFivePiecesThenTheMenuLeadsToTheNews() {
		enterLobby();
		run("tap row 0", "wait 3");
		Assert.Equal("smelt", pageName());
		guideTo("tutorial_5_step_5");
		run("tap button 1");

		// Only pieces "15" may go in: four and another are refused, five "15" are smelted.
		string box = "UI Root/pages/PageSmelt/scroll view/wrap content/";
		foreach (string piece in new[] { "row 1/piece 3", "row 1/piece 4", "row 2/piece 0", "row 2/piece 1", "row 2/piece 4" })
			run("tap " + box + piece);
		run("tap smeltButton");
		Assert.True(dialogSays("tutorial_5_invalid_material"));
		run("tap button 1", "tap " + box + "row 2/piece 4", "tap " + box + "row 2/piece 2");
		run("tap smeltButton", "tap button 1", "wait 10");
		Assert.True(dialogSays("tutorial_5_final"));
		Assert.DoesNotContain(PlayerPostman.instance.playerData._box.chesspieces, c => c.chessId == "15");
		finished(0);

		// All five done: the menu's last word leads to the news.
		Assert.True(dialogSays("tutorial_msg_finish_all"));
		run("tap button 1", "wait 3");
		Assert.Equal("news", pageName());
	}
}
