/*
 * Message carrying only the profile id of the friend being removed.
 */
using System;
using MelviNex.GameState.Entities;

namespace MelviNex.GameState.Entities.Messages {
    public class RemoveFriendMessage : MessageData {                
        public Guid         friendProfileId;
    }
}
