/*
 * Attribute variant carrying a prefix string reference, grouped under Prefixes.
 */
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Attributes {
	[DisplayName("Prefixes")]
	public class PrefixAttributeType : AttributeType {
		[DisplayName("Prefix")]
		public EntityRef<StringType> prefix;
	}
}
