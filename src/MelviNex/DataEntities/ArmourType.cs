/*
 * Defines an armour item. It links to an armour subcategory, holds an armour value, and turns
 * itself into runtime ArmourData items.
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
	[DisplayName("Armour")]
	public class ArmourType : ItemType
	{
		[DisplayName("Subcategory")]
		public EntityRef<ArmourCategoryType> armourCategory;

		[DisplayName("Armour Value")]
		public int armourValue;

		/// <summary>
		/// Returns the armour subcategory as the generic item category, which relies on EntityRef
		/// converting to the entity it refers to.
		/// </summary>
		public override ItemCategoryType itemCategory
		{
			get { return armourCategory; }
		}

		/// <summary>
		/// Passes this definition into the new ArmourData, so each built item points back to the
		/// armour type it came from.
		/// </summary>
		public override ItemData BuildItem(string name, RarityType rarity, IEnumerable<EntityRef<AttributeType>> attributes)
		{
			return new ArmourData(this, name, rarity, attributes);
		}
	}
}
