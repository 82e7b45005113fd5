/*
 * Defines an artifact that grants free resurrects and is unlocked through a premium purchase.
 */
using System;
using Core;
using Core.Data.Annotations;
using Core.Data.Entities;
using MelviNex.DataEntities;

namespace MelviNex.DataEntities.Artifacts {
	[DisplayName("Resurrect Artifact")]
	public class ResurrectArtifactType : ArtifactType {
		[DisplayName("Number Of Free Resurrects")]
		public int numberOfFreeResurrects;
		
		public override void OnPlayerSpawned(Player a_player) {
			// Adds to the player's count rather than setting it, so the grant stacks with
			// resurrects already held.
			a_player.freeResurrects += numberOfFreeResurrects;
		}
		
		/// <summary>
		/// Calls a_onUnlock only on Success. NotEnoughFunds opens a gold-pack prompt whose callback
		/// reports a cancellation event, and any other result is logged and shown as a localised
		/// error with the result appended.
		/// </summary>
		public override void OnUnlock(TitleDialogueBox a_dialogue, Action a_onUnlock) {
			PurchaseResult purchase = Service.Data.StoreService.Purchase(premiumPurchase.entity, Player.Wallet);
			
			if (purchase == PurchaseResult.Success) {
				a_onUnlock();
				return;
			}
			
			if (purchase == PurchaseResult.NotEnoughFunds) {
				GoldCurrencyPackMenu.Instance.ShowInsufficentGoldPrompt(() => Env.Reporting.Event(ReportingEvents.UnlockArtifactSlotCancelled));
				return;
			}
			
			Env.Logger.LogError(purchase);
			
			a_dialogue.ShowDialogueBox(Service.GetLocalisedString("PURCHASE_ERROR") + " - " + purchase, null, Service.GetLocalisedString("OK"), false);
		}
	}
}
