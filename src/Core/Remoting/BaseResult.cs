using JsonFx.Json;

namespace Core.Remoting
{
	/// <summary>
	/// Base of every server reply. The reply is the result object itself; a reply that failed
	/// carries the error's name under "errorCode".
	/// </summary>
	public class BaseResult
	{
		public BaseResult()
		{
		}

		[JsonName("errorCode")]
		public string ErrorCode { get; set; }
	}
}
