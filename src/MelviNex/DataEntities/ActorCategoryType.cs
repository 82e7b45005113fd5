/*
 * Actor category whose ToString shows the display name, and falls back to the entity id when the
 * name is null or empty.
 */
using System;
using Core.Data.Annotations;
using Core.Data.Entities;
using JsonFx.Json;

namespace MelviNex.DataEntities {
	[Serializable]
	[DisplayName("Actor Categories")]
	public class ActorCategoryType : RootEntity {
		[DisplayName("Display Name")]
		public string displayName;
		
		public override string ToString() {
			if (string.IsNullOrEmpty(displayName)) {
				return entityId;
			} else {
				return displayName;
			}
		}
	}
}
