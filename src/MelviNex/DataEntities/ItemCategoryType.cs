/*
 * Abstract base for item subcategories such as armour and weapon categories. It holds a display
 * name, an item icon and the slots items of the category may use.
 */
using System;
using System.Collections.Generic;
using Core.Data.Annotations;
using Core.Data.Entities;
using JsonFx.Json;
using MelviNex.DataEntities.Icons;

namespace MelviNex.DataEntities
{
	[Serializable]
	[DisplayName("Item Categories")]
	[JsonPolymorphic]
	public abstract class ItemCategoryType : RootEntity
	{
		[DisplayName("Display Name")]
		public string displayName;

        /// <summary>
        /// Initialised to an empty reference so the field itself is never null on a new category.
        /// </summary>
        [DisplayName("Icon")]
        public EntityRef<ItemIconType> icon = new EntityRef<ItemIconType>();

		[DisplayName("Slots")]
		public List<EntityRef<ItemSlotType>> slots = new List<EntityRef<ItemSlotType>>();

		public override string ToString()
		{
			// Null or empty display names fall back to the entity id, so editor lists always show
			// something.
			if (string.IsNullOrEmpty(displayName))
				return entityId;

			return displayName;
		}
	}
}
