/*
 * Site summary with the fixed display name "Roaming Service". ServiceUrl is null when Url is null;
 * otherwise it is Url with "/Accounts" appended, so "a/b" gives "a/b/Accounts".
 */
using Obrotro.DeliveryServices.Admin.Utils;
using System;

namespace Obrotro.DeliveryServices.Admin.RoamingModel.Events
{
    public class RoamingSiteSummary : SiteSummaryBase
    {
        public override string ServiceUrlName { get { return "Roaming Service"; } }

        public override string ServiceUrl
        {
            get { return Url == null ? null : String.Format("{0}/Accounts", Url); }
        }
    }
}
