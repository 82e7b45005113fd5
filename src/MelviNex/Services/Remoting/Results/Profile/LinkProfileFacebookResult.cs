/*
 * Reply to a Facebook link request. JsonName attributes map short server keys onto properties,
 * such as fbId onto FacebookId. The mail and messages lists satisfy IMailContainer, so this reply
 * can feed the same mail handling as other replies. friends is a public field rather than a
 * property.
 */
using System.Collections.Generic;
using Core.Remoting;
using JsonFx.Json;
using MelviNex.GameState.Entities;
using MelviNex.GameState.Entities.Messages;

namespace MelviNex.Services.Remoting.Results.Profile
{
	public class LinkProfileFacebookResult : BaseResult, IMailContainer
	{
		public LinkProfileFacebookResult()
		{
		}

		[JsonName("fbId")]
		public string FacebookId { get; set; }

		[JsonName("fbFirstName")]
		public string FirstName { get; set; }

		[JsonName("fbLastName")]
		public string LastName { get; set; }

		[JsonName("friends")] 
		public List<FriendData> friends;

		[JsonName("isAlreadyLinked")]
		public bool isAlreadyLinked { get; set; }

		[JsonName("success")]
		public bool Success { get; set; }

		#region IMailContainer implementation

		[JsonName("mail")]
		public List<MailInboxData> Mail { get; set; }

		[JsonName("messages")]
		public List<MessageData> Messages { get; set; }
		
		#endregion
	}
}
