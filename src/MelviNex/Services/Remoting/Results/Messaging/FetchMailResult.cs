/*
 * Reply to a mail fetch, adding the inbox entries read from the JSON key "mail" to BaseResult.
 */
using System.Collections.Generic;
using Core.Remoting;
using JsonFx.Json;
using MelviNex.GameState.Entities;

namespace MelviNex.Services.Remoting.Results.Messaging
{
	public class FetchMailResult : BaseResult
	{
		public FetchMailResult()
		{
		}

		[JsonName("mail")]
		public List<MailInboxData> mail { get; set; }
	}
}
