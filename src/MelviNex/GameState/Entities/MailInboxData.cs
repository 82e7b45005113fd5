using System;
using System.Collections.Generic;
using System.Linq;
using Core.Data;
using Core.Data.Entities;
using JsonFx.Json;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Modifiers;
using MelviNex.GameState;
using MelviNex.GameState.Entities.Messages;

namespace MelviNex.GameState.Entities {
    /// <summary>
    /// Mail held for one friend profile.
    /// </summary>
    public class MailInboxData : IEntityContainer, Core.Data.StateManager.IMaintainable {
        public Guid                 friendProfileId;
        public List<MailData>       mail = new List<MailData>();
        
        //------------
        // don't NEED to null out the entity ref;
        // marking to be removed is sufficient if
        // we validate it before saving
        public bool PerformMaintenance() {
            // A null list after loading is replaced so the removal below has something to run on.
            if ( mail == null )
                mail = new List<MailData>();
            // Mails failing their own check are dropped. The inbox itself always stays valid.
            var removed = mail.RemoveAll( e => !e.PerformMaintenance() );
            if( removed > 0 ) {
                Core.Env.Logger.LogWarning( "Removed " + removed + " invalid mails from " + friendProfileId );
            }
            return true;
        }
    }
}
