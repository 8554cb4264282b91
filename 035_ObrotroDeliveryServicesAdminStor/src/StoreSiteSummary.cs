using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Wing.Model;

namespace Obrotro.DeliveryServices.Admin.Stores.Model
{
    /// <summary>
    /// Summary of a store service, as filled in by GetStoreServicesSummary: its farm sets, the
    /// gateways it uses, its meeting applications and secure access options.
    /// </summary>
    public class StoreSiteSummary : SiteSummaryBase
    {
        private readonly List<Farmset> farmsets = new List<Farmset>();

        private readonly List<string> gatewayKeys = new List<string>();

        public override string ServiceUrlName { get { return "Store Service"; } }

        public override string ServiceUrl
        {
            get { return Url == null ? null : String.Format("{0}/discovery", Url.TrimEnd('/')); }
        }

        public List<Farmset> Farmsets
        {
            get { return farmsets; }
        }

        public List<string> GatewayKeys
        {
            get { return gatewayKeys; }
        }

        public bool IsApplicationSyncEnabled { get; set; }

        public bool IsPnaSupportEnabled { get; set; }

        public GenericApplicationsOptions GenericApplicationsOptions { get; set; }

        public SecureAccessOptions SecureAccessOptions { get; set; }

        /// <summary>
        /// The farm set that the store enumerates its resources from: the first it holds.
        /// </summary>
        public Farmset GetDefaultFarmSet()
        {
            return farmsets.FirstOrDefault();
        }
    }
}
