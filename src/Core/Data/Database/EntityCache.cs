/*
 * Lets DB keep caches for many entity types in one list through the non-generic EntityCache base,
 * while EntityCache<T> stores the typed data. Each cache keeps a live list plus an id lookup table
 * and stages new provider data separately. Refresh only stages provider output in _RefreshData,
 * Commit makes the staged data live, and Revert reloads from the provider's current Get. The
 * lookup table is rebuilt after each swap.
 */
namespace Core.Data.Database
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using Core.Data.Entities;

    #region EntityCache type

    public abstract class EntityCache
    {
        public abstract void Persist();

        public abstract void Refresh();

        public abstract void Commit();

        public abstract void Revert();

        public abstract void Remove(IRootEntity entity);

        public abstract void Add(IRootEntity entity);

        public abstract IRootEntity Get(String entityId);

        public abstract IEnumerable Data
        {
            get;
        }

        public abstract Type DataType
        {
            get;
        }

        public abstract bool isPersistable
        {
            get;
        }

        public abstract void UpdateInternalCaching();
    }

    #endregion

    public class EntityCache<T> : EntityCache where T : class, IRootEntity
    {
        #region Constructors and Destructors

        /// <summary>
        /// The lookup table stays null until Commit, Revert or UpdateInternalCaching runs, so
        /// calling Get, Add or Remove before that throws.
        /// </summary>
        public EntityCache(IDataProvider<T> provider)
        {
            this._Provider = provider;
            this._Data = new List<T>();
        }

        #endregion

        #region Properties

        public override Type DataType
        {
            get
            {
                return typeof(T);
            }
        }

        private List<T> _Data { get; set; }

        private IDictionary<String, T> _LookupTable { get; set; }

        private IDataProvider<T> _Provider { get; set; }

        public override bool isPersistable
        {
            get
            {
                return this._Provider is IPersistableDataProvider<T>;
            }
        }

        private IEnumerable<T> _RefreshData { get; set; }

        #endregion

        #region Public Members

        public override void Refresh()
        {
            // Remote providers fetch first so that Get returns freshly loaded data; other
            // providers are only read.
            if (this._Provider is IRemoteDataProvider<T>)
            {
                var fetchableProvider = this._Provider as IRemoteDataProvider<T>;
                fetchableProvider.Fetch();
            }

            this._RefreshData = this._Provider.Get();
        }

        public override void Commit()
        {
            // _RefreshData is null until Refresh has run, so committing before any refresh throws
            // from ToList.
            this._Data = _RefreshData.ToList<T>();
            UpdateInternalCaching();
        }

        public override void Revert()
        {
            this._Data = this._Provider.Get().ToList<T>();
            UpdateInternalCaching();
        }

        public override void UpdateInternalCaching()
        {
            this._LookupTable = new Dictionary<string, T>();
            foreach (T d in this._Data)
            {
                // With duplicate ids both entities stay in the list, but the table keeps the later
                // one.
                this._LookupTable[d.entityId] = d;
            }
        }

        public IEnumerable<T> Values
        {
            get
            {
                return this._Data;
            }
        }

        public override IEnumerable Data
        {
            get
            {
                return this._Data;
            }
        }

        public override void Persist()
        {
            // Does nothing for providers that cannot persist.
            if (this._Provider is IPersistableDataProvider<T>)
            {
                var persistableProvider = this._Provider as IPersistableDataProvider<T>;
                persistableProvider.Persist(this._Data);
            }
        }

        public override void Remove(IRootEntity entity)
        {
            if (!(entity is T))
            {
                throw new Exception("Cache remove type mismatch");
            }

            var item = entity as T;
            // The list removes by equality while the table removes by id, so both must refer to
            // the same entity.
            this._Data.Remove(item);
            this._LookupTable.Remove(item.entityId);
        }

        public override void Add(IRootEntity entity)
        {
            if (!(entity is T))
            {
                throw new Exception("Cache add type mismatch");
            }

            var item = entity as T;
            // Appends even when the id already exists; the table then points at the newest entity.
            this._Data.Add(item);
            this._LookupTable[item.entityId] = item;
        }

        public override IRootEntity Get(string entityId)
        {
            if (!this._LookupTable.ContainsKey(entityId))
            {
                return null;
            }

            return this._LookupTable[entityId];
        }

        #endregion
    }
}
