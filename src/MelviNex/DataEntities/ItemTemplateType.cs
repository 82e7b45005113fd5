/*
 * Abstract preset for a specific item. Each subclass names its underlying item type and builds a
 * ready item carrying the template's name, icon, gold value, rarity and attributes. Preload is an
 * optional hook that does nothing by default.
 */
using System;
using System.Collections.Generic;
using Core.Data.Annotations;
using Core.Data.Entities;
using MelviNex.GameState.Entities;
using JsonFx.Json;

namespace MelviNex.DataEntities
{
	[Serializable]
	[DisplayName("Item Templates")]
	[JsonPolymorphic]
	public abstract class ItemTemplateType : RootEntity
	{
		[DisplayName("Name")]
		public EntityRef<StringType> name;

		[DisplayName("Icon")]
		public EntityRef<IconType> icon;

		[DisplayName("Gold Value")]
		public int goldValue;

		[DisplayName("Purchasable")]
		public bool purchasable;

		[DisplayName("Rarity")]
		public EntityRef<RarityType> rarity;

		[DisplayName("Attributes")]
		public List<EntityRef<AttributeType>> attributes = new List<EntityRef<AttributeType>>();

		public abstract ItemType itemType { get; }

		public override string ToString()
		{
			// Produces text such as "abc  L_3" from the item type's level, or "L_null" when no
			// item type is set.
			return entityId + "  L_" + ((itemType != null) ? itemType.level.ToString() : "null");
		}

		public abstract ItemData BuildItem();

		public virtual void Preload() { }
	}
}
