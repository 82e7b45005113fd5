/*
 * Interface for reporting named events with up to four name and value argument pairs, and for
 * starting, resuming and ending a reporting session.
 */
namespace Core
{
	/// <summary>
    /// Interface to indicate that reporting can be done
    /// </summary>
    public interface IReporting
    {
        /// <summary>
        /// The overloads differ only in how many string argument pairs follow the event name.
        /// </summary>
        void Event(string name);
        void Event(string name, string argName, string argValue);
        void Event(string name, string argName, string argValue, string argName2, string argValue2);
        void Event(string name, string argName, string argValue, string argName2, string argValue2, string argName3, string argValue3);
        void Event(string name, string argName, string argValue, string argName2, string argValue2, string argName3, string argValue3, string argName4, string argValue4);

        void StartSession();
        void ResumeSession();
        void EndSession();
    }
}
