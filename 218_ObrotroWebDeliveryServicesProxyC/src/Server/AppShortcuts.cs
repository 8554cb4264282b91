using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Obrotro.DeliveryServices.Configuration.Abstractions;
using Obrotro.DeliveryServices.Configuration.Helpers;


namespace Obrotro.Web.DeliveryServicesProxy.Config.Server
{

    /// <summary>
    /// Configuration element
    /// </summary>
    public class AppShortcuts : ConfigurationElement
    {
        /// <summary>
        /// Configuration attribute
        /// </summary>
        private const string PromptForUntrustedShortcutsAttribute = "promptForUntrustedShortcuts";
        /// <summary>
        /// Configuration attribute
        /// </summary>
        private const string TrustedUrlsElement = "trustedUrls";
        /// <summary>
        /// Configuration attribute
        /// </summary>
        private const string GatewayUrlsElement = "gatewayUrls";
        
        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(PromptForUntrustedShortcutsAttribute, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        public bool PromptForUntrustedShortcuts
        {
            // Required flag for prompting on shortcuts whose URL is not in the trusted list. There
            // is no default, so it must appear in configuration.
            get { return (bool)base[PromptForUntrustedShortcutsAttribute]; }
            set { base[PromptForUntrustedShortcutsAttribute] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(TrustedUrlsElement, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "ConfigurationElement overrides this method, we apply .NET configuration in depth")]     
        public UrlsElement TrustedUrls
        {
            // The "as" cast yields null instead of throwing if the stored value is not a
            // UrlsElement.
            get { return base[TrustedUrlsElement] as UrlsElement; }
            set { base[TrustedUrlsElement] = value; }
        }

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(GatewayUrlsElement, IsRequired = true)]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "ConfigurationElement overrides this method, we apply .NET configuration in depth")]     
        public UrlsElement GatewayUrls
        {
            // Read the same way as TrustedUrls and also required. Only the element name tells the
            // two lists apart.
            get { return base[GatewayUrlsElement] as UrlsElement; }
            set { base[GatewayUrlsElement] = value; }
        }
    }


    /// <summary>
    /// Configuration element collection for Url elements
    /// </summary>
    [ConfigurationCollection(typeof(UrlElement))]
    [OrderedCollection]
    public class UrlCollection : ConfigurationElementCollection<string, UrlElement>, IDictionaryArrayProvider
    {
        /// <summary>
        /// Returns the raw url strings in collection order. An empty collection gives an empty
        /// array.
        /// </summary>
        public string[] ToArray()
        {
            return this.Cast<UrlElement>().Select(element => element.Url).ToArray();
        }

        /// <summary>
        /// Filled on the first call to ToUriList and reused after that.
        /// </summary>
        private List<Uri> uriList;

        /// <summary>
        /// The list is built once. Elements added or removed after the first call do not show up in
        /// it, and callers share the same List instance.
        /// </summary>
        public List<Uri> ToUriList()
        {
            if (uriList == null) {
               // new Uri throws UriFormatException for a url that is not absolute and well formed,
               // and in that case nothing is cached.
               uriList = this.Cast<UrlElement>().Select(element => new Uri(element.Url)).ToList();
            }
            return uriList;
        }


    }

    /// <summary>
    /// Configuration element for Url
    /// </summary>
    public class UrlElement : ConfigurationElement
    {
        /// <summary>
        /// Configuration attribute
        /// </summary>
        private const string UrlAttribute = "url";

        /// <summary>
        /// Configuration element
        /// </summary>
        [ConfigurationProperty(UrlAttribute, IsRequired = true, IsKey = true, DefaultValue = "http://localhost")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification="ConfigurationElement overrides this method, we apply .NET configuration in depth")]
        [UriValidator(new[] { "http", "https" }, AllowQuery = false, AllowFragment = false)]
        public string Url
        {
            get { return base[UrlAttribute] as string; }
            set { base[UrlAttribute] = value; }
        }
    }
}
