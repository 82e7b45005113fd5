using System.Collections.Generic;
using System.Linq;
using Core;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;
using UnityEngine;

/// <summary>
/// The tavern: the friends list and the friend invite. Opening it lists the friends and fetches
/// the mail they sent.
/// </summary>
public class TavernMenu : MonoBehaviour
{
	[SerializeField] private FriendList m_friendList;

	private void OnEnable()
	{
		m_friendList.Populate();
		Service.Data.MailService.FetchMail();
	}

	/// <summary>
	/// Invites Facebook friends to play, signing in first when needed. Friends already playing or
	/// already invited are not offered; the invited ones are kept in the profile, so the social
	/// artifact unlocks when one of them starts playing.
	/// </summary>
	public static void DoFriendInvite()
	{
		IFacebookClient facebook = Env.FacebookClient;
		if (!facebook.isLoggedIn())
		{
			facebook.login(DoFriendInvite, error => Env.Logger.LogWarning("Facebook login failed: " + error));
			return;
		}

		PlayerProfile profile = Service.Data.GameState.Profile;
		List<string> ignoreList = profile.friends.Select(f => f.facebookId)
			.Concat(profile.invitedFriends.Select(f => f.facebookId))
			.Where(id => !string.IsNullOrEmpty(id)).ToList();

		facebook.onFacebookInviteSuccess -= OnFriendInviteSuccess;
		facebook.onFacebookInviteSuccess += OnFriendInviteSuccess;
		facebook.inviteFriends(Service.GetLocalisedString("ARTIFACT_SOCIAL_DESC"), ignoreList);
	}

	private static void OnFriendInviteSuccess(List<string> a_ids)
	{
		Env.FacebookClient.onFacebookInviteSuccess -= OnFriendInviteSuccess;

		PlayerProfile profile = Service.Data.GameState.Profile;
		foreach (string id in a_ids)
		{
			profile.invitedFriends.Add(new PlayerProfile.FriendInviteData { facebookId = id, inviteDateUTC = Env.Clock.UtcNow });
		}
		Service.Data.GameState.Commit(CommitPolicyType.Immediate);
	}
}
