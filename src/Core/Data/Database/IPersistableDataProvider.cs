using System.Collections.Generic;
namespace Core.Data.Database
{
    /// <summary>
    /// Interface that describes a persistable store
    /// </summary>
    public interface IPersistableDataProvider<T> : IDataProvider, IRemoteDataProvider<T>
    {
        /// <summary>
        /// Saves the data to the provider's store.
        /// </summary>
        void Persist(IEnumerable<T> data);
    }
}
