using System;
using Core.Data.Entities;
using System.Collections.Generic;
using System.Linq;

namespace Core.Data.Database
{
    /// <summary>
    /// A database is comprised of sets, which are immutable collections of known entities.
    /// </summary>
    public interface IDatabase
    {
        /// <summary>
        /// Gets a random entity of the given type.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        T GetRandom<T>() where T : class, IRootEntity;

        /// <summary>
        /// Gets the entity pointed to by a particular reference - used when loading data.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="entityId"></param>
        /// <returns></returns>
        T Get<T>(string entityId) where T : class, IRootEntity;

        /// <summary>
        /// Gets the set data for the database
        /// </summary>
        /// <returns>
        /// The set.
        /// </returns>
        IEnumerable<T> GetSet<T>() where T : class, IRootEntity;

        /// <summary>
        /// Non-generic overload for when the type is only known at runtime.
        /// </summary>
        IEnumerable<IRootEntity> GetSet(Type entityType);

        /// <summary>
        /// Returns a reference to an entity by id, rather than the entity itself.
        /// </summary>
        EntityRef<T> GetEntityRef<T>(string entityId) where T : class, IRootEntity;

        IEnumerable<EntityRef<T>> GetReferenceSet<T>() where T : class, IRootEntity;

        /// <summary>
        /// Gets the version of the database
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        int Version { get; }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        string ID { get; }

        bool hasLoaded { get; }

        /// <summary>
        /// Tells whether entities of this type are saved by Persist.
        /// </summary>
        bool isPersistable(Type type);

        /// <summary>
        /// Inserts a child type beneath its parent type.
        /// </summary>
        IRootEntity Insert(Type parent, Type child);

        /// <summary>
        /// Inserts a new entity into the database
        /// </summary>
        /// <returns>
        /// The insert.
        /// </returns>
        /// <param name='type'>
        /// Type of entity to create.
        /// </param>
        IRootEntity Insert(Type type);

        /// <summary>
        /// Copies an entity, optionally placing it beneath a parent type.
        /// </summary>
        IRootEntity Clone(IRootEntity source, Type parentType);

        IRootEntity Clone(IRootEntity source);
        IEntityContainer Clone(IEntityContainer source);

        /// <summary>
        /// Removes an entity from the database
        /// </summary>
        /// <param name='entity'>
        /// Entity to remove.
        /// </param>
        void Remove(IRootEntity entity, Type parentType);

        /// <summary>
        /// Removes an entity from the database
        /// </summary>
        /// <param name='entity'>
        /// Entity to remove.
        /// </param>
        void Remove(IRootEntity entity);

        /// <summary>
        /// Persist writes the data; Refresh reloads it, and its bool reports the result.
        /// </summary>
        void Persist();

        bool Refresh();

        Dictionary<string, object[]> GetSets();

        /// <summary>
        /// These group sets and reference sets by entity type.
        /// </summary>
        Dictionary<Type, IRootEntity[]> GetSetsByType();
        Dictionary<Type, IEntityRef[]> GetReferenceSetsByType();

        List<IRootEntity> GetAllByType(Type type);

        // Property that can be used to stop UI activated refreshes when a fetch is underway
        bool isFetching { get; }
        /// <summary>
        /// The callback receives whether the refresh succeeded.
        /// </summary>
        void RefreshAsync(Action<bool> completeCallback);

        // Entity reference handling...
        void DerefAll(bool removeBrokenRefs);
        /// <summary>
        /// Resolves the references inside one object; broken references are dropped only when
        /// removeBrokenRefs is true.
        /// </summary>
        void Deref(object entity, bool removeBrokenRefs);

        /// <summary>
        /// Copies entity ids back into all references.
        /// </summary>
        void PullReferenceEntityIds(); // Update all refs
    }
}
