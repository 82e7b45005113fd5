/*
 * Stores one mail from another profile, with an item attachment, a new flag and a send time kept
 * as UTC ticks. The ticks property is the serialized form, while the DateTime wrapper is
 * JSON-ignored and converts in both directions. Maintenance fails when the attachment is missing
 * or fails its own checks.
 */
using System;
using Core.Data;
using Core.Data.Entities;
using JsonFx.Json;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Modifiers;
using MelviNex.GameState;
using MelviNex.GameState.Entities.Messages;

namespace MelviNex.GameState.Entities {
    [Serializable]
    public class MailData : IEntityContainer, Core.Data.StateManager.IMaintainable {
        public Guid             fromProfileId;
        public ItemData         attachment;
        public bool isNew;

        public long sendTicksUTC { get; set; }
        [JsonIgnore]
        public DateTime sendDateUTC { 
            get { return new DateTime( sendTicksUTC, DateTimeKind.Utc ); }
            // Only Ticks are kept, so the incoming value's Kind is dropped and is always read back
            // as Utc.
            set { this.sendTicksUTC = value.Ticks; }
        }

        //------------
        // don't NEED to null out the entity ref;
        // marking to be removed is sufficient if
        // we validate it before saving
        public bool PerformMaintenance() {
            
            if( (attachment != null) && !attachment.PerformMaintenance() ) {
                Core.Env.Logger.LogWarning( "Mail attachment is no longer valid" );
                return false;
            }
            if ( attachment == null ) {
                Core.Env.Logger.LogWarning( "Mail does not have an attachment" );
                return false;
            }
            
            return true;
        }        
    }
}
