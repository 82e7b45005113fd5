/*
 * Weapon subcategory with no fields of its own, used so weapon references accept only weapon
 * categories.
 */
using System;
using Core.Data.Annotations;
using Core.Data.Entities;
using MelviNex.DataEntities.Icons;

namespace MelviNex.DataEntities
{
	[Serializable]
	[DisplayName("Weapon Categories")]
	public class WeaponCategoryType : ItemCategoryType
	{
	}
}
