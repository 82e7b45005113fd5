using Core.Remoting;
using System;
using System.Collections.Generic;
using MelviNex.GameState.Entities;

namespace MelviNex.Services.Remoting.Results.Profile
{
	/// <summary>
	/// Result of profile registration
	/// </summary>
	public class RegisterProfileResult : BaseResult
	{
		/// <summary>
		/// Result of profile registration
		/// </summary>
		public RegisterProfileResult()
		{
		}
		
		/// <summary>
		/// Private token to the profile.  Needed to perform profile saves.
		/// Note - if server is not available this will be Guid.empty
		/// </summary>
		public Guid PrivateToken {get;set;}
		
		/// <summary>
		/// Public token for the profile.  Other players with this puclic token can obtain a
		/// read only copy of this profile.
		/// </summary>
		public Guid PublicToken {get;set;}
		
		/// <summary>
		/// Unique Id assigned to the profile by the profile server.
		/// </summary>
		public Guid ProfileId {get;set;}
		
		/// <summary>
		/// Whether the profile server is available
		/// </summary>
		public bool ServerProfileAvailable{get;set;}
		
		/// <summary>
		/// List of friends
		/// </summary>
		public List<FriendData> friends;
		
		/// <summary>
		/// Fackebook id of the profile owner, for the purposes of debug mapping.
		/// </summary>
		public string FacebookId {get;set;}
		
		/// <summary>
		/// First name of the profile owner, for the purposes of debug mapping.
		/// </summary>
		public string FirstName {get;set;}
		
		/// <summary>
		/// Last name of the profile owner, for the purposes of debug mapping.
		/// </summary>
		public string LastName {get;set;}
	}
}
