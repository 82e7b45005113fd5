/*
 * Declares an abstract, JSON-polymorphic currency pack entity with shared display, ordering,
 * quantity and store fields. Two concrete subclasses add no members and differ only in their type
 * and display name.
 */
using Core.Data.Annotations;
using Core.Data.Entities;
using JsonFx.Json;

namespace MelviNex.DataEntities.CurrencyPacks
{
    /// <summary>
    /// Has no members of its own: the concrete type is what marks a pack as gold rather than
    /// identify scrolls.
    /// </summary>
    [System.Serializable]
    [DisplayName("Gold Pack")]
    public class GoldCurrencyPackType : CurrencyPackType
    {
    }
}
namespace MelviNex.DataEntities.CurrencyPacks
{
    [System.Serializable]
    [DisplayName("Identify Scroll Pack")]
    public class IdentifyCurrencyPackType : CurrencyPackType
    {
    }
}
namespace MelviNex.DataEntities
{
    [System.Serializable]
    [DisplayName("Currency Packs")]
    [JsonPolymorphic]
    public abstract class CurrencyPackType : RootEntity
    {
        [DisplayName("Name")]
        public EntityRef<StringType> name;

        [DisplayName("Icon")]
        public EntityRef<IconType> icon;

        [DisplayName("Order")]
        public int order = 0;

        [DisplayName("Pre-selected")]
        public bool preSelected = false;

        [DisplayName("Quantity")]
        public int quantity;

        [DisplayName("Description")]
        public EntityRef<StringType> description;

        [DisplayName("Currency Name")]
        public EntityRef<StringType> currencyName;

        [DisplayName("IAP Product Id")]
        public string iapProductId;

        #region Public Properties

        /// <summary>
        /// Both subclasses report the same stock type "CurrencyPack", so only the entity id tells
        /// packs apart here.
        /// </summary>
        public string stockId
        {
            get { return this.entityId; }
        }

        public string stockType
        {
            get { return "CurrencyPack"; }
        }

        #endregion
    }
}
