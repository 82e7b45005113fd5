/*
 * A manifest holding a deck instance count and a list of spice references. It shows itself by
 * entity id.
 */
using System;
using System.Collections.Generic;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities
{
	[Serializable]
	[DisplayName("Manifest")]
	public class ManifestType : RootEntity
	{
		[DisplayName("Deck Instances")]
		public int deckInstances;

		[DisplayName("Spices")]
		public List<EntityRef<SpiceType>> spices = new List<EntityRef<SpiceType>>();

		public override string ToString()
		{
			return entityId;
		}
	}
}
