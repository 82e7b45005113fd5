namespace Core
{
	/// <summary>
	/// Definition of an object (such as a global or shared object factory) for obtaining the
	/// systems subsystem accessor.
	/// </summary>
    public interface ISystemsFactory
    {
        /// <summary>
        /// Gives access to the ISystems that is current.
        /// </summary>
        ISystems Current { get; }
    }
}
