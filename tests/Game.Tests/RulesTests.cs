using System;
using Core;
using Core.Helpers;
using Xunit;

namespace Game.Tests
{
	// Rules that the jobs rest on: a stat's modifiers, and the timers of summons, identify and the shop.
	public class RulesTests
	{
		[Fact]
		public void ModifiableFloatStacksOffsetsAndMultipliersAndUndoesThem()
		{
			ModifiableFloat speed = 2.0f;
			speed.AddOffset(1.0f);
			speed.AddMultiplier(0.5f);
			speed.AddMultiplier(-0.25f);
			Assert.Equal(3.75f, (float)speed, 3);

			speed.AddBaseOverride(10.0f);
			Assert.Equal(13.75f, speed.Value, 3);

			speed.RemoveBaseOverride(10.0f);
			speed.RemoveMultiplier(0.5f);
			speed.RemoveOffset(1.0f);
			Assert.Equal(1.5f, speed.Value, 3);
		}

		[Fact]
		public void TaskTimersCountAgainstTheServerClock()
		{
			Boot.Start();
			DateTime start = Env.Clock.UtcNow.AddSeconds(-90.5);

			Assert.Equal(30, Tasks.timeRemaining(start, 120));
			Assert.False(Tasks.isReady(start, 120));
			Assert.Null(Tasks.timeRemaining(null, 120));
			Assert.False(Tasks.isReady(start, null));

			Env.Clock.CalculateServerOffset(DateTime.UtcNow.AddMinutes(1));
			Assert.Equal(0, Tasks.timeRemaining(start, 120));
			Assert.True(Tasks.isReady(start, 120));
		}
	}
}
