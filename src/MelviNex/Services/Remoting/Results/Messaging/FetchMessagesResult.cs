/*
 * Reply holding fetched messages and a remainingMessage count, mapped by field name since no
 * JsonName attributes are given.
 */
using System.Collections.Generic;
using Core.Remoting;
using MelviNex.GameState.Entities.Messages;
using JsonFx.Json;

namespace MelviNex.Services.Remoting.Results.Messaging
{
	public class FetchMessagesResult : BaseResult
	{
		public int remainingMessage;
		/// <summary>
		/// Starts as an empty list rather than null.
		/// </summary>
		public List<MessageData> messages = new List<MessageData>();
	}
}
