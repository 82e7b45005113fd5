/*
 * Profile load reply with ids, tokens, blob URLs and the last save time.
 */
using System;
using Core.Remoting;
using JsonFx.Json;

namespace MelviNex.Services.Remoting.Results.Profile
{
	public class LoadProfileResult : BaseResult
	{
		public LoadProfileResult()
		{
		}

		[JsonName("dataSetVersion")]
		public int DataSetVersion { get; set; }

		[JsonName("profileId")]
		public Guid ProfileId { get; set; }

		[JsonName("privateToken")]
		public Guid PrivateToken { get; set; }

		[JsonName("publicToken")]
		public Guid PublicToken { get; set; }

		[JsonName("privateProfileUrl")]
		public string PrivateProfileUrl { get; set; }

		[JsonName("publicProfileUrl")]
		public string PublicProfileUrl { get; set; }

		[JsonName("profileSaveAt")]
		public DateTime ProfileSaveUTC { get; set; }

		/// <summary>
		/// True when profileSaveAt held a real time; an unset DateTime equals DateTime.MinValue and
		/// counts as no save.
		/// </summary>
		public bool HasSave
		{
			get
			{
				return ProfileSaveUTC != DateTime.MinValue;
			}
		} 
	}
}
