/*
 * Holds the data for creating a site: the base class takes the host URL and IIS site, plus a store
 * URL.
 */
using Obrotro.DeliveryServices.Admin.Utils;
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.WebReceiver.Model
{
    public class CreateSiteInfo : CreateSiteInfoBase
    {
        public CreateSiteInfo(string hostBaseUrl, IISSite iisSite)
            : base(hostBaseUrl, iisSite)
        {
        }

        /// <summary>
        /// The constructor does not set this, so it stays null until assigned.
        /// </summary>
        public string StoreUrl { get; set; }
    }
}
