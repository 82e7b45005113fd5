using System;
using System.Collections.Generic;
using Core.Data.Entities;

namespace Core.Data.Repositories
{
    /// <summary>
    /// The implementation of this interface describes a repository, which composes T instances
    /// as the interfaces T's type.  This allows you to get compsite types T that are of type IT.
    /// 
    /// For example, A relic database with types Enemies, Items, etc.  All of those types extend
    /// the base type RelicObject.  Then the repository IRepository<RelicObject> get all of type
    /// Enemies.  Then you could do GetAll(typeof(item)); could be typed RelixObject[], List<RelicObject>,
    /// IRepository<RelicObject>, etc...
    /// </summary>
    public interface IRepository
    {
        /// <summary>
        /// Returns the entities of one type as a list.
        /// </summary>
        List<IRootEntity> GetAll(System.Type type);

        IRootEntity Get(Type type, string entityId);

        /// <summary>
        /// Lists the types that derive from the parent type.
        /// </summary>
        List<Type> GetAllChildTypes(Type parentType);

        /// <summary>
        /// Returns the parent-type entities that are of the child type.
        /// </summary>
        IEnumerable<IRootEntity> GetAllByChildType(Type parentType, Type childType);
    }
}
