/*
 * Base for site-creation settings; it derives the host URL, allowed audience and HTTPS flag from a
 * base URL at construction and leaves the token certificate to subclasses.
 */
using System;
using Obrotro.DeliveryServices.Admin.Utils.Certificates;
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Utils
{
    public abstract class CreateSiteInfoBase
    {
        protected CreateSiteInfoBase(string hostBaseUrl, IISSite iisSite)
        {
            // Calls a virtual method from the constructor, so an override runs before the derived
            // constructor body.
            PopulateDefaultHostDetails(hostBaseUrl, iisSite);
        }

        protected virtual void PopulateDefaultHostDetails(string hostBaseUrl, IISSite iisSite)
        {
            if (iisSite == null)
            {
                throw new ArgumentNullException("iisSite");
            }
            if (string.IsNullOrEmpty(hostBaseUrl))
            {
                throw new ArgumentOutOfRangeException("hostBaseUrl");
            }

            var baseUrlUri = new Uri(hostBaseUrl);

            HostBaseUrl = AllowedAudienceUrl = baseUrlUri.ToString();
            UseHttps = baseUrlUri.Scheme == Uri.UriSchemeHttps;
        }

        public string HostBaseUrl { get; protected set; }

        public string AllowedAudienceUrl { get; protected set; }

        public bool UseHttps { get; protected set; }

        public ICertificate TokenCertificate { get; protected set; }

        public IISSiteDetails IISSiteDetails { get; set; }
    }
}
