using System.Collections.Generic;

namespace Core.Data.Entities
{
    /// <summary>
    /// Interface that defines a root entities contract.
    /// </summary>
    public interface IRootEntity : IEntityContainer
    {
        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        string entityId { get; set; }

        /// <summary>
        /// Validate the correctness of this entity instance, and its ability to be persisted etc.
        /// </summary>
        IDictionary<string, string> validate();
    }
}
