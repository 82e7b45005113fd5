using System;

namespace Core.Helpers {
	/// <summary>
	/// Timers kept as a UTC start and a period in seconds, measured against Env.Clock.UtcNow.
	/// </summary>
	public static class Tasks {
		/// <summary>
		/// True once the period has passed since the start. False when there is no timer.
		/// </summary>
		public static bool isReady(DateTime? startUtc, int? periodSeconds) {
			return timeRemaining(startUtc, periodSeconds) == 0;
		}

		/// <summary>
		/// Whole seconds left, rounded up and never below 0; null when start or period is missing.
		/// Started at 10:00:00 with 120 seconds, at 10:01:30.5 it gives 30.
		/// </summary>
		public static int? timeRemaining(DateTime? startUtc, int? periodSeconds) {
			if(startUtc == null || periodSeconds == null) {
				return null;
			}
			double left = (startUtc.Value.AddSeconds(periodSeconds.Value) - Env.Clock.UtcNow).TotalSeconds;
			return left > 0 ? (int)System.Math.Ceiling(left) : 0;
		}
	}
}
