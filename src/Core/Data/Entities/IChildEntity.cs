using Core.Data.Database;

namespace Core.Data.Entities
{
    /// <summary>
    /// Interface that defines a child entity.
    /// </summary>
    public interface IChildEntity
    {
        /// <summary>
        /// Formats the child in the context of its parent.
        /// </summary>
        string ToString(object parent);
    }
}
