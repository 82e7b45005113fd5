/*
 * Message carrying a friend's profile data and whether the account is new.
 */
using MelviNex.GameState.Entities;

namespace MelviNex.GameState.Entities.Messages {
    public class AddFriendMessage : MessageData {        
        public bool         isNewAccount;
        public FriendData   friendProfile;
    }
}
