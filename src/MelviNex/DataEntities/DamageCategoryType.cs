/*
 * A damage category entity whose display text is an optional name, falling back to the entity id.
 */
using Core.Data.Annotations;
using Core.Data.Entities;

namespace MelviNex.DataEntities
{
    [System.Serializable]
    [DisplayName("Damage Categories")]
    public class DamageCategoryType : RootEntity
    {
        [DisplayName("Display Name")]
        public string displayName;

        #region Overrides

        /// <summary>
        /// A null or empty displayName yields entityId.
        /// </summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(this.displayName))
            {
                return this.entityId;
            }
            return this.displayName;
        }

        #endregion
    }
}
