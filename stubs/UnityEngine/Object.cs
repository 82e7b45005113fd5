// Stand-in for the Unity engine (written from the game's callers): Object (null semantics, Instantiate, Destroy, find), attributes, yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		[NonSerialized] internal int m_instanceId = ++s_nextId;
		[NonSerialized] internal bool m_destroyed;
		[NonSerialized] internal bool m_destroyPending;
		string m_name = "";

		public virtual string name { get { return m_name; } set { m_name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object other)
		{
			if (other == null)
				return IsNull(this);
			return other is Object o && this == o;
		}

		public override int GetHashCode() { return m_instanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static Object Instantiate(Object original) { return Cloner.Clone(original, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Cloner.Clone(original, go =>
			{
				go.transform.position = position;
				go.transform.rotation = rotation;
			});
			return copy;
		}

		// Deferred to the end of the frame, as in Unity (Engine.Step).
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj) || obj.m_destroyPending)
				return;
			Engine.QueueDestroy(obj, Time.time + t);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		/// <summary>
		/// allowDestroyingAssets is ignored, and assets are destroyed like any other object. Unity
		/// refuses to destroy an asset unless this flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj))
				return;
			obj.DestroyNow();
		}

		internal virtual void DestroyNow() { m_destroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// A child object, or a component on one, marks its root to be kept instead. Unity
			// applies DontDestroyOnLoad only to root objects and components on them; for anything
			// else it logs a warning and keeps nothing.
			if (go)
				go.transform.root.gameObject.m_keepOnLoad = true;
		}

		// Objects in the scene that are active, as an array created as the asked type.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = Engine.FindAll(type);
			Array array = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
			for (int i = 0; i < found.Count; i++)
				array.SetValue(found[i], i);
			return (Object[])array;
		}

		public static Object FindObjectOfType(Type type)
		{
			List<Object> found = Engine.FindAll(type);
			return found.Count > 0 ? found[0] : null;
		}

		// A plain copy for objects outside the scene (materials, clips, textures...).
		internal virtual Object CloneAsset()
		{
			Object copy = (Object)MemberwiseClone();
			copy.m_instanceId = ++s_nextId;
			copy.m_destroyPending = false;
			copy.name = name + "(Clone)";
			return copy;
		}
	}

	// Instantiate: copies a GameObject with its children and its components' serialised fields; references to the
	// original's own objects are pointed at the copies. Awake/OnEnable run on the copy afterwards.
	static class Cloner
	{
		internal static Object Clone(Object original, Action<GameObject> place)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceGo == null)
				return original.CloneAsset();

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copyGo = CopyTree(sourceGo, null, map);
			copyGo.name = sourceGo.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component c)
					CopyFields(c, (Component)pair.Value, map);
			Transform src = sourceGo.transform, dst = copyGo.transform;
			dst.m_localPosition = src.position;
			dst.m_localRotation = src.rotation;
			dst.m_localScale = src.lossyScale;
			place?.Invoke(copyGo);
			copyGo.RegisterTree();
			copyGo.Activate();
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name, false);
			copy.m_activeSelf = source.m_activeSelf;
			copy.m_layer = source.m_layer;
			copy.m_tag = source.m_tag;
			map[source] = copy;
			foreach (Component c in source.m_components)
			{
				Component cc = c is Transform ? copy.transform : (Component)Activator.CreateInstance(c.GetType(), true);
				if (!(c is Transform))
				{
					cc.m_gameObject = copy;
					copy.m_components.Add(cc);
				}
				map[c] = cc;
			}
			copy.transform.m_localPosition = source.transform.m_localPosition;
			copy.transform.m_localRotation = source.transform.m_localRotation;
			copy.transform.m_localScale = source.transform.m_localScale;
			if (parent != null)
			{
				copy.transform.m_parent = parent;
				parent.m_children.Add(copy.transform);
			}
			foreach (Transform child in source.transform.m_children)
				CopyTree(child.gameObject, copy.transform, map);
			return copy;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

		// Engine types: every field but the [NonSerialized] bookkeeping. Game types: what Unity serialises
		// (public or [SerializeField], not [NonSerialized], not readonly, of a serialisable type).
		static FieldInfo[] Fields(Type type)
		{
			if (s_fields.TryGetValue(type, out FieldInfo[] fields))
				return fields;
			List<FieldInfo> list = new List<FieldInfo>();
			Assembly engine = typeof(Object).Assembly;
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					if (t.Assembly == engine)
						list.Add(f);
					else if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && IsSerialisable(f.FieldType))
						list.Add(f);
				}
			}
			fields = list.ToArray();
			s_fields[type] = fields;
			return fields;
		}

		static bool IsSerialisable(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerialisable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerialisable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.Assembly == typeof(Object).Assembly && t.IsValueType)
				return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericType)
				return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static void CopyFields(Component source, Component copy, Dictionary<Object, Object> map)
		{
			if (source is Transform)
				return;
			foreach (FieldInfo f in Fields(source.GetType()))
				f.SetValue(copy, CopyValue(f.GetValue(source), map, 0));
			copy.CopyEngineState(source);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || depth > 10)
				return value;
			if (value is Object o)
				return map.TryGetValue(o, out Object mapped) ? mapped : o;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string)
				return value;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					list.Add(CopyValue(item, map, depth + 1));
				return list;
			}
			if (t.Assembly == typeof(Object).Assembly && t.IsValueType)
				return value;
			if (!IsSerialisable(t))
				return value;
			object clone = t.IsValueType ? value : Activator.CreateInstance(t, true);
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
						f.SetValue(clone, CopyValue(f.GetValue(value), map, depth + 1));
			return clone;
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// Only the one-type constructor exists here. Unity's attribute also takes two or three
		/// types, held in m_Type1 and m_Type2.
		/// </summary>
		public Type m_Type0;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;

		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Fixed at true, so every operation reads as already finished. Unity's isDone stays false
		/// until the operation completes.
		/// </summary>
		public bool isDone { get; internal set; } = true;
	}

	public class TrackedReference
	{
	}

	public enum SendMessageOptions
	{
		RequireReceiver,
		DontRequireReceiver
	}
}
