/*
 * Runs untyped queries by Type over Env.DataSet.GetAllByType. Get returns the first entity with a
 * matching ID. GetAllChildTypes lists the distinct runtime types under a parent type.
 * GetAllByChildType uses IsAssignableFrom, so subclasses of childType are included.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Data.Entities;
using Core.Data.Database;
using System;

namespace Core.Data.Repositories {
	public class Repository : IRepository {
		#region IRepository implementation

		public List<IRootEntity> GetAll(Type type) {
			return Env.DataSet.GetAllByType(type);
		}

		public IRootEntity Get(Type type, string entityId) {
			return GetAll(type).FirstOrDefault(e => e.entityId == entityId);
		}

		#endregion
		
		public List<Type> GetAllChildTypes(Type parentType) {
			var objects = Env.DataSet.GetAllByType(parentType);
			var types = new List<Type>();
			foreach(var dataObject in objects) {
				if(!types.Contains(dataObject.GetType())) {
					types.Add(dataObject.GetType());
				}
			}
			return types;
		}

		public IEnumerable<IRootEntity> GetAllByChildType(Type parentType, Type childType) {
			var objects = Env.DataSet.GetAllByType(parentType);
			return objects.Where(e => childType.IsAssignableFrom(e.GetType()));
		}
	}
}
