/*
 * Attribute variant carrying a suffix string reference, grouped under Suffixes.
 */
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities.Attributes {
	[DisplayName("Suffixes")]
	public class SuffixAttributeType : AttributeType {
		[DisplayName("Suffix")]
		public EntityRef<StringType> suffix;
	}
}
