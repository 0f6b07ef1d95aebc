using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one world per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test a clean world: every object destroyed, time at zero, one random seed and its own data folder.
/// </summary>
public abstract class EngineTest : IDisposable
{
	protected readonly string dataFolder;

	protected EngineTest() {
		EngineLoop.Reset();
		forgetSingletons();
		// Random targets and draws repeat from run to run.
		UnityEngine.Random.InitState(1);
		dataFolder = Path.Combine(Path.GetTempPath(), "nomads-test-" + Guid.NewGuid().ToString("N"));
		EngineSettings.DataFolder = dataFolder;
	}

	/// <summary>As a new start of the program: the game's singletons (a static field of its own type) are made again when next asked for.</summary>
	protected static void forgetSingletons() {
		foreach (Type t in typeof(LobbyManager).Assembly.GetTypes())
			foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
				if (f.FieldType == t && !f.IsInitOnly && !f.IsLiteral) f.SetValue(null, null);
	}

	/// <summary>The first active object of that name with an enabled collider, as the player's tap finds it.</summary>
	protected static GameObject tappable(string name) {
		foreach (GameObject root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects())
			foreach (Collider c in root.GetComponentsInChildren<Collider>())
				if (c.name == name && c.enabled) return c.gameObject;
		return null;
	}

	/// <summary>The board's flag of that style at the point.</summary>
	protected static GamePlayFlag flagAt(GamePlayManager gm, Vector3 point, GamePlayFlag.Style style) {
		foreach (GamePlayFlag flag in gm.bf.flagFolder.GetComponentsInChildren<GamePlayFlag>())
			if (flag.point == point && flag.style == style) return flag;
		return null;
	}

	/// <summary>Whether an active label shows the text.</summary>
	protected static bool showing(string text) {
		foreach (GameObject root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects())
			foreach (UILabel label in root.GetComponentsInChildren<UILabel>())
				if (label.gameObject.activeInHierarchy && label.text != null && label.text.Contains(text)) return true;
		return false;
	}

	public virtual void Dispose() {
		EngineLoop.Reset();
		if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
	}
}

/// <summary>
/// A test against the game-server stand-in, started in-process on a free loopback port, with a
/// signed-in account: what LogoManager does at sign-in (a new account, then the chessman
/// dictionary), done through the game's own Authentication and ChessPostman.
/// </summary>
public abstract class ServerTest : EngineTest
{
	protected readonly NomadsServer.GameServer server;

	protected ServerTest() : this(null) { }

	/// <summary>A server whose seed is the default one with the given change (a player further on, say).</summary>
	protected ServerTest(Action<Newtonsoft.Json.Linq.JObject> seedChange) {
		string seed = NomadsServer.GameServer.DefaultSeedFile;
		if (seedChange != null) {
			Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(seed));
			seedChange(json);
			seed = Path.Combine(Path.GetTempPath(), "nomads-seed-" + Guid.NewGuid().ToString("N") + ".json");
			File.WriteAllText(seed, json.ToString());
		}
		server = NomadsServer.GameServer.Start(0, seed);
		EngineSettings.ServerAddress = server.BaseAddress;
		// A new server knows no token that an earlier test was given.
		Authentication.instance.clearToken();
	}

	/// <summary>Waits for the logo scene's start prompt, which shows once billing has answered.</summary>
	protected static void waitForStartPrompt() {
		Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<LogoManager>().startButton.gameObject.activeSelf, 10f), "no start prompt");
	}

	protected void signIn(string name = "tester") {
		bool done = false;
		Authentication.instance.createAccount(name, "", () => done = true, fail);
		Assert.True(EngineLoop.RunUntil(() => done, 10f), "no account");
		done = false;
		ChessPostman.instance.checkChessmanDictionaryVersion(() => done = true, fail);
		Assert.True(EngineLoop.RunUntil(() => done, 10f), "no chessman dictionary");
	}

	static void fail(ServerConnection.ErrorCode errorCode, string code, string errorMessage) {
		Assert.Fail("server answered " + errorCode + " " + code + " " + errorMessage);
	}

	public override void Dispose() {
		base.Dispose();
		EngineSettings.ServerAddress = null;
		server.Dispose();
	}
}
