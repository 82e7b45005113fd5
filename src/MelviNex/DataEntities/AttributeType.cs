/*
 * Abstract, polymorphically serialised base for item attributes with level, gold value, trash and
 * reserved flags, one modifier, description, category and the item categories it may appear on.
 */
using Core.Data.Annotations;
using Core.Data.Entities;
using JsonFx.Json;
using MelviNex.DataEntities;

namespace MelviNex.DataEntities {
	[JsonPolymorphic]
	[DisplayName("Attributes")]
	public abstract class AttributeType : RootEntity {
		[DisplayName("Level")]
		public int level;
		
		[DisplayName("Gold Value")]
		public int goldValue;
		
		[DisplayName("Is Trash")]
		public bool isTrash = false;
		
		[DisplayName("Is Reserved")]
		public bool isReserved = false;
		
		[DisplayName("Modifier"), DisplayWidth(300)]
		public ModifierType modifier;
		
		[DisplayName("Description")]
		public EntityRef<StringType> description;
		
		[DisplayName("Category")]
		public EntityRef<AttributeCategoryType> category;
		
		[DisplayName("Allowed Items")]
		public System.Collections.Generic.List<EntityRef<ItemCategoryType>> allowedItems = new System.Collections.Generic.List<EntityRef<ItemCategoryType>>();
		
		/// <summary>
		/// For example, an id of x at level 3 formats as "x (level 3): " followed by the modifier's
		/// own text.
		/// </summary>
		public override string ToString() { return string.Format("{0} (level {1}): {2}", entityId, level, modifier); }
	}
}
