/*
 * Lookups by entityId over root entities and over references to them, expecting at most one match.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Data.Entities;

namespace MelviNex.Filters
{
    public static class RootEntityFilters
    {
        public static T Get<T>(this IEnumerable<T> list, string entityId) where T : IRootEntity
        {
            // SingleOrDefault gives the default value when nothing matches and throws
            // InvalidOperationException when two or more entries share the id.
            return list.Where( e => e.entityId == entityId).SingleOrDefault();

        }

        public static EntityRef<T> Get<T>(this IEnumerable<EntityRef<T>> list, string entityId) where T: class, IRootEntity
        {
            return list.Where(e => e.entityId == entityId).SingleOrDefault();
        }
    }
}
