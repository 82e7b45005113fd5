/*
 * Exposes a result's mail inbox entries and its messages as two separate lists.
 */
using MelviNex.GameState.Entities;
using MelviNex.GameState.Entities.Messages;
using System.Collections.Generic;

namespace MelviNex.Services.Remoting.Results {
    public interface IMailContainer {
        List<MailInboxData> Mail { get; }
        List<MessageData> Messages { get; }   
    }
}
