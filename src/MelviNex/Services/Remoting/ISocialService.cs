/*
 * Refreshes the Facebook friend list, posts quests or quest chains to a timeline, and refreshes
 * friend profiles; only the friend-list call reports back through callbacks.
 */
using Core.Remoting;

using MelviNex.Services.Remoting.Results.Social;
using MelviNex.GameState.Entities;

using System;

namespace MelviNex.Services.Remoting
{
    public interface ISocialService
    {
        void RefreshFriendList(Guid profileId, Guid privateToken, int dataSetVersion, String facebookToken, Action<Response<RefreshFriendsResult>> callback, Action<Core.Services.WebServiceResponse> errorCallback);

        void PostToTimeline(QuestChainData questChain);

        void PostToTimeline(QuestData quest);
        
        void RefreshFriendProfiles();
    }
}
