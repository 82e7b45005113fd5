/*
 * Abstract base for messages, marked with JsonFx's polymorphic attribute, each with an id and a
 * send time serialized as UTC ticks.
 */
using System;
using JsonFx.Json;

namespace MelviNex.GameState.Entities.Messages {
    [JsonPolymorphic()]
    public abstract class MessageData {
        public Guid     Id { get; set; }
        public long     SendTicksUTCTicks { get; set; }
        [JsonIgnore]
        public DateTime SendDateUTC { 
            get { return new DateTime( SendTicksUTCTicks, DateTimeKind.Utc ); }
            set { this.SendTicksUTCTicks = value.Ticks; }
        }
    }
}
