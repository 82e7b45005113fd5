namespace Core.Data.StateManager
{
    /// <summary>
    /// Interface to allow a user to load data of type T
    /// </summary>
    public interface IStateManager<T> where T : IStateEntity, new()
    {
        /// <summary>
        /// Gets the userdata associated with this instance
        /// </summary>
        T State { get; set; }

        /// <summary>
        /// Loads userdata from the stream
        /// </summary>
        /// <param name="stream">The stream to read userdata from</param>
        /// <returns>True if the user is new, false if not</returns>
        bool Load(byte[] data, bool performMaintenance);

        /// <summary>
        /// Loads userdata from the stream
        /// </summary>
        /// <param name="stream">The stream to read userdata from</param>
        /// <returns>True if the user is new, false if not</returns>
        bool LoadOrCreate(bool performMaintenance);

        /// <summary>
        /// Whether or not state data has been loaded.
        /// </summary>
        bool isLoaded { get; }

        /// <summary>
        /// Commits the current state to the persistent store.
        /// </summary>
        void Commit();

        /// <summary>
        /// Commits the current state to the persistent store.
        /// </summary>
        /// <param name="saveData">Data of the current state.</param>
        void Commit(out byte[] saveData);
    }
}
