/*
 * Mail send reply that adds no fields to BaseResult.
 */
using Core.Remoting;
using JsonFx.Json;

namespace MelviNex.Services.Remoting.Results.Messaging
{
	public class SendMailResult : BaseResult
	{
		public SendMailResult()
		{
		}

	}
}
