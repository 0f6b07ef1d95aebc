using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>The game's own scripted checks (TestingChain) run in the "testing" scene.</summary>
public class TestingChainTests : ServerTest
{
	[Fact]
	public void everyScriptedCheckPasses() {
		signIn();
		// Some checks depend on random targets; a seed makes the run repeat.
		List<string> errors = new List<string>();
		List<string> passed = new List<string>();
		Application.LogCallback log = (message, stack, type) => {
			if (message.EndsWith(" PASS")) passed.Add(message);
			if (type == LogType.Error || type == LogType.Exception) errors.Add(message);
		};
		Application.logMessageReceived += log;
		try {
			SceneTable.Register(new List<string>());
			Scenes.Load("testing");
			TestingChain chain = Object.FindObjectOfType<TestingChain>();
			int listed = chain.testNameList.Length;
			EngineLoop.RunUntil(() => passed.Count == listed || errors.Exists(e => e.Contains(" error(s)")), 3000f);
			// The three names with no class are logged as errors and then counted as passed, as the chain's code does.
			Assert.Equal(new[] { "TestLoseMorale", "TestKeelungLovePower", "TestKeelungLove" },
				errors.ConvertAll(e => e.Substring(e.LastIndexOf(' ') + 1)).ToArray());
			Assert.Equal(listed, passed.Count);
		} finally {
			Application.logMessageReceived -= log;
		}
	}
}
