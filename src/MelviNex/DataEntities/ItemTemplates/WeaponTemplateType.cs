/*
 * A template that builds finished weapon items from a referenced WeaponType.
 */
using System;
using Core;
using Core.Data.Annotations;
using Core.Data.Entities;
using MelviNex.GameState.Entities;
using JsonFx.Json;

namespace MelviNex.DataEntities.ItemTemplates
{
	[Serializable]
	[DisplayName("Weapon Templates")]
	public class WeaponTemplateType : ItemTemplateType
	{
		[DisplayName("Weapon")]
		public EntityRef<WeaponType> weaponType;

		public override ItemType itemType
		{
			get { return weaponType; }
		}

		/// <summary>
		/// The name is localised from the template's string reference before building, and the
		/// template's icon and gold value are copied onto the item.
		/// </summary>
		public override ItemData BuildItem()
		{
			var item = new WeaponData(weaponType, Service.GetLocalisedString(name), rarity, attributes)
						{
							icon = icon,
							goldValue = goldValue,
							builtFromTemplate = true
						};

			// The item is identified before it is returned, matching the armour template.
			item.Identify();
			return item;
		}
	}
}
