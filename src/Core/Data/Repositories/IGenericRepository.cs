using System.Collections.Generic;
using Core.Data.Entities;

namespace Core.Data.Repositories
{
    /// <summary>
    /// The implementation of this interface is used to create explicit repositories for standard
    /// entity types - one such example would be a repository responsible for exposing access to 
    /// FAQ items.
    /// </summary>
    public interface IGenericRepository<T> where T : IRootEntity
    {
        /// <summary>
        /// Gets the entity with the specified ID
        /// </summary>
        /// <param name="entityId">The ID of the entity.</param>
        /// <returns>The entity or null if it does not exist.</returns>
        T Get(string entityId);

        /// <summary>
        /// Gets a random entity of the specified type
        /// </summary>
        /// <returns>The entity or null if it does not exist.</returns>
        T GetRandom();

        /// <summary>
        /// Gets all instances of the T type.
        /// </summary>
        /// <returns>A list of all T instances.</returns>
        IEnumerable<T> GetAll();
    }
}
