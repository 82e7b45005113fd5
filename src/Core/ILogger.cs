namespace Core
{	
	/// @class ILogger
	/// @brief Universal logger.
	public interface ILogger
	{
		/// <summary>
		/// The log levels rise from info to error.
		/// </summary>
		void LogInfo(object message);
		void Log(object message);
		void LogWarning(object message);
		void LogError(object message);		
	}	
}
