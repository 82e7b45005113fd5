using Core.Data.Entities;

namespace Core.Data.Repositories
{
    /// <summary>
    /// The implementation of this interface is used to create explicit repositories for standard
    /// entity types - one such example would be a repository responsible for exposing access to 
    /// FAQ items.
    /// </summary>
    public interface IGenericBaseRepository<T> : IGenericRepository<T> where T : IRootEntity
    {
        /// <summary>
        /// Returns only entities of the subtype TChild.
        /// </summary>
        System.Collections.Generic.IEnumerable<TChild> GetAllByType<TChild>() where TChild : T;

        TChild GetByType<TChild>(string entityId) where TChild : T;

        System.Collections.Generic.IEnumerable<T> GetAllByType(System.Type type);

        /// <summary>
        /// Looks up an entity by a runtime type and id; TChild is a type parameter only.
        /// </summary>
        T GetByType<TChild>(System.Type type, string entityId);

        /// <summary>
        /// Lists the concrete types stored in this repository.
        /// </summary>
        System.Collections.Generic.IEnumerable<System.Type> GetAllTypes();
    }
}
