/*
 * Marketing entry whose action runs the base action and then opens its url with
 * Application.OpenURL; its button text key is GO.
 */
using Core.Data.Annotations;
using UnityEngine;

namespace MelviNex.DataEntities.Marketing
{
    [DisplayName("Clickthrough")]
    public class ClickthroughMarketingType : MarketingType
    {
        [DisplayName("Url")]
        public string url;

        public override void Action()
        {
            base.Action();
            Application.OpenURL(url);
        }

        public override string ActionLanguageKey()
        {
            return "GO";
        }
    }
}
