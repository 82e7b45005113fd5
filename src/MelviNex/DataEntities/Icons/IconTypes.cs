/*
 * Six empty IconType subclasses. They exist only as distinct types, so a reference such as
 * ItemCategoryType.icon, typed EntityRef<ItemIconType>, can limit which icons it accepts.
 */
using System;
using Core.Data.Annotations;

namespace MelviNex.DataEntities.Icons
{
	[Serializable]
	[DisplayName("Ability")]
	public class AbilityIconType : IconType
	{
	}

	[Serializable]
	[DisplayName("Artifact")]
	public class ArtifactIconType : IconType
	{
	}

	[Serializable]
	[DisplayName("Item")]
	public class ItemIconType : IconType
	{
	}

	[Serializable]
	[DisplayName("Portrait")]
	public class PortraitIconType : IconType
	{
	}

	[Serializable]
	[DisplayName("Rarity")]
	public class RarityIconType : IconType
	{
	}

	[Serializable]
	[DisplayName("Shop")]
	public class ShopIconType : IconType
	{
	}
}
