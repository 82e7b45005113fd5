/*
 * Remote social service. PostToTimeline publishes a completed quest chain or quest through the
 * Facebook Graph client, using a server URL built from the entity id and the locale language. The
 * entry is marked as posted only in the success callback. RefreshFriendList sends the current
 * profile's comma-joined Facebook friend ids with the user's credentials, and the JSON reply is
 * routed to the success or error callback. RefreshFriendProfiles starts one asynchronous request
 * per friend against the profile store and merges each parsed reply into the profile as it
 * arrives.
 */
using System;
using MelviNex.GameState.Entities;
using Core.Services;
using Core.Types;
using Core.Remoting;
using MelviNex.Services.Remoting.Results.Social;
using System.Collections.Generic;
using Core.Helpers;
using MelviNex.DataEntities;
using Core;

namespace MelviNex.Services.Remoting
{
	public class SocialService : RemoteService, ISocialService
	{
		/// <summary>
		/// Default constructor
		/// </summary>
		public SocialService() : base()
		{
		}
		
		#region REST Service Methods
				
		/// <summary>
		/// The profile store url, formatted with a friend's public token
		/// </summary>
		private string PublicProfileUrlFormat {
			get {
				// Used as a string.Format pattern, with the friend's public token as argument {0}.
				return GameProperties.Instance.server.profileStoreUrl;
			}
		}
		
		/// <summary>
		/// Escape a string
		/// </summary>
		/// <param name="value"></param>
		/// <value></value>
		private static string Escape(string value) {
			// Only spaces are encoded: "a b" becomes "a%20b", and every other character passes
			// through unchanged.
			return value.Replace(" ", "%20");
		}
		#endregion

		#region ISocialService implementation
		public void PostToTimeline(QuestChainData questChain)
		{
			// Do nothing if facebook is not logged in
			if (Env.FacebookClient.isLoggedIn() == false)
				return;

			// Builds ServerUrl + "fb/quest/" + id + "/" + language.
			string questUrl = ServerUrl + "fb/quest/"+ Escape(questChain.questChain.entityId) + "/"+ Env.Locale.Language;

			Dictionary<string, object> options = new Dictionary<string, object>();
			options["quest"] = questUrl;

			Env.FacebookClient.graphRequest("me/heroescall:complete", "POST", options, delegate(object response) {
				// The error callback is null, so a failed post leaves the flag false and the post
				// can be tried again later.
				questChain.postedToFacebook = true;
			}, null);
		}
		
		public void PostToTimeline (QuestData quest)
		{
			// Do nothing if facebook is not logged in
			if (Env.FacebookClient.isLoggedIn() == false)
				return;

			// Same as the quest-chain post, but with the summons path and option key.
			string questUrl = ServerUrl + "fb/summons/" + Escape(quest.quest.entityId) + "/" + Env.Locale.Language;

			Dictionary<string, object> options = new Dictionary<string, object>();
			options["summons"] = questUrl;
			Env.FacebookClient.graphRequest("me/heroescall:complete", "POST", options, delegate(object response) {
				quest.postedToFacebook = true;
			}, null);
		}
		
		/// <summary>
		/// Refresh the list of friends
		/// </summary>
		/// <param name="profileId">Profile id of the current user</param>
		/// <param name="privateToken">Private token of the current user</param>
		/// <param name="dataSetVersion">Dataset version</param>
		/// <param name="facebookToken">Facebook token of the current user</param>
		/// <param name="callback">Callback for success</param>
		/// <param name="errorCallback">Callback for failure</param>
		public void RefreshFriendList (
			Guid profileId, 
			Guid privateToken,
			int dataSetVersion,
			String facebookToken,
			Action<Response<RefreshFriendsResult>> callback,
			Action<WebServiceResponse> errorCallback
			)
		{
			// Create a string of friends, joined by ','
			string facebookList = string.Empty;
			foreach(FriendData friend in Service.Data.GameState.Profile.friends)
			{
				// Null friends are skipped; ids "1" and "2" give "1,2".
				if (friend == null)
					continue;
				if (String.IsNullOrEmpty(facebookList) == false)
					facebookList += ",";
				facebookList += friend.facebookId;
			}
			
			Dictionary<string, object> arguments = new Dictionary<string, object>();
			arguments["profileId"]         = profileId;
			arguments["privateToken"]      = privateToken;
			arguments["dataSetVersion"]    = dataSetVersion;
			arguments["facebookToken"]     = facebookToken;
			arguments["facebookFriendList"]= facebookList;
			
			RequestAsync((WebServiceResponse jsonResponse, string jsonContent) => 
			{
					// ReadJson decides whether callback or errorCallback receives the parsed
					// result.
					ReadJson(jsonResponse, jsonContent, callback, errorCallback);						 
			}
			,
			ServerUrl + "social/refreshfriends", arguments);
			
		}
		
		public void RefreshFriendProfiles ()
		{
			Env.Logger.LogInfo("Starting friend refreshing (async)");
			if(Service.Data.GameState.Profile.friends != null)
			{
				foreach (FriendData friend in Service.Data.GameState.Profile.friends)
				{	
					// A per-iteration copy, so each callback logs and formats with its own friend
					// rather than a shared loop variable.
					FriendData closureFriend = friend;
					Env.Logger.LogInfo("Starting requesting for friend " + closureFriend.profileId);
					RequestAsyncBytes( (WebServiceResponse response, byte[] content) =>
					{
						Env.Logger.LogInfo("Finshed request for friend " + closureFriend.profileId);
						// Only an ok response is parsed. A parse failure is logged and the friend
						// is left unchanged.
						if(response == WebServiceResponse.ok)
						{
							try
							{
								FriendData newFriend = Core.Helpers.Data.DeserialiseJson<FriendData>(content);

								// Replies can arrive in any order; each one updates only the
								// friend it describes.
								Service.Data.GameState.Profile.UpdateFriend(newFriend);

								Env.Logger.Log("Updated friend info for Profile ID " + newFriend.profileId);
							}
							catch (Exception e)
							{
								Env.Logger.LogError("Failed to parse public profile response for ProfileId " + closureFriend.profileId + " - " + e);
							}
						}
						else
						{
							Env.Logger.LogWarning("Could not connect to the server to update friend " + closureFriend.profileId);
						}
					},
					string.Format(PublicProfileUrlFormat, closureFriend.publicToken));
				}
			}
				// Logged once the requests are issued, before any of them completes.
				Env.Logger.LogInfo("Friend update requests started");
		}
		#endregion
	}
}
