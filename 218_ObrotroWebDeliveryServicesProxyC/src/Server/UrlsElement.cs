/*
 * Exposes a required URL collection as the element's default collection. The empty property name
 * together with IsDefaultCollection lets the URL entries sit directly inside this element in the
 * markup, with no named wrapper element.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{
    public class UrlsElement : DictionaryConfigurationElement
    {
        private const string UrlsAttribute = "urls";

        [DictionaryAttribute(UrlsAttribute)]
        [ConfigurationProperty("", IsRequired = true, IsDefaultCollection = true)]
        public UrlCollection Urls
        {
            // Using as yields null instead of throwing when the stored value is not a
            // UrlCollection.
            get { return this[""] as UrlCollection; }
            set { this[""] = value; }
        }
    }
}
