using Core.Remoting;
using System.Collections.Generic;
using MelviNex.GameState.Entities;

namespace MelviNex.Services.Remoting.Results.Social
{
	/// <summary>
	/// Result of refreshing friends
	/// </summary>
	public class RefreshFriendsResult : BaseResult
	{
		/// <summary>
		/// Result of refreshing friends
		/// </summary>
		public RefreshFriendsResult()
		{
		}
		
		/// <summary>
		/// List of friends
		/// </summary>
		public List<FriendData> friends;
	}
}
