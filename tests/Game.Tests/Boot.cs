using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// Starts the game as the host does: the first scene, then frames until the title scene has started.
	// Each fresh install gets its own folder for the device's files; a root given again starts that device again.
	static class Boot
	{
		public static string Start(string root = null)
		{
			Engine.Reset();
			// A start is a new process: nothing is subscribed to the billing plug-in's static events.
			foreach (FieldInfo field in typeof(IABAndroidManager).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
				field.SetValue(null, null);
			Engine.Root = root ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
			TitleStart.Reset();
			Program.RegisterScenes();
			Application.LoadLevel("title_preload");
			Assert.True(Program.RunUntil(Program.TitleStarted, 60), "the title scene did not start");
			// A frame more, for what the scene made as it started (its TitleManager's singletons) to start too.
			Engine.Step(1f / 30f);
			return Engine.Root;
		}
	}
}
