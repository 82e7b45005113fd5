/*
 * Base class for data entities, keyed and serialised as "id". validate returns null unless
 * overridden, equality compares IDs, and an implicit bool conversion tests for null.
 */
using System.Collections.Generic;
using JsonFx.Json;
using Core.Data.Annotations;

namespace Core.Data.Entities {
	public abstract class RootEntity : IRootEntity, IEntityContainer, System.IEquatable<RootEntity> {
		[DisplayName("ID")]
		[Key()]
		[JsonName("id")]
		public string entityId { get; set; }

		public virtual IDictionary<string, string> validate() {
			return null;
		}

		public bool Equals(RootEntity other) {
			if((object)other == null)
				return false;
			return entityId == other.entityId;
		}

		public static implicit operator bool(RootEntity entity) {
			return entity != null;
		}
	}
}
