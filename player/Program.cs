// The start of the game: it does Unity's part. It builds a scene from the scene table, runs frames
// in simulated time, and reads commands from standard input, one a line:
//   show                         the active objects with their label texts and sprite names; [tap] marks what can be tapped
//   tap <name or path>           taps an object (a name, or a path of names from a root: "a/b/c";
//                                same-named siblings are name#1, name#2 as show lists them)
//   tap                          taps empty space
//   press <name or path>         holds a touch on an object for a second (a long press)
//   type <name or path> <text>   types text into an input field
//   wait <seconds>               runs that many seconds of simulated time
//   quit
// After each command it runs half a second. Arguments: [scene] (default "logo"), then any
// inspector values as Type.field=value (e.g. TestingChain.currentTestName=TestAbsorb).
using System;
using System.Collections.Generic;
using UnityEngine;

static class Program
{
	static int Main(string[] args) {
		string scene = "logo";
		List<string> inspector = new List<string>();
		foreach (string arg in args) {
			if (arg.Contains("=")) inspector.Add(arg);
			else scene = arg;
		}
		SceneTable.Register(inspector);
		if (!Scenes.Has(scene)) {
			Console.Error.WriteLine("No scene named \"" + scene + "\". Scenes: " + string.Join(", ", SceneTable.Names));
			return 1;
		}
		Scenes.Load(scene);
		EngineLoop.Run(1f);

		string line;
		while ((line = Console.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			if (line == "quit") break;
			Commands.Run(line);
			EngineLoop.Run(0.5f);
		}
		return 0;
	}
}
