/*
 * Abstract base for arena reward data, with a localized name and icon for each reward; it is
 * marked JsonPolymorphic so serialized rewards keep their concrete subclass.
 */
using Core.Data.Entities;
using Core.Data.Annotations;

namespace MelviNex.DataEntities {
	[JsonFx.Json.JsonPolymorphic]
	[DisplayName("Arena Rewards")]
	public abstract class ArenaRewardType : RootEntity {
		[DisplayName("Name")]
		public EntityRef<StringType> name;
		[DisplayName("Icon")]
		public EntityRef<IconType>   icon;
	}
}
