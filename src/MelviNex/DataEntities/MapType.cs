/*
 * A map entry whose display text is its display name, or its entity id when that is empty.
 */
using System;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities
{
	[Serializable]
	[DisplayName("Maps")]
	public class MapType : RootEntity
	{
		[DisplayName("Display Name")]
		public string displayName;

		public override string ToString()
		{
			if (string.IsNullOrEmpty(displayName))
				return entityId;

			return displayName;
		}
	}
}
