/*
 * A purchasable premium item with a gold amount. Its stock id is its entity id, and its stock type
 * is a fixed string.
 */
using Core.Data.Annotations;
using MelviNex.Services.Data;
using Core.Data.Entities;

namespace MelviNex.DataEntities {
	[DisplayName("Premium Purchases")]
	public class PremiumPurchaseType : RootEntity, IPurchasable { 
		
		[DisplayName("Gold")]
		public int gold = 0;
		
		/// <summary>
		/// A gold value of 0 is reported as null, meaning there is no gold value. For example, 100
		/// stays 100.
		/// </summary>
		public int? goldValue { get { return gold == 0 ? (int?)null : gold; } } // must Match IPurchasable
		
		public override string ToString()
		{
			return entityId;
		}	
		
		public string stockId { get { return entityId; } }
		public string stockType { get { return "PremiumPurchase"; } }
	}
}
