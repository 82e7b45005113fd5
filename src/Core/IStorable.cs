namespace Core
{
	/// <summary>
    /// Interface defining items that can be stored and retrieved through  IStorage implementations
    /// </summary>
    public interface IStorable 
    {
        /// <summary>
        /// The key to use when saving/retrieving data.
        /// </summary>
        string StorageKey { get; }
    }
}
