using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The logo scene, a new account through its dialogs, sign-in and the data sync.</summary>
public class LogoTests : ServerTest
{
	/// <summary>The first active object of that name, as the player's tap finds it.</summary>
	static GameObject named(string name) {
		foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
			foreach (Transform t in root.GetComponentsInChildren<Transform>())
				if (t.name == name) return t.gameObject;
		return null;
	}

	static void tap(string name) {
		Assert.True(UICamera.Tap(named(name)), "cannot tap " + name);
		EngineLoop.Run(1f);
	}

	[Fact]
	public void newAccountSignsInAndGoesToTheFirstTutorial() {
		SceneTable.Register(new List<string>());
		Scenes.Load("logo");
		// The start prompt appears once the logo has faded and billing has answered.
		waitForStartPrompt();

		tap("screen");
		tap("read EULA");
		tap("button 1");
		// "agree" stays off until the EULA is ticked as read.
		Assert.False(named("agree").GetComponent<UIButton>().isEnabled);
		tap("I have read the EULA");
		tap("agree");
		tap("button 1");
		named("player name input").GetComponent<UIInput>().value = "Alice";
		tap("button 1");

		Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<DCTutorial1>() != null, 30f));
		Assert.Equal("Alice", PlayerPostman.instance.playerData.playerName);
		Assert.True(Authentication.instance.isAccountExist());
		Assert.NotNull(DCIo.instance.readPersistentString("d_3"));
	}

	/// <summary>A later start signs in with the stored key (no account dialog) and goes back to the unfinished first tutorial; the reset button wipes the account.</summary>
	[Fact]
	public void laterStartSignsInWithTheStoredKeyAndResetWipesIt() {
		signIn();
		SceneTable.Register(new List<string>());
		Scenes.Load("logo");
		waitForStartPrompt();
		tap("screen");
		Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<DCTutorial1>() != null, 30f));
		Assert.Equal("tester", PlayerPostman.instance.playerData.playerName);

		Scenes.Load("logo");
		waitForStartPrompt();
		Assert.True(showing("Version 1.0.3"));
		Assert.True(showing("ID: " + PlayerData.getDisplayId(PlayerPostman.instance.getDisplayId())));
		// The clear-battle-data button drops the downloaded dictionary; the account stays.
		tap("clear battle data button");
		Assert.Null(DCIo.instance.readPersistentString("d_3"));
		Assert.True(Authentication.instance.isAccountExist());
		tap("reset button");
		tap("button 1");
		Assert.False(Authentication.instance.isAccountExist());
		// So the next tap begins a new account with the EULA.
		tap("screen");
		Assert.NotNull(named("read EULA"));
	}

	/// <summary>Local copies of the downloads that no longer decode are asked for again at sign-in.</summary>
	[Fact]
	public void signInReplacesCorruptLocalDownloads() {
		signIn();
		foreach (string key in new[] { "d_3", "d_4", "d_5" })
			DCIo.instance.writePersistentString(key, "not base64");
		SceneTable.Register(new List<string>());
		Scenes.Load("logo");
		waitForStartPrompt();
		tap("screen");
		Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<DCTutorial1>() != null, 30f));
		foreach (string key in new[] { "d_3", "d_4", "d_5" })
			Assert.NotEqual("not base64", DCIo.instance.readPersistentString(key));
	}
}
