namespace Core
{
	/// @interface ICloudStorage
	/// @brief ICloudStorage is the interface for providing access to any cloud-based storage.
	public interface ICloudStorage
	{
        /// <summary>
        /// Sync exchanges data with the cloud store; check isAvailable before using the store.
        /// </summary>
        void Sync();

        bool isAvailable { get; }

        /// <summary>
        /// Use HasKey to tell a missing key from an empty value.
        /// </summary>
        string GetString(string key);
		void Set(string key, string value);
		
		/// @brief Determines whether the cloud storage contains the specified key.
		/// 
		/// @param key The key to search for
		/// 
		/// @return <c>true</c> if the storage contains the specified key; otherwise, <c>false</c>.
		bool HasKey(string key);
	}
}
