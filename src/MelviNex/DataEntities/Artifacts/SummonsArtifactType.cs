/*
 * Defines an artifact holding a summons time percentage, default 0.8, that is unlocked through a
 * premium purchase.
 */
using System;
using Core;
using Core.Data.Annotations;
using Core.Data.Entities;
using MelviNex.DataEntities.Abilities;

namespace MelviNex.DataEntities.Artifacts {
	[DisplayName("Summons Artifact")]
	public class SummonsArtifactType : ArtifactType {
		[DisplayName("Summons Time Percentage")]
		public float summonsPercentage = 0.8f;
		
		public override void OnUnlock(TitleDialogueBox a_dialogue, Action a_onUnlock) {
			// Charges the purchase to Player.Wallet and runs a_onUnlock only on Success.
			// NotEnoughFunds returns after the gold prompt without logging, and other results are
			// logged and shown as an error.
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
