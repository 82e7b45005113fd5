/*
 * Defines a weapon item. It adds a required subcategory, speed, base and random damage, a damage
 * category and a range, and turns itself into runtime WeaponData items.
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
	[DisplayName("Weapons")]
	public class WeaponType : ItemType
	{
		/// <summary>
		/// Required marks the subcategory as mandatory in the data, since itemCategory below
		/// returns it directly.
		/// </summary>
		[DisplayName("Subcategory")]
		[Required]
		public EntityRef<WeaponCategoryType> weaponCategory;

		[DisplayName("Speed")]
		public float speed;

		[DisplayName("Base Damage")]
		public int baseDmg;

		[DisplayName("Random Damage")]
		public int rndDmg;

		[DisplayName("Damage Category")]
		public EntityRef<DamageCategoryType> damageCategory;

		[DisplayName("Range")]
		public float range;

		/// <summary>
		/// Returns the weapon subcategory as the generic item category through EntityRef's
		/// conversion to its entity.
		/// </summary>
		public override ItemCategoryType itemCategory
		{
			get { return weaponCategory; }
		}

		/// <summary>
		/// The new WeaponData receives this definition along with the given name, rarity and
		/// attributes.
		/// </summary>
		public override ItemData BuildItem(string name, RarityType rarity, IEnumerable<EntityRef<AttributeType>> attributes)
		{
			return new WeaponData(this, name, rarity, attributes);
		}
	}
}
