using System;

using Core;

/// <summary>
/// Device clock moved by the offset to the server's clock, once the server time is known.
/// </summary>
public class CoreClock : IClock {
	private TimeSpan serverOffset = TimeSpan.Zero;
	
	#region IClock implementation
	public DateTime Now {
		get { return DateTime.Now + serverOffset; }
	}
	
	public DateTime UtcNow {
		get { return DateTime.UtcNow + serverOffset; }
	}
	
	public void CalculateServerOffset (DateTime serverTimeUTC) {
		serverOffset = serverTimeUTC - DateTime.UtcNow;
	}
	#endregion
}
