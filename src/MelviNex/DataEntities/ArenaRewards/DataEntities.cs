using MelviNex.DataEntities;
using Core.Data.Entities;
using Core.Data.Annotations;

namespace MelviNex.DataEntities.ArenaRewards {
	/// <summary>
	/// An item reward from an Arena conquest.
	/// </summary>
	[DisplayName("Consumable")]
	public class ConsumableArenaRewardType : ArenaRewardType {
		/// <summary>
		/// Which consumable to grant; quantity below says how many.
		/// </summary>
		[DisplayName("Consumable")]
		public EntityRef<ConsumableType> consumable;
		[DisplayName("Quantity")]
		public int quantity;
	}
	
	/// <summary>
	/// A gold reward from an Arena conquest.
	/// </summary>
	[DisplayName("Gold")]
	public class GoldArenaRewardType : ArenaRewardType {
		/// <summary>
		/// Amount of gold granted; no range is enforced here.
		/// </summary>
		[DisplayName("Quantity")]
		public int quantity;
	}
	
	/// <summary>
	/// An identify scroll reward from an Arena conquest.
	/// </summary>
	[DisplayName("Identify Scroll")]
	public class IdentifyScrollArenaRewardType : ArenaRewardType {
		/// <summary>
		/// Number of identify scrolls granted.
		/// </summary>
		[DisplayName("Quantity")]
		public int quantity;
	}
	
	/// <summary>
	/// An item reward from an Arena conquest.
	/// </summary>
	[DisplayName("Item")]
	public class ItemArenaRewardType : ArenaRewardType {
		/// <summary>
		/// A single item built from this template; this reward has no quantity field.
		/// </summary>
		[DisplayName("Item")]
		public EntityRef<ItemTemplateType> item;
	}
	
} // ns: MelviNex.DataEntities.ArenaRewards
