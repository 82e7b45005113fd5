// Stands in for the JsonFx.Json library: its conventions, given to Newtonsoft.Json. Written are the public fields
// and the public properties that have both a getter and a setter, under their [JsonName] and without those marked
// [JsonIgnore]; enums as their names (names or numbers are read); missing members keep their defaults and unknown
// members are skipped. An object of a [JsonPolymorphic] class is written with a first member "__type" holding its
// class's full name (e.g. "MelviNex.DataEntities.Quests.HuntQuestType"), and read back as that class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace JsonFx.Json
{
	internal static class JsonConventions
	{
		public const string TypeHintName = "__type";

		private static readonly ContractResolver resolver = new ContractResolver();
		private static readonly Dictionary<string, Type> hintedTypes = new Dictionary<string, Type>();

		public static JsonSerializer CreateSerializer()
		{
			var serializer = new JsonSerializer();
			serializer.ContractResolver = resolver;
			serializer.Converters.Add(new StringEnumConverter());
			serializer.ObjectCreationHandling = ObjectCreationHandling.Replace;
			serializer.ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor;
			serializer.DateParseHandling = DateParseHandling.None;
			return serializer;
		}

		private static bool IsPolymorphic(Type type)
		{
			return type.IsClass && type.IsDefined(typeof(JsonPolymorphicAttribute), true);
		}

		/// <summary>
		/// A full type name, looked up in every loaded assembly (an assembly-qualified name works too).
		/// </summary>
		private static Type ResolveHint(string name)
		{
			lock (hintedTypes)
			{
				Type type;
				if (!hintedTypes.TryGetValue(name, out type))
				{
					type = Type.GetType(name) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(t => t != null);
					hintedTypes[name] = type;
				}
				return type;
			}
		}

		private class ContractResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				return base.GetSerializableMembers(objectType).Where(IsJsonMember).ToList();
			}

			private static bool IsJsonMember(MemberInfo member)
			{
				if (member.IsDefined(typeof(JsonIgnoreAttribute), true))
				{
					return false;
				}
				var field = member as FieldInfo;
				if (field != null)
				{
					return field.IsPublic && !field.IsStatic;
				}
				var property = member as PropertyInfo;
				return property != null && property.GetGetMethod(true) != null && property.GetSetMethod(true) != null
					&& property.GetIndexParameters().Length == 0;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var property = base.CreateProperty(member, memberSerialization);
				var jsonName = (JsonNameAttribute)Attribute.GetCustomAttribute(member, typeof(JsonNameAttribute), true);
				if (jsonName != null && !string.IsNullOrEmpty(jsonName.Name))
				{
					property.PropertyName = jsonName.Name;
				}
				property.Readable = true;
				if (member is PropertyInfo)
				{
					property.Writable = true;
				}
				return property;
			}

			protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
			{
				var properties = base.CreateProperties(type, memberSerialization);
				if (IsPolymorphic(type))
				{
					properties.Insert(0, new JsonProperty
					{
						PropertyName = TypeHintName,
						PropertyType = typeof(string),
						DeclaringType = type,
						ValueProvider = new TypeHintProvider(),
						Readable = true,
						Writable = false
					});
				}
				return properties;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				var contract = base.CreateObjectContract(objectType);
				if (IsPolymorphic(objectType))
				{
					contract.Converter = new PolymorphicReader();
				}
				return contract;
			}
		}

		private class TypeHintProvider : IValueProvider
		{
			public object GetValue(object target)
			{
				return target.GetType().FullName;
			}

			public void SetValue(object target, object value)
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Reads a [JsonPolymorphic] object as the class its type hint names (or as the asked class when
		/// there is no hint); writing is left to the contract, which writes the hint first.
		/// </summary>
		private class PolymorphicReader : JsonConverter
		{
			public override bool CanWrite
			{
				get { return false; }
			}

			public override bool CanConvert(Type objectType)
			{
				return IsPolymorphic(objectType);
			}

			public override void WriteJson(Newtonsoft.Json.JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}

			public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				if (reader.TokenType == JsonToken.Null)
				{
					return null;
				}
				var json = JObject.Load(reader);
				var type = objectType;
				var hint = (string)json[TypeHintName];
				if (hint != null)
				{
					json.Remove(TypeHintName);
					type = ResolveHint(hint);
				}
				if (type == null || type.IsAbstract || !objectType.IsAssignableFrom(type))
				{
					throw new JsonSerializationException("No class " + (hint ?? "hint") + " for " + objectType.FullName);
				}
				var value = Activator.CreateInstance(type, true);
				using (var objectReader = json.CreateReader())
				{
					serializer.Populate(objectReader, value);
				}
				return value;
			}
		}
	}
}
