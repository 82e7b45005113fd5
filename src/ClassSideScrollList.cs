/*
 * Drives a character-class picker built on a side-scrolling list. On enable it may show a
 * promotional full-screen ad, starts the purchase manager and rebuilds the list from the ClassType
 * data set plus inspector-defined placeholder classes. Snapping to an item refreshes the name,
 * description and button text and updates the hero symbol display. Pressing the button either
 * creates a character of the selected class at the chosen difficulty and loads its active quest,
 * or starts an unlock for a locked class without a trial. An unlock spends a class credit or makes
 * a store purchase, then commits and offers to create the character, re-entering the button
 * handler.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using MelviNex.DataEntities;
using MelviNex.DataEntities.Marketing;
using MelviNex.GameState.Entities;
using Core;
using MelviNex.Services.Data;

public class ClassSideScrollList : MonoBehaviour 
{
    /// <summary>
    /// Inspector-defined placeholder for a class not in the data set; its name is localised for
    /// display, and its model name backs the list item's model when the item has no ClassType.
    /// </summary>
    [Serializable]
    public class FutureClass
    {
        [SerializeField] public string m_name = null;
        [SerializeField] public string m_modelName = null;
        [SerializeField] public Material m_material = null;
    }

    [SerializeField] protected UISideScrollList m_scrollList;

    [SerializeField] protected UIButton m_button;
    [SerializeField] protected SpriteText m_buttonText;
    [SerializeField] protected SpriteText m_nameText;
    [SerializeField] protected SpriteText m_descriptionText;
    [SerializeField] private UIPanel m_characterSelectPanel;
    [SerializeField] protected MapsMenuQuestLoader m_questLoader;
    [SerializeField] protected Currency m_currencyPanel;
    [SerializeField] private DifficultySelect m_difficultySelect;
    [SerializeField] private bool showAds;
    [SerializeField] protected HeroSymbolDisplay m_heroSymbolDisplay;

    [SerializeField] protected string m_createText = "CREATE";
    [SerializeField] protected string m_unlockText = "UNLOCK";
    [SerializeField] protected string m_unavailableText = "UNAVAILABLE";

    /// <summary>
    /// Appended after every data-set class in CreateList; their items have no ClassType, so
    /// pressing the button on them does nothing.
    /// </summary>
    [SerializeField] private List<FutureClass> m_futureClasses = new List<FutureClass>();

    /// <summary>
    /// Snapshot of the ClassType data set, retaken on each CreateList.
    /// </summary>
    private List<ClassType> classes;

    /// <summary>
    /// Null when the scroll list is unassigned or the selected item is not a
    /// ClassSideScrollListItem.
    /// </summary>
    public ClassSideScrollListItem SelectedItem
    {
        get 
        {
            if (m_scrollList != null)
            {
                return m_scrollList.SelectedItem as ClassSideScrollListItem;
            }
            return null;
        }
    }

    /// <summary>
    /// The sale ad is tried only when showAds is set and the trial ad call returns false. The
    /// purchase manager is started before the list is built and stopped again in OnDisable.
    /// </summary>
    protected void OnEnable()
    {
        if (showAds && !AdManager.Instance.ShowFullScreen<ClassTrialMarketingType>(false, false))
        {
            AdManager.Instance.ShowFullScreen<ClassSaleMarketingType>(false, false);
        }

        Service.Data.IAPManager.StartManager(RestorePurchases.PurchaseFallback);
        CreateList();
    }

    protected void OnDisable()
    {
        Service.Data.IAPManager.StopManager();
    }

    /// <summary>
    /// Rebuilds every item on each call. Removing the OnSnap and button delegates before adding
    /// them keeps a single subscription each when OnEnable runs repeatedly. Items follow the data
    /// set's order, then the future classes. For example, classes A, B, C and one future class F
    /// give [A, B, C, F]; if B is the promo class, that list goes to SplitAndShiftList with index 1
    /// before the items are added. InitFillSlots runs last, once all items are in.
    /// </summary>
    protected virtual void CreateList()
    {
        m_scrollList.ClearList();
        m_scrollList.OnSnap -= OnSnap;
        m_scrollList.OnSnap += OnSnap;

        if (m_button)
        {
            m_button.RemoveValueChangedDelegate(OnButtonPress);
            m_button.AddValueChangedDelegate(OnButtonPress);
        }
        
        // Create standard item
        classes = Env.DataSet.GetSet<ClassType>().ToList();

        List<ClassSideScrollListItem> items = new List<ClassSideScrollListItem>();

        ClassType promoClass = GetPromoClass();
        ClassSideScrollListItem promoItem = null;

        foreach (ClassType cls in classes)
        {
            ClassSideScrollListItem item = new ClassSideScrollListItem();
            item.ClassType = cls;
            items.Add(item);

            if (cls == promoClass)
            {
                promoItem = item;
            }
        }

        foreach (FutureClass cls in m_futureClasses)
        {
            ClassSideScrollListItem item = new ClassSideScrollListItem();
            item.FutureClassType = cls;
            items.Add(item);
        }

        if (promoItem != null)
        {
            items = m_scrollList.SplitAndShiftList(items, items.IndexOf(promoItem));
        }

        foreach (ClassSideScrollListItem item in items)
        {
            m_scrollList.AddItem(item);
        }

        m_scrollList.InitFillSlots();
    }

    /// <summary>
    /// Reports the start of a purchase, then chooses the path. Any positive classCredits spends a
    /// token; otherwise the class is bought through the store. isExistingCharacter here only feeds
    /// the start report.
    /// </summary>
    protected void ProcessClassUnlock(ClassType a_classType, bool isExistingCharacter, Action<bool> callback)
    {
        Env.Reporting.Event(ReportingEvents.PurchaseClassStart, ReportingArgs.Class, a_classType.entityId, ReportingArgs.UnlockingExistingCharacter, isExistingCharacter.ToString());

        if (Service.Data.GameState.Profile.classCredits > 0)
        {
            ProcessClassUnlockToken(a_classType, isExistingCharacter, callback);
        }
        else
        {
            ProcessClassUnlockMoney(a_classType, isExistingCharacter, callback);
        }
    }

    /// <summary>
    /// Asks the player to confirm a free unlock. On OK one credit is removed and UnlockClass runs
    /// on the currently selected item; on cancel only a cancellation event is reported.
    /// </summary>
    protected void ProcessClassUnlockToken(ClassType a_classType, bool isExistingCharacter, Action<bool> callback)
    {
        Env.Reporting.Event(ReportingEvents.PurchaseClassWithToken, ReportingArgs.Class, a_classType.entityId);

        TitleDialogueBox.Instance.ShowDialogueBox(String.Format(Service.GetLocalisedString("UNLOCK_CLASS_FREE_PROMPT"), Service.GetLocalisedString(a_classType.name)), () =>
        {
            Env.Reporting.Event(ReportingEvents.PurchaseClassSuccessful, ReportingArgs.Class, a_classType.entityId);
            Service.Data.GameState.Profile.classCredits--;
            UnlockClass();
        }, Service.GetLocalisedString("OK"), () =>
        {
            Env.Reporting.Event(ReportingEvents.PurchaseClassCancelled, ReportingArgs.Class, a_classType.entityId);
        }, Service.GetLocalisedString("CANCEL"), false);
    }

    /// <summary>
    /// The purchase is wrapped in doPurchase so it runs at once when product data is already
    /// fetched, or after FetchPurchaseData succeeds. A failed fetch shows an error and passes false
    /// to callback.
    /// </summary>
    protected void ProcessClassUnlockMoney(ClassType a_classType, bool isExistingCharacter, Action<bool> callback) 
    {
        Action doPurchase = () =>
        {
            // The class's position in the data set becomes a suffix for a per-class event name;
            // index 2 reports PurchaseClassWithMoney followed by "2".
            int index = Env.DataSet.GetSet<ClassType>().ToList().IndexOf(a_classType);

            Env.Reporting.Event(ReportingEvents.PurchaseClassWithMoney, ReportingArgs.Class, a_classType.entityId);
            Env.Reporting.Event(ReportingEvents.PurchaseClassWithMoney + index.ToString());

            // This progress dialog stays up until the store callback closes it.
            TitleDialogueBox.Instance.ShowDialogueBox(Service.GetLocalisedString("PURCHASING"), true);

            int quantity = 1;

            Service.Data.IAPManager.Purchase(a_classType.iapProductId, quantity, (error, result) =>
            {
                // Closed before branching so each result's own dialog, or none, replaces it.
                TitleDialogueBox.Instance.Close();

                // A null or empty error counts as success: the result is audited against the
                // class, the class is unlocked, and callback gets true.
                if (String.IsNullOrEmpty(error))
                {
                    Env.Reporting.Event(ReportingEvents.PurchaseClassSuccessful, ReportingArgs.Class, a_classType.entityId);
                    Service.Data.GameState.Audit(a_classType, result);
                    Debug.Log("Purchase successful");
                    UnlockClass();
                    
                    if (callback != null)
                    {
                        callback(true);
                    }
                }
                else if (error == MelviNex.Services.Data.IAPManager.ErrorCancelled)
                {
                    // A cancelled purchase is reported and returns false without showing any
                    // dialog.
                    Env.Reporting.Event(ReportingEvents.PurchaseClassCancelled, ReportingArgs.Class, a_classType.entityId);
                    Env.Logger.Log("Class Purchase cancelled - " + error);

                    if (callback != null)
                    {
                        callback(false);
                    }
                }
                else if (error == MelviNex.Services.Data.IAPManager.ErrorOffline)
                {
                    Env.Reporting.Event(ReportingEvents.PurchaseClassOffline, ReportingArgs.Class, a_classType.entityId);
                    Env.Logger.Log("Cannot class purchase while not online - " + error);
                    TitleDialogueBox.Instance.ShowDialogueBox(Service.GetLocalisedString("PURCHASE_OFFLINE"), null, Service.GetLocalisedString("OK"), true);

                    if (callback != null)
                    {
                        callback(false);
                    }
                }
                else
                {
                    // Any other error string goes to reporting and the log, and a generic failure
                    // dialog is shown.
                    Env.Reporting.Event(ReportingEvents.PurchaseClassFailed, ReportingArgs.Class, a_classType.entityId, ReportingArgs.Error, error);
                    Env.Logger.Log("Class Purchase failed - " + error);
                    TitleDialogueBox.Instance.ShowDialogueBox(Service.GetLocalisedString("PURCHASE_FAIL"), null, Service.GetLocalisedString("OK"), true);
                    if (callback != null)
                    {
                        callback(false);
                    }
                }
            }); 
        };

        if (Service.Data.IAPManager.hasFetchedData)
        {
            doPurchase();
        }
        else
        {
            Service.Data.IAPManager.FetchPurchaseData(TitleDialogueBox.Instance, ok =>
            {
                if (ok)
                {
                    doPurchase();
                }
                else
                {
                    TitleDialogueBox.Instance.ShowDialogueBox(Service.GetLocalisedString("IAP_FETCH_FAILED"), null, Service.GetLocalisedString("OK"), true);

                    if (callback != null)
                    {
                        callback(false);
                    }
                }
            });
        }
    }

    /// <summary>
    /// obj is ignored, which lets OnCreate call this with null. A locked class with no trial goes
    /// to the unlock flow. An unlocked or trial class creates a character at the selected
    /// difficulty, makes it active, commits, and loads that character's active quest. Nothing more
    /// happens when CreateAndAddToProfile returns null.
    /// </summary>
    protected virtual void OnButtonPress(IUIObject obj)
    {
        ClassType classType = SelectedItem.ClassType;

        if (classType != null)
        {
            if (!Service.Data.GameState.Profile.isUnlocked(classType) && !Service.Data.MarketingService.IsAvailableForTrial(classType))
            {
                ProcessClassUnlock(classType, false, null);
            }
            else
            {
                // Create character
                CharacterData character = Service.Data.CharacterManager.CreateAndAddToProfile(classType, m_difficultySelect.SelectedDifficulty);

                if (character != null)
                {
                    Service.Data.CharacterManager.SetActive(character);
                    Service.Data.GameState.Commit( CommitPolicyType.CreateCharacter );

                    QuestData activeQuest = Service.Data.SummonsManager.GetActiveQuest(Service.Data.GameState.Profile.activeCharacter);
                    m_questLoader.LoadQuest(activeQuest);
                }
            }
        }
    }

    /// <summary>
    /// Acts on whichever item is selected when it runs, not on a class passed in, so it unlocks the
    /// class selected when the confirm or store callback fires. The profile is committed before the
    /// dialog appears. The dialog's OK calls OnCreate, which re-enters OnButtonPress and, with the
    /// class now unlocked, creates the character.
    /// </summary>
    private void UnlockClass()
    {
        ClassType classType = SelectedItem.ClassType;

        Env.Reporting.Event(ReportingEvents.UnlockClassPrompt, ReportingArgs.Class, classType.name.ToString());

        Env.Logger.Log("Purchased class " + classType.name);

        Service.Data.GameState.Profile.Unlock(classType);

        Env.Reporting.Event(ReportingEvents.UnlockClassSuccessful);

        Service.Data.GameState.Commit(CommitPolicyType.CreateCharacter);

        // A count of exactly two picks the first-unlock message; any other count shows the generic
        // message naming the class.
        if (Service.Data.GameState.Profile.unlockedClasses.Count == 2)
        {
            TitleDialogueBox.Instance.ShowDialogueBox(Service.GetLocalisedString("FIRST_CHARACTER_UNLOCK"), OnCreate, Service.GetLocalisedString("OK"), false);
        }
        else
        {
            TitleDialogueBox.Instance.ShowDialogueBox(string.Format(Service.GetLocalisedString("CLASS_UNLOCKED"), Service.GetLocalisedString(classType.name)), OnCreate, Service.GetLocalisedString("OK"), false);
        }
    }

    /// <summary>
    /// Lets a dialog's OK action reuse the button handler without a UI object.
    /// </summary>
    private void OnCreate()
    {
        OnButtonPress(null);
    }

    /// <summary>
    /// A null item only refreshes the scroll list. Data-set classes go through UpdateClass, and
    /// placeholder classes show fixed unavailable and coming-soon text.
    /// </summary>
    protected virtual void Refresh(ClassSideScrollListItem a_item)
    {
        if (a_item != null)
        {
            ClassType classType = a_item.ClassType;

            if (classType != null)
            {
                UpdateClass(classType);
            }
            else if (a_item.FutureClassType != null)
            {
                m_nameText.Text = Service.GetLocalisedString(a_item.FutureClassType.m_name);
                m_buttonText.Text = Service.GetLocalisedString(m_unavailableText);
                m_descriptionText.Text = Service.GetLocalisedString("COMING_SOON");
            }
        }
        
        m_scrollList.Refresh();
    }

    /// <summary>
    /// Button text priority is create text for unlocked or trial classes, then the store price,
    /// then the unlock text. With data fetched, a CurrencyCode of "USD" and a Price of 4.5 show
    /// "USD4.50". When data is not fetched yet it is requested, and on success UpdateClass runs
    /// again; the description below is set at once either way.
    /// </summary>
    private void UpdateClass(ClassType a_classType)
    {
        bool isUnlocked = Service.Data.GameState.Profile.isUnlocked(a_classType);

        m_nameText.Text = Service.GetLocalisedString(a_classType.name);

        if (isUnlocked || Service.Data.MarketingService.IsAvailableForTrial(a_classType))
        {
            m_buttonText.Text = Service.GetLocalisedString(m_createText);
        }
        else if (Service.Data.IAPManager.hasFetchedData)
        {
            MelviNex.Services.Data.IAPManager.ProductInfo productInfo = Service.Data.IAPManager.GetProductData(a_classType.iapProductId);

            if (productInfo != null)
            {
                m_buttonText.Text = productInfo.CurrencyCode + productInfo.Price.ToString("0.00");
            }
            else
            {
                m_buttonText.Text = Service.GetLocalisedString(m_unlockText);
            }
        }
        else
        {
            Service.Data.IAPManager.FetchPurchaseData(TitleDialogueBox.Instance, ok =>
            {
                if (ok)
                {
                    UpdateClass(a_classType);
                }
                else
                {
                    m_buttonText.Text = Service.GetLocalisedString(m_unlockText);
                }
            });
        }

        m_descriptionText.Text = Service.GetLocalisedString(a_classType.classDescription);
    }

    /// <summary>
    /// Passing the item's ClassType also covers placeholder items, whose null ClassType clears the
    /// shown symbol.
    /// </summary>
    protected virtual void OnSnap(int a_index, UISideScrollListItem a_item)
    {
        ClassSideScrollListItem item = a_item as ClassSideScrollListItem;
        Refresh(item);

        if (m_heroSymbolDisplay != null)
        {
            m_heroSymbolDisplay.Class = item.ClassType;
        }
    }

    /// <summary>
    /// A pending trial offer takes precedence over a sale. Each offer is read through its
    /// trialClass field, and null is returned when neither marketing type yields one.
    /// </summary>
    private ClassType GetPromoClass()
    {
        MarketingType trialMarketing = Service.Data.MarketingService.GetNextOfType<ClassTrialMarketingType>();
        ClassTrialMarketingType trial = trialMarketing as ClassTrialMarketingType;

        if (trial != null)
        {
            return (ClassType)trial.trialClass;
        }
        else
        {
            MarketingType saleMarketing = Service.Data.MarketingService.GetNextOfType<ClassSaleMarketingType>();
            ClassSaleMarketingType sale = saleMarketing as ClassSaleMarketingType;

            if (sale != null)
            {
                return (ClassType)sale.trialClass;
            }
        }

        return null;
    }
}
