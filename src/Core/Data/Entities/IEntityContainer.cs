namespace Core.Data.Entities {
	/// <summary>
	/// Marks a data class whose fields DB.Clone copies deeply and ObjDeref walks for references.
	/// </summary>
	public interface IEntityContainer {
	}
}
