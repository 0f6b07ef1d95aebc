using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A test in the lobby: an account that the server stand-in's seed has taken through every
/// tutorial (unless the test's seed says otherwise) signs in from the logo scene, as a later start
/// does, and the player's commands drive it.
/// </summary>
public abstract class LobbyTest : ServerTest
{
	protected LobbyTest() : this(null) { }

	protected LobbyTest(Action<JObject> seedChange) : base(seed => {
		seed["player"]["_achievement"]["tutorial"] = new JArray(true, true, true, true, true);
		if (seedChange != null) seedChange(seed);
	}) { }

	/// <summary>Makes the account, then starts the program again: the logo signs in with the stored key and loads the lobby.</summary>
	protected LobbyManager enterLobby(string name = "tester") {
		signIn(name);
		return startAgain();
	}

	/// <summary>The program ends; the next start is on the device whose data folder that is.</summary>
	protected void onDevice(string folder) {
		EngineLoop.Reset();
		EngineSettings.DataFolder = folder;
		Authentication.instance.clearToken();
		forgetSingletons();
	}

	/// <summary>A start with an account stored: the logo signs in with its key and loads the lobby.</summary>
	protected LobbyManager startAgain() {
		SceneTable.Register(new List<string>());
		Scenes.Load("logo");
		waitForStartPrompt();
		run("tap screen");
		LobbyManager lm = null;
		Assert.True(EngineLoop.RunUntil(() => (lm = LobbyManager.instance) != null && lm.getCurrentPage() != null, 30f), "no lobby");
		EngineLoop.Run(2f);
		return lm;
	}

	/// <summary>Player commands, one after another, with the player's half second after each.</summary>
	protected static void run(params string[] commands) {
		foreach (string command in commands) {
			Assert.True(Commands.Run(command), command);
			EngineLoop.Run(0.5f);
		}
	}

	/// <summary>The OK of the connection dialog, which may sit over another dialog with a "button 1".</summary>
	protected const string ConnectionOK = "UI Root/dialog controller/connection/dialog/buttons/button 1";

	protected static string pageName() {
		return LobbyManager.instance.getCurrentPage().getPageName();
	}
}
