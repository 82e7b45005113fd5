namespace Core.Data.StateManager
{
    /// <summary>
    /// Interface used to define behavior used to ensure particular variables are capped at given maximums
    /// </summary>
    public interface IMaintainable
    {
        /// <summary>
        /// Performs maintenance.
        /// </summary>
        /// <returns>
        /// false indicates that changes were found out of bounds, and corrected by this operation.
        /// </returns>
        bool PerformMaintenance();
    }
}
