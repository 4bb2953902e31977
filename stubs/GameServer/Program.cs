// The game's server stand-in: the console program. Serves on 127.0.0.1 until Ctrl+C or SIGTERM.
//   dotnet run --project stubs/GameServer -- --port 8080 [--version 1.1.0] [--force-update] [--starting-coins 500] [--news news.json]
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int port = 8080;
			GameServerOptions options = new GameServerOptions { LogRequests = true };
			for (int i = 0; i < args.Length; i++) {
				string next = i + 1 < args.Length ? args[i + 1] : null;
				switch (args[i]) {
					case "--port":
						if (!int.TryParse(next, NumberStyles.None, CultureInfo.InvariantCulture, out port)) return Usage();
						i++;
						break;
					case "--version":
						if (string.IsNullOrEmpty(next)) return Usage();
						options.Version = next;
						i++;
						break;
					case "--force-update":
						options.ForceUpdate = true;
						break;
					case "--starting-coins":
						if (!int.TryParse(next, NumberStyles.None, CultureInfo.InvariantCulture, out options.StartingCoins)) return Usage();
						i++;
						break;
					case "--news":
						if (string.IsNullOrEmpty(next)) return Usage();
						try {
							options.News = Catalog.ReadNews(next);
						}
						catch (Exception e) {
							Console.Error.WriteLine("could not read the news file " + next + ": " + e.Message);
							return 2;
						}
						i++;
						break;
					default:
						return Usage();
				}
			}

			using (GameServerHost host = GameServerHost.Start(port, options))
			using (ManualResetEvent stop = new ManualResetEvent(false)) {
				Console.WriteLine("Game server stand-in on " + host.BaseUrl);
				Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
				using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); })) {
					stop.WaitOne();
				}
			}
			return 0;
		}

		static int Usage()
		{
			Console.Error.WriteLine("usage: GameServer [--port N] [--version X.Y.Z] [--force-update] [--starting-coins N] [--news FILE]");
			return 2;
		}
	}
}
