/*
 * Speaker record that pairs a string-table name reference with a portrait icon reference. When
 * shown as a string, it gives its own entity id.
 */
using Core.Data.Annotations;
using Core.Data.Entities;
using System;
using System.Xml.Serialization;

namespace MelviNex.DataEntities
{
	[Serializable]
	[DisplayName("Speakers")]
	public class SpeakerType : RootEntity 
	{
		[DisplayName("Name")]
		public EntityRef<StringType> name;
		[DisplayName("Portrait")]
		public EntityRef<IconType> portrait;
		
		public SpeakerType(){}

        public override string ToString()
        {
            return System.String.Format("{0}", entityId);
        }
    }
}
