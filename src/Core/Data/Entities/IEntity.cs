namespace Core.Data.Entities {
	/// <summary>
	/// Named only by the EntityList alias in QuestType.cs.
	/// </summary>
	public interface IEntity {
	}
}
