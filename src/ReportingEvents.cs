/*
 * Supplies the event names and argument keys used for analytics reporting. Each ReportingEvents
 * property builds its name on every read by putting "trusted_" or "untrusted_" in front of a fixed
 * suffix, chosen by Env.isDeviceSecure at that moment. As a result, every event is reported under
 * two names depending on device state. ReportingArgs holds plain, unprefixed argument keys. Events
 * are grouped by flow: account linking, sharing, quests, characters, purchases of gold, classes
 * and skins, slot and page unlocks, summons, currency packs, consumables and marketing.
 */
using System;
using Core;
using System.Security;
using System.Security.Permissions;

public static class ReportingEvents
{
    /// <summary>
    /// Evaluated on every read rather than cached, so a change in Env.isDeviceSecure shows up in
    /// the next name. On a secure device "quest_start" is reported as "trusted_quest_start";
    /// otherwise it is "untrusted_quest_start".
    /// </summary>
    private static String prefix
    {
        get
        {
            return Env.isDeviceSecure ? "trusted_" : "untrusted_";
        }
    }

	/// <summary>
	/// The linked and unlinked tavern visits are separate names, "visit_tavern_unlinked" and
	/// "visit_tavern", and both still carry the trust prefix.
	/// </summary>
	public static string VisitTavernUnlinked {
		get {
			return prefix + "visit_tavern_unlinked";
		}
	}

    public static string VisitTavern {
        get {
            return prefix + "visit_tavern"; 
        }
    }

    /// <summary>
    /// The linking outcomes share the "link_to_facebook_" stem after the prefix, but the start
    /// event is "start_link_to_facebook", so a filter on the stem alone misses the start.
    /// </summary>
    public static string StartLinkToFacebook
    {
        get
        {
            return prefix + "start_link_to_facebook";
        }
    }

    public static string LinkToFacebookSuccess
    {
        get
        {
            return prefix + "link_to_facebook_success";
        }
    }

    public static string LinkToFacebookFailed
    {
        get
        {
            return prefix + "link_to_facebook_failed";
        }
    }

    public static string LinkToFacebookCancelled
    {
        get
        {
            return prefix + "link_to_facebook_cancelled";
        }
    }

    public static string LinkToFacebookExistingProfile
    {
        get
        {
            return prefix + "link_to_facebook_existing_profile";
        }
    }

    public static string LinkToFacebookRetry
    {
        get
        {
            return prefix + "link_to_facebook_retry";
        }
    }



    /// <summary>
    /// The share-sheet and tweet-start names are snake_case; the two outcome names that follow are
    /// not.
    /// </summary>
    public static string UsedTweetSheet
    {
        get
        {
            return prefix + "used_tweet_sheet";
        }
    }

    public static string StartTweet
    {
        get
        {
            return prefix + "start_tweet";
        }
    }

    /// <summary>
    /// The outcome names are camelCase, so a secure device reports "trusted_tweetSuccess" and
    /// reports must match that exact spelling.
    /// </summary>
    public static string TweetSuccess
    {
        get
        {
            return prefix + "tweetSuccess";
        }
    }

    public static string TweetFailed
    {
        get
        {
            return prefix + "tweetFailed";
        }
    }



    /// <summary>
    /// Quest names share the "quest_" stem. Replays use their own start name, "quest_replay_start",
    /// rather than "quest_start".
    /// </summary>
    public static string QuestRetried
    {
        get
        {
            return prefix + "quest_retried";
        }
    }

    public static string QuestFailed
    {
        get
        {
            return prefix + "quest_failed";
        }
    }

    public static string QuestCompleted
    {
        get
        {
            return prefix + "quest_completed";
        }
    }

    public static string QuestStart
    {
        get
        {
            return prefix + "quest_start";
        }
    }

    public static string QuestLoaded
    {
        get
        {
            return prefix + "quest_loaded";
        }
    }

