/*
 * Exception thrown by JsonProvider when a fetch fails, with the underlying error kept as
 * InnerException; it adds nothing beyond the standard constructors.
 */
namespace Core.Data.Database
{
	using System;

	[Serializable]
	public class RefreshFailedException : Exception
	{
		#region Constructors and Destructors

		public RefreshFailedException()
		{
		}

		public RefreshFailedException(String message)
			: base(message)
		{
		}

		public RefreshFailedException(String message, Exception innerException)
			: base(message, innerException)
		{
		}

		#endregion
	}
}
