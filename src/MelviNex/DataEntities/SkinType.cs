/*
 * Purchasable skin entry holding a prefab reference, references to name and description strings,
 * and pricing data; its entity id also serves as its stock id.
 */
namespace MelviNex.DataEntities
{
    using System;
    using Core.Data.Annotations;
    using Core.Data.Entities;
    using Services.Data;

    [Serializable]
    [DisplayName("Skins")]
    public class SkinType : RootEntity, IPurchasable
    {
        [DisplayName("Skin")]
        [PrefabReference]
        public string skin;

        [DisplayName("Name")]
        public EntityRef<StringType> name;

        [DisplayName("Description")]
        public EntityRef<StringType> description;

        [DisplayName("Gold Cost")]
        public int goldCost;

        [DisplayName("Free")]
        public bool isFree;

        [DisplayName("Hidden")]
        public bool isHidden;

        #region Properties

        public int? goldValue
        {
            // A zero gold cost reports no gold price at all. For example, a goldCost of 250 gives
            // 250, and a goldCost of 0 gives null.
            get { return this.goldCost == 0 ? (int?)null : this.goldCost; }
        }

        [DisplayName("IAP Product ID")]
        public string iapProductId;

        public string stockId
        {
            // Uses the entity id, so renaming the entity also changes the stock id.
            get { return this.entityId; }
        }

        public string stockType
        {
            // Every skin reports the same fixed stock type.
            get { return "Skin"; }
        }
        #endregion

        public override string ToString()
        {
            return this.entityId;
        }
    }
}