    public static string QuestReplayStart
    {
        get
        {
            return prefix + "quest_replay_start";
        }
    }

    /// <summary>
    /// A single completion name for the whole game, separate from the per-quest "quest_completed".
    /// </summary>
    public static string GameCompleted
    {
        get
        {
            return prefix + "game_completed";
        }
    }

    /// <summary>
    /// Character names share the "character_" stem. The resurrection prompt has three follow-up
    /// names: success, cancel, or going to buy more gold.
    /// </summary>
    public static string CharacterLevelUp
    {
        get
        {
            return prefix + "character_level_up";
        }
    }

    public static string CharacterDeath
    {
        get
        {
            return prefix + "character_death";
        }
    }

    public static string CharacterResurrectPrompt
    {
        get
        {
            return prefix + "character_resurrect_prompt";
        }
    }

    public static string CharacterResurrectSuccessful
    {
        get
        {
            return prefix + "character_resurrect_successful";
        }
    }

    public static string CharacterResurrectCancelled
    {
        get
        {
            return prefix + "character_resurrect_cancelled";
        }
    }

    public static string CharacterResurrectPurchaseMoreGold
    {
        get
        {
            return prefix + "character_resurrect_purchase_more_gold";
        }
    }



    /// <summary>
    /// Gold purchase names trace the store flow: menu opened and closed, a start, and then one of
    /// four endings (successful, failed, offline or cancelled).
    /// </summary>
    public static string PurchaseGoldMenuOpened
    {
        get
        {
            return prefix + "purchase_gold_menu_opened";
        }
    }

    public static string PurchaseGoldMenuClosed
    {
        get
        {
            return prefix + "purchase_gold_menu_closed";
        }
    }

    public static string PurchaseGoldStarted
    {
        get
        {
            return prefix + "purchase_gold_started";
        }
    }

    public static string PurchaseGoldSuccessful
    {
        get
        {
            return prefix + "purchase_gold_successful";
        }
    }
    
    public static string PurchaseGoldFailed
    {
        get
        {
            return prefix + "purchase_gold_failed";
        }
    }
    
    public static string PurchaseGoldOffline
    {
        get
        {
            return prefix + "purchase_gold_offline";
        }
    }

    public static string PurchaseGoldCancelled
    {
        get
        {
            return prefix + "purchase_gold_cancelled";
        }
    }



    /// <summary>
    /// Class purchases reuse the four gold-purchase endings, plus two names that record whether a
    /// token or money paid for the class.
    /// </summary>
    public static string PurchaseClassStart
    {
        get
        {
            return prefix + "purchase_class_start";
        }
    }

    public static string PurchaseClassCancelled
    {
        get
        {
            return prefix + "purchase_class_cancelled";
        }
    }

    public static string PurchaseClassSuccessful
    {
        get
        {
            return prefix + "purchase_class_successful";
        }
    }

    public static string PurchaseClassFailed
    {
        get
        {
            return prefix + "purchase_class_failed";
        }
    }

    public static string PurchaseClassOffline
    {
        get
        {
            return prefix + "purchase_class_offline";
        }
    }

    public static string PurchaseClassWithToken
    {
        get
        {
            return prefix + "purchase_class_with_token";
        }
    }

    public static string PurchaseClassWithMoney
    {
        get
        {
            return prefix + "purchase_class_with_money";
        }
    }


    /// <summary>
    /// Skin purchases have a start, the same four endings, the payment kind (gold or money) and a
    /// detour to buy more gold.
    /// </summary>
    public static string PurchaseSkinStart
    {
        get
        {
            return prefix + "purchase_skin_start";
        }
    }


    public static string PurchaseSkinCancelled
    {
        get
        {
            return prefix + "purchase_skin_cancelled";
        }
    }

    public static string PurchaseSkinSuccessful
    {
        get
        {
            return prefix + "purchase_skin_successful";
        }
    }

