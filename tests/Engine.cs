using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one world per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives each test a clean world: every object destroyed, time at zero and its own data folder.
/// </summary>
public abstract class EngineTest : IDisposable
{
	protected readonly string dataFolder;

	protected EngineTest() {
		EngineLoop.Reset();
		dataFolder = Path.Combine(Path.GetTempPath(), "nomads-test-" + Guid.NewGuid().ToString("N"));
		EngineSettings.DataFolder = dataFolder;
	}

	public void Dispose() {
		EngineLoop.Reset();
		if (Directory.Exists(dataFolder)) Directory.Delete(dataFolder, true);
	}
}
