// Stand-in for the game's server: starts GameServerStandIn on http://127.0.0.1:<port>/ and runs until killed.
// Settings as "--name value" arguments, else GAMESERVER_<NAME> environment variables (a lone first argument is the
// port): port (5080), data (data-set folder), data-set-version (1), client-version (1.0-Android), checksum (the data
// folder's; "none" reports none), trusted (false), mailbox-limit (0, none), store (JSON file, none).
using System;
using System.Collections.Generic;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			var options = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i].StartsWith("--") && i + 1 < args.Length)
				{
					options[args[i].Substring(2)] = args[++i];
				}
				else if (i == 0)
				{
					options["port"] = args[i];
				}
			}
			Func<string, string> setting = name =>
			{
				string value;
				return options.TryGetValue(name, out value) ? value : Environment.GetEnvironmentVariable("GAMESERVER_" + name.ToUpperInvariant().Replace('-', '_'));
			};

			var server = new GameServerStandIn { Log = Console.Out };
			server.DataFolder = setting("data");
			server.StoreFile = setting("store");
			if (setting("data-set-version") != null)
			{
				server.DataSetVersion = int.Parse(setting("data-set-version"));
			}
			if (setting("client-version") != null)
			{
				server.ClientVersion = setting("client-version");
			}
			if (setting("checksum") != null)
			{
				server.DataSetChecksum = setting("checksum") == "none" ? null : setting("checksum");
			}
			if (setting("trusted") != null)
			{
				server.IsTrusted = bool.Parse(setting("trusted"));
			}
			if (setting("mailbox-limit") != null)
			{
				server.MailboxLimit = int.Parse(setting("mailbox-limit"));
			}
			string port = setting("port") ?? "5080";
			server.Start("http://127.0.0.1:" + port + "/");
			Console.WriteLine("Game server stand-in on " + server.Url + " (data set version " + server.DataSetVersion + ", client version " + server.ClientVersion + ", checksum " + (server.DataSetChecksum ?? "none") + ")");
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}
	}
}