    public static string PurchaseSkinFailed
    {
        get
        {
            return prefix + "purchase_skin_failed";
        }
    }

    public static string PurchaseSkinOffline
    {
        get
        {
            return prefix + "purchase_skin_offline";
        }
    }
    
    public static string PurchaseSkinWithGold
    {
        get
        {
            return prefix + "purchase_skin_with_gold";
        }
    }

    public static string PurchaseSkinWithMoney
    {
        get
        {
            return prefix + "purchase_skin_with_money";
        }
    }

    public static string PurchaseSkinPurchaseMoreGold
    {
        get
        {
            return prefix + "purchase_skin_purchase_more_gold";
        }
    }
    


    /// <summary>
    /// Identify-slot unlock names cover the prompt, success, failure and cancel.
    /// </summary>
    public static string UnlockIdentifySlotPrompt
    {
        get
        {
            return prefix + "unlock_identify_slot_prompt";
        }
    }

    public static string UnlockIdentifySlotSuccessful
    {
        get
        {
            return prefix + "unlock_identify_slot_successful";
        }
    }

    public static string UnlockIdentifySlotFailed
    {
        get
        {
            return prefix + "unlock_identify_slot_failed";
        }
    }

    public static string UnlockIdentifySlotCancelled
    {
        get
        {
            return prefix + "unlock_identify_slot_cancelled";
        }
    }
    
	public static string UnlockIdentifySlotNotEnoughFunds
	{
		get
		{
			return prefix + "unlock_identify_slot_cancelled";
		}
	}

    /// <summary>
    /// The artifact-slot, stash-page and hurry-summons groups share one shape: prompt, successful,
    /// cancelled and purchase_more_gold.
    /// </summary>
    public static string UnlockArtifactSlotPrompt
    {
        get
        {
            return prefix + "unlock_artifact_slot_prompt";
        }
    }

    public static string UnlockArtifactSlotSuccessful
    {
        get
        {
            return prefix + "unlock_artifact_slot_successful";
        }
    }

    public static string UnlockArtifactSlotCancelled
    {
        get
        {
            return prefix + "unlock_artifact_slot_cancelled";
        }
    }

    public static string UnlockArtifactSlotPurchaceMoreGold
    {
        get
        {
            return prefix + "unlock_artifact_slot_purchase_more_gold";
        }
    }

    public static string UnlockStashPagePrompt
    {
        get
        { 
            return prefix + "unlock_stash_page_prompt";
        }
    }

    public static string UnlockStashPageSuccessful
    {
        get
        {
            return prefix + "unlock_stash_page_successful";
        }
    }

    public static string UnlockStashPageCancelled
    {
        get
        {
            return prefix + "unlock_stash_page_cancelled";
        }
    }

    public static string UnlockStashPagePurchaseMoreGold
    {
        get
        {
            return prefix + "unlock_stash_page_purchase_more_gold";
        }
    }

    public static string HurrySummonsPrompt
    {
        get
        {
            return prefix + "hurry_summons_prompt";
        }
    }

    public static string HurrySummonsSuccessful
    {
        get
        {
            return prefix + "hurry_summons_successful";
        }
    }

    public static string HurrySummonsCancelled
    {
        get
        {
            return prefix + "hurry_summons_cancelled";
        }
    }

    public static string HurrySummonsPurchaseMoreGold
    {
        get
        {
            return prefix + "hurry_summons_purchase_more_gold";
        }
    }



    /// <summary>
    /// Currency pack names share the "purchase_currency_pack_" stem after the prefix.
    /// </summary>
    public static string PurchaseCurrencyPackPrompt
    {
        get
        {
            return prefix + "purchase_currency_pack_prompt";
        }
    }

    public static string PurchaseCurrencyPackSuccessful
    {
        get
        { 
            return prefix + "purchase_currency_pack_prompt";
        }
    }

    public static string PurchaseCurrencyPackCancelled
    {
        get
        {
            return prefix + "purchase_currency_pack_prompt";
        }
    }

