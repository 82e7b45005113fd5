using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// Starts the game as the host does: the first scene, then frames until the title scene has started.
	// Each fresh install gets its own folder for the device's files.
	static class Boot
	{
		public static void Start(bool freshInstall = true)
		{
			Engine.Reset();
			if (freshInstall)
				Engine.Root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			TitleStart.Reset();
			Program.RegisterScenes();
			Application.LoadLevel("title_preload");
			Assert.True(Program.RunUntil(Program.TitleStarted, 60), "the title scene did not start");
		}
	}
}
