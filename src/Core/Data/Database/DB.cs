/*
 * Keeps an in-memory copy of every entity type, one EntityCache per registered data provider,
 * looked up by entity type. Loading is split into two steps: DoRefresh asks every cache to pull
 * pending data from its provider, then Commit makes that data live and raises Version, or Revert
 * reloads each cache from its provider's current data. Refresh runs both steps synchronously,
 * while RefreshAsync runs the pull on a BackgroundWorker and commits or reverts in the completion
 * handler before dispatching the caller's callback. Version is stamped on every EntityRef handed
 * out. Insert and Clone build new entities by reflection, deep-copying nested containers,
 * references and collections and giving each copy a fresh Guid id.
 */
namespace Core.Data.Database
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;

    using Core.Data.Entities;
    using Core.Data.ObjectDeref;
    using Core.Helpers;

    public class DB : IDatabase
    {
        #region Constructors and Destructors

        /// <summary>
        /// Version starts at 0, ID is a new Guid per instance, and hasLoaded stays false until a
        /// refresh succeeds.
        /// </summary>
        public DB()
        {
            this.hasLoaded = false;
            this.ID = Guid.NewGuid().ToString();
            this.Caches = new List<EntityCache>();
            this.CacheLookup = new Dictionary<Type, EntityCache>();
        }

        /// <summary>
        /// Providers are registered in array order; if two share a DataType both caches join
        /// Caches, but the lookup keeps only the later one.
        /// </summary>
        public DB(params IDataProvider[] providers)
            : this()
        {
            foreach (IDataProvider provider in providers)
            {
                this.RegisterProvider(provider);
            }
        }

        #endregion

        #region Properties

        private ICollection<EntityCache> Caches { get; set; }

        private Dictionary<Type, EntityCache> CacheLookup { get; set; }

        public int Version { get; private set; }

        public string ID { get; private set; }

        public bool hasLoaded { get; private set; }

        private bool refreshOk { get; set; }

        private bool fetchFailed { get; set; }

        public bool isFetching
        {
            get
            {
                return this.fetchWorker != null ? this.fetchWorker.IsBusy : false;
            }
        }

        private Action<bool> fetchCallback { get; set; }

        private BackgroundWorker fetchWorker { get; set; }

        #endregion

        #region Public Members

        protected void RegisterProvider(IDataProvider provider)
        {
            // Builds EntityCache<DataType> by reflection and invokes its first constructor with
            // the provider, so that constructor must take the provider as its only argument.
            var cacheType = typeof(EntityCache<>).MakeGenericType(provider.DataType);
            var cache = cacheType.GetConstructors()[0].Invoke(new object[] { provider }) as EntityCache;
            this.Caches.Add(cache);
            this.CacheLookup[provider.DataType] = cache;
        }

        protected void RegisterProvider<T>(IDataProvider<T> provider) where T : class, IRootEntity
        {
            var cache = new EntityCache<T>(provider);
            this.Caches.Add(cache);
            this.CacheLookup[typeof(T)] = cache;
        }

        protected EntityCache<T> GetCache<T>() where T : class, IRootEntity
        {
            return this.GetCache(typeof(T)) as EntityCache<T>;
        }

        /// <summary>
        /// Tries the exact type first, then its root entity type. It returns null when neither is
        /// registered, and Get and GetSet call into the result directly, so an unregistered type
        /// there ends in a NullReferenceException.
        /// </summary>
        protected EntityCache GetCache(Type entityType)
        {
            EntityCache cache;
            if (this.CacheLookup.TryGetValue(entityType, out cache))
            {
                return cache;
            }

            var baseClass = Reflection.GetRootEntityType(entityType);
            if (this.CacheLookup.TryGetValue(baseClass, out cache))
            {
                this.CacheLookup[baseClass] = cache;
                return cache;
            }

            return null;
        }

        public T Get<T>(string entityId) where T : class, IRootEntity
        {
            // Yields null when the id is not in the cache or the stored entity is not a T.
            return this.GetCache(typeof(T)).Get(entityId) as T;
        }

        public T GetRandom<T>() where T : class, IRootEntity
        {
            var all = this.GetSet<T>();
            return Core.Helpers.Math.Random(all);
        }

        public IEnumerable<T> GetSet<T>() where T : class, IRootEntity
        {
            // OfType filters the root cache, so asking for a subtype returns only the entities of
            // that subtype.
            return this.GetCache(typeof(T)).Data.OfType<T>();
        }

        public IEnumerable<IRootEntity> GetSet(Type entityType)
        {
            return this.GetCache(Reflection.GetRootEntityType(entityType)).Data.Cast<IRootEntity>();
        }

        public EntityRef<T> GetEntityRef<T>(string entityId) where T : class, IRootEntity
        {
            // The reference carries the current Version; after the next Commit it holds an older
            // number.
            return new EntityRef<T>(this.Get<T>(entityId), this.Version);
        }

        public IEnumerable<EntityRef<T>> GetReferenceSet<T>() where T : class, IRootEntity
        {
            return this.GetSet<T>().Select(e => new EntityRef<T>(e, this.Version));
        }

        /// <summary>
        /// Refreshes caches in list order, and an exception from any cache stops the loop and marks
        /// the fetch failed. hasLoaded is set on success but never cleared on failure.
        /// </summary>
        private bool DoRefresh()
        {
            try
            {
                foreach (EntityCache cache in this.Caches)
                {
                    cache.Refresh();
                }

                this.fetchFailed = false;
                this.refreshOk = true;
                this.hasLoaded = true;

                return true;
            }
            catch (Exception)
            {
                this.fetchFailed = true;
                this.refreshOk = false;
                return false;
            }
        }

        public void Commit()
        {
            // Version rises before the caches swap in their data; for example, a database at
            // version 3 serves refs stamped 4 after this call.
            this.Version++;
            foreach (EntityCache set in this.Caches)
            {
                set.Commit();
            }
        }

        /// <summary>
        /// Revert leaves Version unchanged.
        /// </summary>
        public void Revert()
        {
            foreach (EntityCache set in this.Caches)
            {
                set.Revert();
            }
        }

        public void DerefAll(bool removeBrokenRefs)
        {
            // The dereferencer is given the current Version and the live data of every cache
            // before it resolves anything.
            var objDeref = new ObjDeref(this.Version);
            foreach (EntityCache cache in this.Caches)
            {
                objDeref.ReadList(cache.Data);
            }

            objDeref.DerefAll(removeBrokenRefs);
        }

        public void Deref(Object entity, bool removeBrokenRefs)
        {
            var objDeref = new ObjDeref(this.Version);
            foreach (EntityCache cache in this.Caches)
            {
                objDeref.ReadList(cache.Data);
            }

            objDeref.Deref(entity, removeBrokenRefs);
        }

        public bool Refresh()
        {
            // A synchronous refresh is refused while a background fetch is running, since both
            // would write the same staged data.
            if (this.isFetching)
            {
                throw new Exception("Cannot get start fetch while set is fetching");
            }

            bool success = this.DoRefresh();
            if (success)
            {
                this.Commit();
            }
            else
            {
                this.Revert();
            }

            return success;
        }

        public void RefreshAsync(Action<bool> completeCallback)
        {
            // The lock makes the busy check and the worker start one step, so two concurrent calls
            // cannot both start a worker.
            lock (this)
            {
                if (this.isFetching)
                {
                    throw new Exception("Refresh already in progress");
                }

                this.fetchCallback = completeCallback;
                this.fetchWorker = new BackgroundWorker();
                this.fetchWorker.DoWork += this.fetchWorker_DoWork;
                this.fetchWorker.RunWorkerCompleted += this.fetchWorker_RunWorkerCompleted;
                this.fetchWorker.RunWorkerAsync();
            }
        }

        private void fetchWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The return value is ignored here; the outcome reaches the completion handler through
            // fetchFailed.
            this.DoRefresh();
        }

        private void fetchWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Commit or revert errors are logged rather than rethrown, so the callback and the
            // state reset below still run.
            try
            {
                if (!this.fetchFailed)
                {
                    this.Commit();
                }
                else
                {
                    this.Revert();
                }
            }
            catch (Exception ex)
            {
                Env.Logger.LogError(ex);
            }

            if (this.fetchCallback != null)
            {
                // The success flag is read before fetchFailed is reset below, so the callback gets
                // this fetch's result.
                Env.CallbackDispatcher.Dispatch(this.fetchCallback, !this.fetchFailed);
            }

            // Clearing the worker, callback and flag lets the next RefreshAsync start cleanly.
            this.fetchWorker = null;
            this.fetchCallback = null;
            this.fetchFailed = false;
        }

        public Dictionary<String, Object[]> GetSets()
        {
            var sets = new Dictionary<String, Object[]>();
            foreach (var cache in this.Caches)
            {
                // Keys use the short type Name, so two types with the same name in different
                // namespaces overwrite each other.
                sets[cache.DataType.Name] = cache.Data.Cast<Object>().ToArray();
            }

            return sets;
        }

        public Dictionary<Type, IRootEntity[]> GetSetsByType()
        {
            var sets = new Dictionary<Type, IRootEntity[]>();
            foreach (var cache in this.Caches)
            {
                sets[cache.DataType] = cache.Data.Cast<IRootEntity>().ToArray();
            }

            return sets;
        }

        public Dictionary<Type, IEntityRef[]> GetReferenceSetsByType()
        {
            var sets = new Dictionary<Type, IEntityRef[]>();
            foreach (var cache in this.Caches)
            {
                // Makes an EntityRef<DataType> for each entity with its parameterless constructor,
                // then binds the entity at the current Version.
                var refType = typeof(EntityRef<>).MakeGenericType(cache.DataType);
                var ctor = refType.GetConstructor(new Type[0]);
                sets[cache.DataType] =
                    cache.Data.Cast<IRootEntity>().Select(
                        e => {
                                 var r = ctor.Invoke(new object[] { }) as IEntityRef;
                                 r.SetEntity(e, this.Version);
                                 return r;
                             }).ToArray();
            }

            return sets;
        }

        public bool isPersistable(Type type)
        {
            // Walks up the base types until a cache with that exact DataType is found. It returns
            // false when none is found, and SingleOrDefault throws if two caches share a type.
            var cache = this.Caches.Where(c => c.DataType == type).SingleOrDefault();
            while (cache == null && type.BaseType != null)
            {
                type = type.BaseType;
                cache = this.Caches.Where(c => c.DataType == type).SingleOrDefault();
            }

            if (cache == null)
            {
                return false;
            }

            return cache.isPersistable;
        }

        public void Persist()
        {
            // Persisting is skipped silently while fetching or when the last refresh failed. After
            // every cache is written, the synchronous Refresh below reloads the data.
            if (this.isFetching)
            {
                return;
            }

            if (!this.refreshOk)
            {
                return;
            }

            foreach (var cache in this.Caches)
            {
                cache.Persist();
            }

            this.Refresh();
        }

        public List<IRootEntity> GetAllByType(Type type)
        {
            // Matches only the exact DataType with no base-type fallback; Single throws when there
            // is no matching cache or more than one.
            var cache = this.Caches.Single(c => c.DataType == type);
            return cache.Data.Cast<IRootEntity>().ToList();
        }

        public IRootEntity Insert(Type parent, Type child)
        {
            // Creates a blank child through its parameterless constructor with a new id, then adds
            // it to the parent type's cache; Add throws if the child is not that cache's type.
            var newEntity = this.Clone(child, null);
            var cache = this.Caches.Single(c => c.DataType == parent);
            cache.Add(newEntity);
            return newEntity;
        }

        public IRootEntity Insert(Type type)
        {
            return this.Insert(type, type);
        }

        public IRootEntity Clone(IRootEntity source, Type parentType)
        {
            // The copy has the source's runtime type but goes into the cache for parentType.
            var newEntity = this.Clone(source.GetType(), source);
            var cache = this.Caches.Single(c => c.DataType == parentType);
            cache.Add(newEntity);
            return newEntity;
        }

        public IRootEntity Clone(IRootEntity source)
        {
            return this.Clone(source, source.GetType());
        }

        public void Remove(IRootEntity entity, Type parentType)
        {
            var cache = this.Caches.Single(c => c.DataType == parentType);
            cache.Remove(entity);
            // Version is raised here directly, without Commit, so refs made before the removal
            // carry the older number.
            this.Version++;
        }

        public void Remove(IRootEntity entity)
        {
            // The cache is resolved through GetCache, so an entity of a subtype is removed from
            // its root type's cache.
            this.Remove(entity, this.GetCache(entity.GetType()).DataType);
        }

        private ICollection Clone(ICollection source)
        {
            if (source == null)
            {
                return null;
            }

            // The element type comes from the source's first generic argument, so the source must
            // be a generic collection. The result is always a List of that element type.
            var sourceType = source.GetType().GetGenericArguments().First();
            var listType = typeof(List<>).MakeGenericType(sourceType);
            var list = listType.GetConstructor(new Type[0]).Invoke(null) as IList;
            if (typeof(IEntityRef).IsAssignableFrom(sourceType))
            {
                // References are copied as unresolved id-only refs and containers are deep-cloned;
                // any other element is shared by reference with the source.
                foreach (object o in source)
                {
                    list.Add(this.Clone(o as IEntityRef));
                }
            }
            else if (typeof(IEntityContainer).IsAssignableFrom(sourceType))
            {
                foreach (object o in source)
                {
                    list.Add(this.Clone(o as IEntityContainer));
                }
            }
            else
            {
                foreach (object o in source)
                {
                    list.Add(o);
                }
            }

            return list;
        }

        private IEntityRef Clone(IEntityRef source)
        {
            if (source == null)
            {
                return null;
            }

            // Only the entity type and id are copied, so the new ref points at nothing until it is
            // dereferenced.
            var newRef = EntityRef.New(source.entityType);
            newRef.SetEntityId(source.entityId);
            return newRef;
        }

        public IEntityContainer Clone(IEntityContainer source)
        {
            if (source == null)
            {
                return null;
            }

            // Needs a parameterless constructor and copies only public fields. Fields that are
            // null in the source keep their default in the copy.
            var ctor = source.GetType().GetConstructor(new Type[0]);
            var newContainer = ctor.Invoke(null) as IEntityContainer;
            foreach (var f in source.GetType().GetFields())
            {
                object value = Reflection.GetValue(f, source);
                if (value == null)
                {
                    continue;
                }

                if (typeof(IEntityContainer).IsAssignableFrom(value.GetType()))
                {
                    value = this.Clone(value as IEntityContainer);
                }
                else if (typeof(IEntityRef).IsAssignableFrom(value.GetType()))
                {
                    value = this.Clone(value as IEntityRef);
                }
                else if (typeof(ICollection).IsAssignableFrom(value.GetType()))
                {
                    value = this.Clone(value as ICollection);
                }

                Reflection.SetValue(f, newContainer, value);
            }

            return newContainer;
        }

        /// <summary>
        /// With a null source the result is a blank entity. Otherwise fields are listed on the new
        /// type and read from the source, and the copied id is always replaced by a fresh Guid at
        /// the end.
        /// </summary>
        private IRootEntity Clone(Type type, IRootEntity source)
        {
            var ctor = type.GetConstructor(new Type[0]);
            var newEntity = ctor.Invoke(null) as IRootEntity;
            if (source != null)
            {
                foreach (var f in newEntity.GetType().GetFields())
                {
                    object value = Reflection.GetValue(f, source);
                    if (value == null)
                    {
                        continue;
                    }

                    if (typeof(IEntityContainer).IsAssignableFrom(value.GetType()))
                    {
                        value = this.Clone(value as IEntityContainer);
                    }
                    else if (typeof(IEntityRef).IsAssignableFrom(value.GetType()))
                    {
                        value = this.Clone(value as IEntityRef);
                    }
                    else if (typeof(ICollection).IsAssignableFrom(value.GetType()))
                    {
                        value = this.Clone(value as ICollection);
                    }

                    Reflection.SetValue(f, newEntity, value);
                }
            }

            newEntity.entityId = Guid.NewGuid().ToString();
            return newEntity;
        }

        public void PullReferenceEntityIds()
        {
            // Broken references are kept (false), and each cache's id lookup is then rebuilt from
            // its current list.
            this.DerefAll(false);

            foreach (var cache in this.Caches)
            {
                cache.UpdateInternalCaching();
            }
        }

        #endregion
    }
}
