using System;

namespace Core
{
	/// @interface IClock
	/// @brief Provides the current local and UTC time.
	public interface IClock
	{
		// Gets the time from the server (if its set)
		DateTime Now{ get; }
		/// <summary>
		/// UtcNow is the server-corrected time in UTC.
		/// </summary>
		DateTime UtcNow{ get; }
		
		/// <summary>
		/// Works out the offset between the device clock and the server time given in UTC.
		/// </summary>
		void CalculateServerOffset (DateTime serverTimeUTC);
	}
}
