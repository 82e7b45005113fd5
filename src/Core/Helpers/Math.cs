using System.Collections.Generic;
using System.Linq;

namespace Core.Helpers {
	/// <summary>
	/// Random picks drawn from Env.Random.
	/// </summary>
	public static class Math {
		/// <summary>
		/// A uniformly chosen element, or default when the sequence is empty.
		/// </summary>
		public static T Random<T>(this IEnumerable<T> source) {
			var list = source.ToList();
			if(list.Count == 0) {
				return default(T);
			}
			return list[Env.Random.Range(0, list.Count)];
		}

		/// <summary>
		/// Both ends are inclusive: (0, 1) gives 0 or 1.
		/// </summary>
		public static int RandomInRange(int min, int max) {
			return Env.Random.Range(min, max + 1);
		}

		public static float RandomInRange(float min, float max) {
			return Env.Random.Range(min, max);
		}

		public static void Each<T>(this IEnumerable<T> source, System.Action<T> action) {
			foreach(T item in source) {
				action(item);
			}
		}

		/// <summary>
		/// A new list in random order; the source is not changed.
		/// </summary>
		public static IEnumerable<T> Shuffle<T>(IEnumerable<T> source) {
			var list = source.ToList();
			for(int i = list.Count - 1; i > 0; i--) {
				int j = Env.Random.Range(0, i + 1);
				T swap = list[i];
				list[i] = list[j];
				list[j] = swap;
			}
			return list;
		}
	}
}
