/*
 * An equipment slot with a display name and the name of the node an item attaches to.
 */
using System;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities
{
	[Serializable]
	[DisplayName("Item Slots")]
	public class ItemSlotType : RootEntity
	{
		[DisplayName("Display Name")]
		public string displayName;

		[DisplayName("Attach Node")]
		public string attachNode;

		public override string ToString()
		{
			// Falls back to the entity id when no display name is set.
			if (string.IsNullOrEmpty(displayName))
				return entityId;

			return displayName;
		}
	}
}
