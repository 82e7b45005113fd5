/*
 * A template that builds finished armour items from a referenced ArmourType.
 */
using System;
using Core;
using Core.Data.Annotations;
using Core.Data.Entities;
using MelviNex.GameState.Entities;

namespace MelviNex.DataEntities.ItemTemplates
{
	[Serializable]
	[DisplayName("Armour Templates")]
	public class ArmourTemplateType : ItemTemplateType
	{
		[DisplayName("Armour")]
		public EntityRef<ArmourType> armourType;

		public override ItemType itemType
		{
			get { return armourType; }
		}

		/// <summary>
		/// The template's own icon and gold value override what the item would otherwise carry, and
		/// builtFromTemplate marks where the item came from.
		/// </summary>
		public override ItemData BuildItem()
		{
			var item = new ArmourData(armourType, Service.GetLocalisedString(name), rarity, attributes)
						{
							icon = icon,
							goldValue = goldValue,
							builtFromTemplate = true
						};

			// Identify runs before returning, so items built from a template are always handed out
			// already identified.
			item.Identify();
			return item;
		}
	}
}
