/*
 * Abstract base for item definitions such as armour and weapons. It holds a name, icon, base
 * level, gold value and model prefab references. Subclasses supply the category and create the
 * runtime ItemData from a name, rarity and attributes.
 */
using System;
using System.Collections.Generic;
using Core.Data.Annotations;
using Core.Data.Entities;
using MelviNex.GameState.Entities;
using JsonFx.Json;

namespace MelviNex.DataEntities
{
	[Serializable]
	[DisplayName("Items")]
	[JsonPolymorphic]
	public abstract class ItemType : RootEntity
	{
		[DisplayName("Name")]
		public EntityRef<StringType> name;

		[DisplayName("Icon")]
		public EntityRef<IconType> icon;

		[DisplayName("Base Level")]
		public int level;

		[DisplayName("Exclusive")]
		public bool exclusive;

		[DisplayName("Gold Value")]
		public int goldValue;

		[PrefabReference]
		[DisplayName("Model")]
		public string model;

		[PrefabReference]
		[DisplayName("Secondary Model")]
		public string secondaryModel;

		/// <summary>
		/// Each subclass returns its own typed subcategory reference here.
		/// </summary>
		public abstract ItemCategoryType itemCategory { get; }

		public abstract ItemData BuildItem(string name, RarityType rarity, IEnumerable<EntityRef<AttributeType>> attributes);

		/// <summary>
		/// Produces text such as "abc  L_5", combining the entity id with the base level.
		/// </summary>
		public override string ToString()
		{
			return entityId + "  L_" + level;
		}
	}
}
