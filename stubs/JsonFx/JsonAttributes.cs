// Stands in for the JsonFx.Json library (the JsonFx 1.x API with the game's JsonPolymorphic addition):
// the attributes that steer which members are written and under what name.
using System;

namespace JsonFx.Json
{
	/// <summary>
	/// The member is neither written nor read.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class JsonIgnoreAttribute : Attribute
	{
	}

	/// <summary>
	/// The member is written and read under this name.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public class JsonNameAttribute : Attribute
	{
		public JsonNameAttribute(string name)
		{
			Name = name;
		}

		public string Name { get; private set; }
	}

	/// <summary>
	/// Every object of this class or of a subclass is written with a type hint member and read back as
	/// the class the hint names.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = true)]
	public class JsonPolymorphicAttribute : Attribute
	{
	}
}
