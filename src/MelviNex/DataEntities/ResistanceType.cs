/*
 * Base for data-defined resistances: subclasses change a target's stats in Apply and undo that
 * same change in Revert.
 */
namespace MelviNex.DataEntities
{
    using Core.Data.Annotations;
    using Core.Data.Entities;
    using JsonFx.Json;

    [JsonPolymorphic]
    [DisplayName("Resistances")]
    public abstract class ResistanceType : RootEntity
    {
        #region Behaviour

        public abstract void Apply(Targetable target);

        /// <summary>
        /// Must undo exactly what Apply did.
        /// </summary>
        public abstract void Revert(Targetable target);

        public override string ToString()
        {
            return this.entityId;
        }

        #endregion
    }
}