    public static string PurchaseCurrencyPackPurchaseMoreGold
    {
        get
        {
            return prefix + "purchase_currency_pack_purchase_more_gold";
        }
    }

    /// <summary>
    /// Consumable purchases have only prompt, success and cancel names, with no offline or
    /// more-gold name.
    /// </summary>
    public static string PurchaseConsumablePrompt
    {
        get
        {
            return prefix + "purchase_consumable_prompt";
        }
    }

    public static string PurchaseConsumableSuccessful
    {
        get
        {
            return prefix + "purchase_consumable_successful";
        }
    }

    public static string PurchaseConsumableCancelled
    {
        get
        {
            return prefix + "purchase_consumable_cancelled";
        }
    }


    /// <summary>
    /// Class unlocks are kept apart from the "purchase_class_" names above, and their top-up path
    /// is for gems ("unlock_class_purchase_more_gems") rather than gold.
    /// </summary>
    public static string UnlockClassPrompt
    {
        get
        {
            return prefix + "unlock_class_prompt";
        }
    }

    public static string UnlockClassSuccessful
    {
        get
        {
            return prefix + "unlock_class_successful";
        }
    }

    public static string UnlockClassCancelled
    {
        get
        {
            return prefix + "unlock_class_cancelled";
        }
    }

    public static string UnlockClassPurchaseMoreGems
    {
        get
        {
            return prefix + "unlock_class_purchase_more_gems";
        }
    }

    /// <summary>
    /// These names are not tied to one item: any spend of gold, and the first purchase made after
    /// buying gold.
    /// </summary>
    public static string PurchaseWithGold
    {
        get
        {
            return prefix + "purchase_with_gold";
        }
    }

    public static string FirstPurchaseAfterGoldPurchase
    {
        get
        {
            return prefix + "first_purchase_after_gold_purchase";
        }
    }

    public static string HeroesCallStarted
    {
        get
        {
            return prefix + "heroes_call_started";
        }
    }

    /// <summary>
    /// Impressions and clicks are separate names and can be paired with the MarketingId argument
    /// key below.
    /// </summary>
    public static string MarketingImpression
    {
        get
        {
            return prefix + "marketing_impression";
        }
    }

    public static string MarketingClick
    {
        get
        {
            return prefix + "marketing_click";
        }
    }
}

/// <summary>
/// Argument keys carry no trust prefix. They are readonly fields set once, unlike the event names,
/// which are rebuilt on each read.
/// </summary>
public static class ReportingArgs
{
    public static readonly string Error = "error";
    public static readonly string FreeAction = "free_action";
    public static readonly string NumberOfGems = "number_of_gems";
    public static readonly string LinkToFacebookError = "link_to_facebook_error";
    public static readonly string CharacterLevel = "character_level";
    public static readonly string QuestId = "quest_id";
    public static readonly string ArtifactId = "artifact_id";
    public static readonly string StashPageIndex = "stash_page_index";
    public static readonly string GoldPackId = "gold_pack_id";
    public static readonly string GoldAmount = "gold_amount";
    public static readonly string NumberOfScrolls = "number_of_scrolls";
    public static readonly string Class = "class";
    public static readonly string PurchaseValue = "purchase_value";
    public static readonly string StockId = "stock_id";
    public static readonly string PlayerLevel = "player_level";
    public static readonly string PlayerDiffiulty = "player_difficulty";
    public static readonly string Skin = "skin";
    public static readonly string MarketingId = "marketing_id";
    public static readonly string AppCracked = "app_cracked";
    public static readonly string DeviceSecure = "device_secure";
    public static readonly string DeviceType = "device_type";
    public static readonly string DeviceName = "device_name";
    public static readonly string DataHash = "data_hash";
    public static readonly string DeviceModel = "device_model";
    public static readonly string UnlockingExistingCharacter = "unlocking_existing_character";
}
