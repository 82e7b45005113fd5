/*
 * Tracks how many of one consumable type a character holds, storing the count as a random two-part
 * split like CharacterData's gold. Load-time maintenance clamps the count to the type's maximum
 * and reports false when the type no longer resolves.
 */
using System;
using Core;
using Core.Data;
using Core.Data.Entities;
using Core.Data.StateManager;
using MelviNex.DataEntities;

using JsonFx.Json;

namespace MelviNex.GameState.Entities
{
	public class ConsumableData: IEntityContainer, IMaintainable {
		public EntityRef<ConsumableType> type;
		
		[JsonIgnore] private int quantity_raw = 0;
		[JsonIgnore] private int quantity_random = 0;

		[NonSerialized] [JsonIgnore] public int transientQuantity = 0; // used for pre-purchase overwrite

		public int quantity {
			get {
				return quantity_raw + quantity_random;
			}
			set {
				quantity_random = Env.Random.Range(0, short.MaxValue);
				quantity_raw = value - quantity_random;
			}
		}

		public bool PerformMaintenance()
		{
			if( type == null || type.isValidAndHasValue == false ) {
				return false;
			}
			quantity = Math.Min( quantity, type.entity.maximum);
			// no need to test for minimum
			return true;
		}
	}
}
