// Stand-in for the game's server: what it keeps for one profile (tokens, the uploaded profiles,
// friends, and the mail and messages waiting for the next status check or fetch).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public class ServerProfile
	{
		public Guid ProfileId { get; set; }
		public Guid PrivateToken { get; set; }
		public Guid PublicToken { get; set; }

		/// <summary>
		/// Time of the last accepted save; null until the first save.
		/// </summary>
		public DateTime? LastSaveUtc { get; set; }
		public int SaveCount { get; set; }

		/// <summary>
		/// The bytes as uploaded by saveprofile (gzip-compressed JSON), handed back unchanged.
		/// </summary>
		public byte[] PublicProfile { get; set; }
		public byte[] PrivateProfile { get; set; }

		public int DataSetVersion { get; set; }

		public List<Guid> Friends { get; set; } = new List<Guid>();

		/// <summary>
		/// Messages waiting for delivery, each a JSON object with its "__type".
		/// </summary>
		public List<string> Messages { get; set; } = new List<string>();
		public List<ServerMail> Mail { get; set; } = new List<ServerMail>();

		/// <summary>
		/// How often the private profile was downloaded.
		/// </summary>
		public int PrivateDownloads { get; set; }
	}

	public class ServerMail
	{
		public Guid FromProfileId { get; set; }
		public long SendTicksUTC { get; set; }

		/// <summary>
		/// The attached item as JSON (the uploaded bytes, unzipped).
		/// </summary>
		public string Attachment { get; set; }
	}
}
