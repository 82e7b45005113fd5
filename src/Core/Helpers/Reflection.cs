using System;
using System.Reflection;
using Core.Data.Entities;

namespace Core.Helpers {
	public static class Reflection {
		/// <summary>
		/// The class whose base is RootEntity, e.g. PortraitIconType gives IconType. A type outside
		/// any RootEntity family is returned as it is.
		/// </summary>
		public static Type GetRootEntityType(Type type) {
			for(var t = type; t != null; t = t.BaseType) {
				if(t.BaseType == typeof(RootEntity)) {
					return t;
				}
			}
			return type;
		}

		public static object GetValue(FieldInfo field, object source) {
			return field.GetValue(source);
		}

		public static void SetValue(FieldInfo field, object target, object value) {
			field.SetValue(target, value);
		}
	}
}
