using System;

namespace Core
{
	/// @interface ICallbackDispatcher
	/// @brief Dispatches callbacks.
	public interface ICallbackDispatcher
	{
		/// <summary>
		/// Calls the delegate with the given arguments; their number and types must match its
		/// signature.
		/// </summary>
		void Dispatch(Delegate callback, params object[] args);
	}
}
