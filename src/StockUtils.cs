/*
 * Offers, labels and performs the default Identify, Move and Drop operations on a stock item.
 * GetStockOperationDefault decides whether an operation is offered and binds it to OnIdentify or
 * OnMove. Drop is not offered there, though OnDrop performs it when called. A move into a Mailbox
 * is first sent through the mail service and applied only when OnSendMailComplete reports no
 * error, using the pair kept in the two static fields. Other moves apply at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;
using UnityEngine;

public static class StockUtils {
	/// <summary>
	/// Only one mail move can be pending at a time. A later one is ignored while the earlier one is
	/// being sent.
	/// </summary>
	static StockItem m_mailTo;
	/// <summary>
	/// Source item of the pending mail move, paired with m_mailTo. Both are overwritten by the next
	/// mailbox move once no send is in progress.
	/// </summary>
	static StockItem m_mailFrom;

	public static StockOperation? GetStockOperationDefault(IStockContainer a_container, StockOperationType a_opType, StockItem a_item) {
		switch(a_opType) {
		// Identify is offered only for an unidentified item. The confirmation is filled with the
		// rarity and item type names and the item's hurryGold cost.
		case StockOperationType.Identify: {
			ItemData item = a_container.GetItemData(a_item) as ItemData;
			if(item != null && !item.isIdentified) {
				return(new StockOperation {
					Type = a_opType,
					Label = a_container.GetStockOperationLabel(a_opType, a_item),
					Operation = OnIdentify,
					Confirmation = string.Format(
						Core.Service.GetLocalisedString("IDENTIFY_PROMPT"),
						Core.Service.GetLocalisedString(item.rarity.entity.name) + " " + Core.Service.GetLocalisedString(item.itemType.entity.name),
						item.hurryGold
					),
				});
			}
		} break;
		case StockOperationType.Move: {
			StockItem? destination = null;
			string sourceLabel = a_container.GetStockOperationLabel(a_opType, a_item);
			string targetLabel = null;
			// The first other container that returns a destination wins, and its label replaces
			// the source label. With no other containers, destination stays null and Move is not
			// offered.
			IEnumerable<IStockContainer> targets = a_container.Manager.EnumerateOtherStockContainers(a_container);
			if(targets.Count() > 0) {
				foreach(IStockContainer targetStockContainer in targets) {
					StockItem? target = targetStockContainer.FindStockDestination(a_item);
					if(target != null) {
						destination = target;
						targetLabel = targetStockContainer.GetStockOperationLabel(a_opType, a_item);
						break;
					}
				}
			}

			string label = string.IsNullOrEmpty(targetLabel) ? sourceLabel : targetLabel;

			// All four checks must pass: a destination was found, it is valid, the source can give
			// the item and the target can take it.
			if(destination != null
			&& destination.Value.IsValid
			&& a_container.CanGiveStockTo(a_item, destination.Value)
			&& destination.Value.Container.CanTakeStockFrom(a_item, destination.Value)) {
				return(new StockOperation {
					Type = a_opType,
					Label = label,
					Operation = OnMove,
				});
			}
		} break;
		case StockOperationType.Drop:
			return(null);
		}

		return(null);
	}

	public static string GetStockOperationLabelDefault(IStockContainer a_container, StockOperationType a_opType, StockItem a_item) {
		// A container that does not hold the item gets null. So a target using this default leaves
		// the source label in place in GetStockOperationDefault.
		if(a_item.Container == a_container) {
			switch(a_opType) {
			case StockOperationType.Identify:
				return(Core.Service.GetLocalisedString("STOCK_OP_IDENTIFY"));
			case StockOperationType.Move:
				return(Core.Service.GetLocalisedString("STOCK_OP_MOVE"));
			case StockOperationType.Drop:
				return(Core.Service.GetLocalisedString("STOCK_OP_DROP"));
			}
		}

		return(null);
	}

	public static void OnIdentify(StockItem a_item) {
		ItemData item = a_item.Container.GetItemData(a_item) as ItemData;
		if(item != null && !item.isIdentified) {
			PlayerProfile profile = Core.Service.Data.GameState.Profile;
			MelviNex.Services.Data.IWallet wallet = Player.Instance != null ? Player.Wallet : null;
			// Affordability counts wallet gold plus the active character's gold. Without a player
			// instance only the character's gold counts.
			int playerGold = profile.activeCharacter.gold + (wallet != null ? wallet.gold : 0);
			int identificationCost = item.hurryGold;

			if(playerGold >= identificationCost) {
				item.Identify();

				a_item.Container.Refresh(a_item);

				// The selection is restored only when the container is an IStockMenu, pointing at
				// the item's page and item index.
				IStockMenu menu = a_item.Container as IStockMenu;
				if(menu != null) {
					a_item.Container.Manager.ItemSelection = new StockItemSelection {
						Menu = menu,
						PageIndex = a_item.PageIndex,
						ItemIndex = a_item.ItemIndex,
					};
				}

				// With a wallet present, the cost is taken from the wallet first. The character's
				// gold is charged whatever the wallet does not cover.
				int unChargedGold = identificationCost;

				if(wallet != null) {
					int walletCharge = Mathf.Min(wallet.gold, unChargedGold);
					wallet.gold -= walletCharge;
					unChargedGold -= walletCharge;
				}

				// Example: a cost of 50 with a wallet of 30 and a character holding 40 takes 30
				// from the wallet, leaving 20 to charge the character, who ends with 20.
				profile.activeCharacter.gold -= unChargedGold;
			} else {
				// Short of gold, the currency pack prompt opens, and its callback reports
				// PurchaseCurrencyPackCancelled.
				GoldCurrencyPackMenu.Instance.ShowInsufficentGoldPrompt(delegate {
					Core.Env.Reporting.Event(ReportingEvents.PurchaseCurrencyPackCancelled);
				});
			}
		}
	}

	public static void OnMove(StockItem a_item) {
		StockItem? destination = null;
		// The destination is searched again here, taking the first one found. The only later check
		// is that it is valid.
		foreach(IStockContainer targetStockContainer in a_item.Container.Manager.EnumerateOtherStockContainers(a_item.Container)) {
			destination = targetStockContainer.FindStockDestination(a_item);
			if(destination != null) break;
		}

		if(destination != null && destination.Value.IsValid) {
			// For mailboxes, the transaction waits for the send to complete. The item stays put
			// until OnSendMailComplete reports no error. Moves are ignored while a send is in progress.
			if(destination.Value.Container is Mailbox) {
				if(Core.Service.Data.MailService.isSending) return;
				m_mailTo = destination.Value;
				m_mailFrom = a_item;

				Mailbox mailbox = destination.Value.Container as Mailbox;
				// Removing the handler before adding it keeps a single subscription even if one is
				// left from an earlier send.
				Core.Service.Data.MailService.OnSendMailComplete -= OnSendMailComplete;
				Core.Service.Data.MailService.OnSendMailComplete += OnSendMailComplete;
				Core.Service.Data.MailService.SendMail(
					mailbox.FriendData, a_item.Container.GetItemData(a_item) as ItemData
				);
				return;
			} else {
				a_item.Container.Manager.ApplyTransaction(a_item, destination.Value);
			}
		}
	}

	public static void OnDrop(StockItem a_item) {
		ItemData item = a_item.Container.GetItemData(a_item) as ItemData;
		// Dropping is refused when there is no player or item data, or while the active game state
		// is GameState_Post.
		if(Player.Instance != null && item != null && !(GameManager.Instance.ActiveGameState is GameState_Post)) {

			var lootItemPrefab = LootManager.Instance.LootItemPrefab(item);
			// The item is spawned as pooled loot at the player's position. The transaction to
			// StockItem.Empty then removes it from the container.
			LootItem loot = PoolManager.Instance[lootItemPrefab].Get(
				Player.Instance.transform.position,
				Quaternion.identity
			) as LootItem;
			loot.Item = item;
			a_item.Container.Manager.ApplyTransaction(a_item, StockItem.Empty);
		}
	}

	/// <summary>
	/// On success the stored pair is applied as a normal transaction, and on error nothing moves.
	/// The handler unsubscribes either way, so each send gets one completion.
	/// </summary>
	public static void OnSendMailComplete(string error, FriendData to, ItemData attachment) {
		if(error == null) {
			m_mailTo.Container.Manager.ApplyTransaction(m_mailFrom, m_mailTo);
		}
		Core.Service.Data.MailService.OnSendMailComplete -= OnSendMailComplete;
	}
}
