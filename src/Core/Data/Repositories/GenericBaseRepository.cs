/*
 * Runs queries over the data set's collection for T, filtered by runtime type. The generic
 * GetAllByType includes subclasses through "is", while the Type overload matches the exact type
 * only. The ID lookups use SingleOrDefault, which throws if two matching entities share an ID.
 * GetAllTypes returns the distinct runtime types in first-seen order, and each call enumerates
 * GetAll again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Data.Entities;
using System.Collections;

namespace Core.Data.Repositories {
    public abstract class GenericBaseRepository<T> : GenericRepository<T>, IGenericBaseRepository<T> where T : class, IRootEntity {
        public IEnumerable<TChild> GetAllByType<TChild>() where TChild : T {
            return GetAll().Where(m => m is TChild).Cast<TChild>();
        }

        public TChild GetByType<TChild>(string entityId) where TChild : T {
            return GetAllByType<TChild>().SingleOrDefault(e => e.entityId == entityId);
        }

        public IEnumerable<T> GetAllByType(Type type) {
            return GetAll().Where(m => m.GetType() == type);
        }

        public T GetByType<TChild>(Type type, string entityId) {
            return GetAllByType(type).SingleOrDefault(e => e.entityId == entityId);
        }

        public IEnumerable<Type> GetAllTypes() {
            var types = new List<Type>();
            foreach(var dataObject in GetAll()) {
                if(!types.Contains(dataObject.GetType())) {
                    types.Add(dataObject.GetType());
                }
            }
            return types;
        }
    }
}
