// Part of the game-server stand-in: the console start.
//   dotnet run --project stubs/GameServer -- <port> [seed file]
// Serves http://127.0.0.1:<port>/ until Ctrl+C (or the process is ended).
using System;
using System.Threading;

namespace NomadsServer
{
	static class Program
	{
		static int Main(string[] args) {
			int port;
			if (args.Length < 1 || args.Length > 2 || !int.TryParse(args[0], out port)) {
				Console.Error.WriteLine("usage: GameServer <port> [seed file]");
				return 2;
			}
			using (GameServer server = args.Length == 2 ? GameServer.Start(port, args[1]) : GameServer.Start(port)) {
				Console.WriteLine("Game server stand-in listening on " + server.BaseAddress);
				ManualResetEvent stop = new ManualResetEvent(false);
				Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
				stop.WaitOne();
			}
			return 0;
		}
	}
}
