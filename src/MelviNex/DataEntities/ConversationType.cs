/*
 * Defines a dialogue entity with three speaker slots and a list of lines. Each line names its slot
 * through the SpeakerColumn enum. Item.ToString(parent) resolves that slot through the parent's
 * GetSpeaker and localises both the speaker name and the line text for display.
 */
using Core;
using Core.Data.Annotations;
using Core.Data.Entities;
using System.Collections.Generic;

namespace MelviNex.DataEntities
{
    [System.Serializable]
    [DisplayName("Conversations")]
    public class ConversationType : RootEntity
    {
        [DisplayName("Speaker 1")]
        public EntityRef<SpeakerType> speaker1;

        [DisplayName("Speaker 2")]
        public EntityRef<SpeakerType> speaker2;

        [DisplayName("Speaker 3")]
        public EntityRef<SpeakerType> speaker3;

        [DisplayName("Items")]
        public List<Item> items;

        #region Object Overrides

        public override string ToString()
        {
            return string.Format("{0}", this.entityId);
        }

        #endregion
        #region Embedded classes

        /// <summary>
        /// Converts the chosen EntityRef to SpeakerType with a cast. Any enum value outside the
        /// three cases gives null.
        /// </summary>
        public SpeakerType GetSpeaker(SpeakerColumn column)
        {
            switch (column)
            {
                case SpeakerColumn.Speaker1:
                    return (SpeakerType)speaker1;
                case SpeakerColumn.Speaker2:
                    return (SpeakerType)speaker2;
                case SpeakerColumn.Speaker3:
                    return (SpeakerType)speaker3;
            }

            return null;
        }

        public enum SpeakerColumn
        {
            Speaker1,
            Speaker2,
            Speaker3
        }

        public class Item : IChildEntity, IEntityContainer
        {
            [DisplayName("Speaker")]
            public SpeakerColumn speaker;

            [DisplayName("Value")]
            public EntityRef<StringType> value;

            #region Operations

            /// <summary>
            /// With a ConversationType parent this yields Speaker: "text", with "NULL" in place of
            /// a missing speaker. Any other parent falls back to the plain ToString.
            /// </summary>
            public string ToString(object parent)
            {
                if (parent is ConversationType)
                {
                    var conv = parent as ConversationType;
                    var speakerType = conv.GetSpeaker(speaker);

                    return string.Format("{0}: \"{1}\"",
                                         (speakerType == null)?"NULL":Service.GetLocalisedString(speakerType.name),
                                         Service.GetLocalisedString(value.ToString()));
                }

                return ToString();
            }

            #endregion
        }

        #endregion
    }
}
