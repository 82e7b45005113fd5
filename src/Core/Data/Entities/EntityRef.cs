/*
 * Holds a lazy reference to a root entity by its ID. The entity is looked up in Env.DataSet and
 * cached along with the data set version it was read at. Once the data set version moves on, the
 * next read looks it up again. The static factory builds a closed EntityRef<T> by reflection for
 * callers that only hold a runtime Type. Equality compares entity IDs, and implicit conversions
 * move between an ID string, an entity and a reference.
 */
using JsonFx.Json;

namespace Core.Data.Entities {
	public static class EntityRef {
		public static IEntityRef New(System.Type type) {
			return New(null, -1, type);
		}
		public static IEntityRef New(IRootEntity rootEntity, int version) {
			return New(rootEntity, version, rootEntity.GetType());
		}
		public static IEntityRef New(IRootEntity rootEntity, int version, System.Type parentType) {
			// parentType must meet EntityRef<T>'s constraints (a class implementing IRootEntity),
			// or MakeGenericType throws. New(type) passes a null entity, so the result has no ID
			// and version -1.
			var wrapperType = typeof(EntityRef<>).MakeGenericType(parentType);
			var constructor = wrapperType.GetConstructor(new System.Type[] { });
			var wrapper = constructor.Invoke(new object[] { }) as IEntityRef;
			wrapper.SetEntity(rootEntity, version);
			return wrapper;
		}
	}

	[System.Serializable]
	public class EntityRef<T> : IEntityRef, System.IEquatable<T>, IEntityContainer where T: class, IRootEntity {

		[JsonIgnore]
		public string _entityId;
		[JsonIgnore]
		private int _version = 0;
		[JsonIgnore]
		private T _entity;
		[JsonIgnore]
		private bool _isValid = false;

		public EntityRef(T source, int version) {
			SetEntity(source, version);
		}

		public EntityRef(string entityId) {
			SetEntityId(entityId);
		}

		public EntityRef() {

		}

		[JsonName("id")]
		public string entityId {
			get { return _entityId; }
			private set { _entityId = value; }
		}

		public IRootEntity rootEntity {
			get { return entity as IRootEntity; }
		}

		[JsonIgnore]
		public System.Type entityType {
			get { return typeof(T); }
		}

		[JsonIgnore]
		public T entity {
			// Resolution is lazy. For example, after SetEntity(x, 3) while DataSet.Version is 4,
			// the first read calls Refresh and replaces x with the data set's copy.
			get {
				if(isDirty) {
					Refresh();
				}
				return _entity;
			}
		}

		[JsonIgnore]
		private bool isDirty {
			get { return _version != Core.Env.DataSet.Version; }
		}

		[JsonIgnore]
		public bool isValid {
			get {
				// Unlike entity, this always calls Refresh, so every read does a data set lookup
				// and may log a warning.
				Refresh();
				return _isValid;
			}
		}

		[JsonIgnore]
		public bool isValidAndHasValue {
			get {
				return isValid && hasValue;
			}
		}

		public void Clear() {
			SetEntity(null, -1);
		}

		private void Refresh() {
			// An empty ID is a valid null reference. _version is not updated here, so a stale
			// empty reference calls Refresh again on each entity read.
			if(string.IsNullOrEmpty(entityId)) {
				_entity = null;
				_isValid = true;
				return;
			}
			_entity = Core.Env.DataSet.Get<T>(entityId);
			_version = Core.Env.DataSet.Version;
			if(_entity == null) {
				Core.Env.Logger.LogWarning("Could not find entity ID "+entityId);
				_isValid = false;
			} else {
				_isValid = true;
			}
		}

		public void SetEntityId(string newEntityId) {
			// Setting -1 marks the cache stale, so the new ID is looked up on the next read.
			_version = -1;
			_entity = null;
			entityId = newEntityId;
		}

		public void SetEntity(IRootEntity newEntity, int version) {
			if(newEntity != null) {
				_version = version;
				entityId = newEntity.entityId;
				// newEntity must be a T, or this cast throws InvalidCastException.
				_entity = (T)newEntity;
			} else {
				_version = version;
				entityId = null;
				_entity = null;
			}
		}

		public override string ToString() {
			if(entity == null)
				return "Null";
			return entity.ToString();
		}

		public void ReadEntityId() {
			// If the cached entity's ID changed after this reference was made, the stored ID is
			// updated to match. ObjDeref calls this before it looks the ID up.
			if(_entity != null && entityId != _entity.entityId) {
				Core.Env.Logger.LogWarning("Entity ID has been updated - changing "+entityId+" to "+_entity.entityId);
				entityId = _entity.entityId;
			}
		}

		public bool hasValue {
			get { return entity != null; }
		}

		public override bool Equals(object a_obj)
		{
			// Another reference goes through the implicit conversion to T, which resolves its
			// entity. If that entity cannot be found, the result is false.
			EntityRef<T> otherRef = a_obj as EntityRef<T>;

			if (otherRef != null)
				return Equals(((T)otherRef));

			return base.Equals(a_obj);
		}

		public bool Equals(T other) {
			if((object)other == null)
				return false;
			return entityId == other.entityId;
		}

		public override int GetHashCode() {
			return entityId.GetHashCode();
		}

		public static implicit operator EntityRef<T>(string entityId) {
			return new EntityRef<T>(entityId);
		}

		public static implicit operator T(EntityRef<T> e) {
			if(e == null) {
				return null;
			}
			return e.entity;
		}

		public static implicit operator EntityRef<T>(T e) {
			if(e == null)
				return null;
			// Version -1 makes the first entity read fetch the entity again from the data set.
			return new EntityRef<T>(e, -1);
		}

		public static bool operator ==(EntityRef<T> a_a, EntityRef<T> a_b)
		{
			// The (object) casts used below keep these null checks from calling this operator
			// recursively. Both sides are resolved, so two references that are both empty or both
			// unresolvable compare equal.
			if (object.ReferenceEquals(a_a, a_b))
				return true;

			T aValue = (object)a_a != null ? a_a.entity : null;
			T bValue = (object)a_b != null ? a_b.entity : null;

			if(aValue == null && bValue == null) {
				return true;
			}
			if(aValue == null || bValue == null) {
				return false;
			}
			return a_a.Equals(((T)a_b));
		}

		public static bool operator !=(EntityRef<T> a_a, EntityRef<T> a_b)
		{
			return !(a_a == a_b);
		}
	}
}
