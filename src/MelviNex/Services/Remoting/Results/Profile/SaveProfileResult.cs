using Core;
using System;
using Core.Remoting;
using MelviNex.GameState.Entities;
using Core.Services;

namespace MelviNex.Services.Remoting.Results.Profile
{
	/// <summary>
	/// Returns the result of a Profile Save
	/// </summary>
	public class SaveProfileResult : BaseResult, IServerStatus
	{
		/// <summary>
		/// Returns the result of a Profile Save
		/// </summary>
		public SaveProfileResult() : base()
		{
		}
		
		/// <summary>
		/// Dataset version
		/// </summary>
		public int DataSetVersion {get;set;}
		
		/// <summary>
		/// Dataset checksum
		/// </summary>
		public string DataSetChecksum {get;set;}
		
		/// <summary>
		/// Client version
		/// </summary>
		public string ClientVersion {get;set;}
		
		/// <summary>
		/// Server save time
		/// </summary>
		public DateTime ProfileSaveUTC {get;set;}
	}
}
