namespace Core.Data.Database
{
	/// <summary>
	/// Describes an object that can provider access to the database singleton in the systems
	/// controller.
	/// </summary>
	public interface IDatabaseFactory
    {
        /// <summary>
        /// Gives access to the IDatabase that is current.
        /// </summary>
        IDatabase Current { get; }
    }
}
