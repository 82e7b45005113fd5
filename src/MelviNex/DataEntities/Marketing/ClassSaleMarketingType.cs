/*
 * Marketing entry for a class sale: its action runs the base action, then brings in the
 * ClassSelect panel when a panel manager exists, and its button text key is PURCHASE.
 */
using Core;
using Core.Data.Annotations;
using Core.Data.Entities;
using UnityEngine;

namespace MelviNex.DataEntities.Marketing
{
    [DisplayName("Class Sale")]
    public class ClassSaleMarketingType : MarketingType
    {
        [DisplayName("Class")]
        public EntityRef<ClassType> trialClass;

        [DisplayName("Gold Multiplier")]
        public float goldMultiplier;

        public override void Action()
        {
            base.Action();
            if (UIPanelManager.instance != null)
            {
                UIPanelManager.instance.BringIn("ClassSelect");
            }
        }

        public override string ActionLanguageKey()
        {
            return "PURCHASE";
        }
    }
}
