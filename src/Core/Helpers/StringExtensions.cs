using System;

namespace Core.Helpers {
	public static class StringExtensions {
		/// <summary>
		/// Guid.Empty for a null, empty or malformed string.
		/// </summary>
		public static Guid ReadGuid(this string value) {
			if(string.IsNullOrEmpty(value)) {
				return Guid.Empty;
			}
			try {
				return new Guid(value);
			} catch {
				return Guid.Empty;
			}
		}
	}
}
