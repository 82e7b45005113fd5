/*
 * Attribute category that is identified and shown only by its entity id.
 */
using System;
using Core.Data.Annotations;
using Core.Data.Entities;
using JsonFx.Json;

namespace MelviNex.DataEntities {
	[Serializable]
	[DisplayName("Attribute Categories")]
	public class AttributeCategoryType : RootEntity {
		public override string ToString() { return entityId; }
	}
}
