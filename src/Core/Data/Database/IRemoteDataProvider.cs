namespace Core.Data.Database
{
    /// <summary>
    /// Extension of standanrd data provider interface to enable retrieval of data from a remote
    /// store through a web service - also allows the retrieved data to be cached.
    /// </summary>
    public interface IRemoteDataProvider<T> : IDataProvider<T>
    {
        /// <summary>
        /// Returns the storage key that the data provider uses to store its data
        /// </summary>
        /// <returns>
        /// The storage key.
        /// </returns>
        string GetStorageKey();

        /// <summary>
        /// Gets the fetched web service data as a byte stream.
        /// </summary>
        byte[] FetchData { get; }

        /// <summary>
        /// Fetches the remote data.
        /// </summary>
        void Fetch();

        /// <summary>
        /// Loads the data.
        /// </summary>
        void Load(byte[] storeData);
    }
}
