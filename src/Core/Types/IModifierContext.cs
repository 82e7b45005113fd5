namespace Core.Types {
	/// <summary>
	/// Marks who applied a modifier (an Armour piece, an AoE falloff), so the same context given to
	/// Revert undoes what Apply did.
	/// </summary>
	public interface IModifierContext {
	}
}
