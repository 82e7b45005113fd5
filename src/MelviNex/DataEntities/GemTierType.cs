/*
 * A purchasable gem bundle tier with a display name, an icon, an ordering and a gem count. It also
 * carries a store product code and an optional promotion window with a multiplier.
 */
using System;
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities
{
	[Serializable]
	[DisplayName("Gem Tiers")]
	public class GemTierType : RootEntity
	{
		[DisplayName("Name")]
		public EntityRef<StringType> name;

		[DisplayName("Icon")]
		public EntityRef<IconType> icon;

		[DisplayName("Order")]
		public int order;

		[DisplayName("Pre-selected")]
		public bool preSelected;

		[DisplayName("Gems")]
		public int gems;

		[DisplayName("IOS Product Code")]
		public string iosProductCode;

		[DisplayName("Description")]
		public EntityRef<StringType> description;

		/// <summary>
		/// Promotion bounds are stored as long tick counts and marked UTC by the DateTime
		/// attribute, not as DateTime values.
		/// </summary>
		[DateTime(isUTC = true)]
		[DisplayName("Promo Start")]
		public long promotionStartDateUTCTicks;

		[DateTime(isUTC = true)]
		[DisplayName("Promo End")]
		public long promotionEndDateUTCTicks;

		[DisplayName("Promo Multiplier")]
		public float promoMultiplier;
	}
}
