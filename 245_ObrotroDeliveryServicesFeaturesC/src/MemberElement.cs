/*
 * Describes one cluster member as configuration attributes: hostname, server name, certificate
 * thumbprint and a live flag. Values are read and written through the base element's string-keyed
 * indexer.
 */
using System.Configuration;

using Obrotro.DeliveryServices.Configuration.Helpers;

namespace Obrotro.DeliveryServices.Features.ClusterManagement.Configuration
{
    public class MemberElement : ConfigurationElement
    {
        /// <summary>
        /// IsKey makes the hostname the collection key, so two members with the same hostname count
        /// as duplicates; it is checked by HostNameValidator.
        /// </summary>
        [HostNameValidator]
        [ConfigurationProperty(Constants.HostnameAttributeName, IsRequired = true, IsKey = true, DefaultValue = "localhost")]
        public string Hostname
        {
            get { return this[Constants.HostnameAttributeName] as string; }
            set { this[Constants.HostnameAttributeName] = value; }
        }

        /// <summary>
        /// Checked by MachineNameValidator, and defaults to "server" when no value is set.
        /// </summary>
        [MachineNameValidator]
        [ConfigurationProperty(Constants.ServerNameAttributeName, IsRequired = true, DefaultValue = "server")]
        public string Servername
        {
            get { return this[Constants.ServerNameAttributeName] as string; }
            set { this[Constants.ServerNameAttributeName] = value; }
        }

        /// <summary>
        /// Required, with no default value given, unlike the hostname and server name.
        /// </summary>
        [ConfigurationProperty(Constants.CertificateThumbprintAttributeName, IsRequired = true)]
        public string CertificateThumbprint
        {
            get { return this[Constants.CertificateThumbprintAttributeName] as string; }
            set { this[Constants.CertificateThumbprintAttributeName] = value; }
        }

        [ConfigurationProperty(Constants.IsLiveAttributeName, IsRequired = false, DefaultValue = true)]
        public bool IsLive
        {
            // When the attribute is absent, the indexer returns the default of true, so the
            // unboxing cast has a bool to read.
            get { return (bool)this[Constants.IsLiveAttributeName]; }
            set { this[Constants.IsLiveAttributeName] = value; }
        }
    }
}
