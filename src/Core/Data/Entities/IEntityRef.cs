using System;

namespace Core.Data.Entities
{
    /// <summary>
    /// A reference to a root entity, held by its id.
    /// </summary>
    public interface IEntityRef : IEntityContainer
    {
        string entityId { get; }

        /// <summary>
        /// These flags are separate: isValid and hasValue can differ.
        /// </summary>
        bool isValid { get; }

        bool hasValue { get; }

        Type entityType { get; }

        IRootEntity rootEntity { get; }

        void Clear();

        void ReadEntityId(); // update the reference with the entity's Id - if one is set...

        void SetEntityId(string newEntityId); // set the actual data types corresponding entity, and Id to match...

        /// <summary>
        /// The version is used to decide whether the reference needs updating.
        /// </summary>
        void SetEntity(IRootEntity entity, int version); // checks if updates are needed...
    }
}
