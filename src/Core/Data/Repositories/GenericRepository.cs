/*
 * Thin typed access to Env.DataSet for T. It offers lookup by ID, the whole set, and one item
 * picked by the Math.Random helper.
 */
using System.Collections.Generic;
using Core.Data.Entities;
using Core.Data.Database;
using Core.Helpers;

namespace Core.Data.Repositories {
	public abstract class GenericRepository<T> : IGenericRepository<T> where T : class, IRootEntity {
		
		public T Get(string entityId) {
			return Env.DataSet.Get<T>(entityId);
		}

		public T GetRandom() {
			return Math.Random(GetAll());
		}

		public IEnumerable<T> GetAll() {
			return Env.DataSet.GetSet<T>();
		}
	}
}
