/*
 * Marketing entry for a class trial: its action runs the base action, then brings in the
 * ClassSelect panel if a panel manager exists; its button text key is TRY.
 */
using Core;
using Core.Data.Annotations;
using Core.Data.Entities;
using UnityEngine;

namespace MelviNex.DataEntities.Marketing
{
    [DisplayName("Class Trial")]
    public class ClassTrialMarketingType : MarketingType
    {
        [DisplayName("Class")]
        public EntityRef<ClassType> trialClass;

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
            return "TRY";
        }
    }
}
