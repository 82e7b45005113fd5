namespace Core.Data.StateManager
{
	/// <summary>
	/// A root state document that a state manager stores under its StorageKey and maintains after
	/// loading.
	/// </summary>
	public interface IStateEntity : IStorable, IMaintainable
	{
	}
}
