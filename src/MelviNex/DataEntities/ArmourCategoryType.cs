/*
 * Item category for armour that adds the equipment slot it fills and a float coverage value.
 */
using System;
using Core.Data.Annotations;
using MelviNex.DataEntities.Icons;

namespace MelviNex.DataEntities
{
	[Serializable]
	[DisplayName("Armour Categories")]
	public class ArmourCategoryType : ItemCategoryType
	{
		[DisplayName("Slot")]
		public ArmourSlot slot;

		[DisplayName("Coverage")]
		public float coverage;
	}
}
