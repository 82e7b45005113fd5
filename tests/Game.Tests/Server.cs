using System;
using System.IO;
using Core;
using GameServer;
using MelviNex.DataEntities;
using MelviNex.GameState;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The game's server stand-in on a free loopback port, serving a copy of the data set with its own address, so a
	// device that has taken the data-set update talks to it.
	public abstract class ServerTestBase : IDisposable
	{
		protected readonly GameServerStandIn server = new GameServerStandIn();

		protected ServerTestBase()
		{
			string prefix = GameServerStandIn.FreeLoopbackPrefix();
			server.DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(server.DataFolder);
			foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "data")))
				File.WriteAllText(Path.Combine(server.DataFolder, Path.GetFileName(file)), File.ReadAllText(file).Replace("http://127.0.0.1:5080/", prefix));
			server.Start(prefix);
		}

		public void Dispose()
		{
			Engine.RethrowExceptions = false;
			server.Stop();
		}

		protected static GameStateManager Game { get { return Service.Data.GameState; } }

		protected ServerProfile OnServer { get { return server.GetProfile(Game.ProfileId); } }

		// Starts a device on the baked data set, points it at the server and starts it again: that start takes the
		// server's data set.
		protected string Device(string root = null)
		{
			root = Boot.Start(root);
			MelviNexDataSet.SetServerUrl(server.Url);
			Boot.Start(root);
			Assert.True(Program.RunUntil(() => Game.hasVerifiedProfile && !Game.CommitInProgress, 10));
			return root;
		}

		protected string Check()
		{
			string result = null;
			bool ended = false;
			GameStateManager.OnProfileCheckCompleteHandler done = (error, updated) => { result = error; ended = true; };
			Game.OnProfileCheckComplete += done;
			Game.PerformProfileCheck(true, null);
			Assert.True(Program.RunUntil(() => ended && !Game.CommitInProgress && !Game.LoadInProgress, 10));
			Game.OnProfileCheckComplete -= done;
			return result;
		}

		protected void Commit(CommitPolicyType policy)
		{
			bool done = false;
			Game.Commit(policy, () => done = true);
			Assert.True(Program.RunUntil(() => done && !Game.CommitInProgress, 10));
		}
	}
}
