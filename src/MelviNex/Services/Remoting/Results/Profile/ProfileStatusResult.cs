/*
 * Profile status reply that reports the server's data set version, checksum, client version and
 * clock. It also implements IMailContainer for pending mail and messages, and IServerStatus
 * through hasServerSave. The JSON key isLinked is read into isLinkedToFacebook, and marketing
 * entries arrive as MarketingType objects.
 */
using System;
using System.Collections.Generic;
using Core.Remoting;
using JsonFx.Json;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;
using MelviNex.GameState.Entities.Messages;

namespace MelviNex.Services.Remoting.Results.Profile
{
	public class ProfileStatusResult : BaseResult, IMailContainer, IServerStatus
	{
		public ProfileStatusResult()
		{
		}

		[JsonName("dataSetVersion")]
		public int DataSetVersion { get; set; }

		[JsonName("clientVersion")]
		public string ClientVersion { get; set; }

		[JsonName("dataSetChecksum")]
		public string DataSetChecksum { get; set; }

		[JsonName("serverTimeUTC")]
		public DateTime ServerTimeUTC { get; set; }

		[JsonName("lastProfileSave")]
		public DateTime LastProfileSaveUTC { get; set; }

		#region IMailContainer implementation

		[JsonName("mail")]
		public List<MailInboxData> Mail { get; set; }

		[JsonName("messages")]
		public List<MessageData> Messages { get; set; }

		#endregion

		[JsonName("marketing")]
		public List<MarketingType> Marketing { get; set; }

		[JsonName("isLinked")]
		public bool isLinkedToFacebook { get; set; }

		[JsonName("isTrusted")]
		public bool isTrusted { get; set; }

		#region IServerStatus implementation

		/// <summary>
		/// True unless lastProfileSave was left at DateTime.MinValue, the default when the server
		/// sent no save time.
		/// </summary>
		public bool hasServerSave
		{
			get
			{
				return LastProfileSaveUTC != DateTime.MinValue;
			}
		}
		#endregion
	}
}
