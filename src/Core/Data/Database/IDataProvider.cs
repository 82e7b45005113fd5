using System;

namespace Core.Data.Database
{
    /// <summary>
    /// The IDataProvider interface is used to communicate with the physically backing store
    /// that houses the data for our entities.  In the case of mobile clients this will
    /// most likely be HTTP communications with a web service, or reading files off the disk.
    /// This allows us to pull down the data and store it at runtime if needed.
    /// </summary>
    public interface IDataProvider
    {
        /// <summary>
        /// The entity type this provider supplies.
        /// </summary>
        Type DataType { get; }
    }

    public interface IDataProvider<T> : IDataProvider
    {
        /// <summary>
        /// Fetches the underlying data for the objects stored in the database
        /// </summary>
        System.Collections.Generic.IEnumerable<T> Get();
    }
}
