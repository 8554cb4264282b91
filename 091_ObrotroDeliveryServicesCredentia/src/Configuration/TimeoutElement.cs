/*
 * Binds one configuration element to a required name and a required TimeSpan value, both read and
 * written through the ConfigurationElement indexer.
 */
using System;
using System.Configuration;

namespace Obrotro.DeliveryServices.CredentialWallet.Configuration
{
    /// <summary>
    /// A named lock timeout: &lt;timeout name="addWriteLock" value="00:00:01"/&gt;.
    /// </summary>
    public class TimeoutElement : ConfigurationElement
    {
        /// <summary>
        /// These constants must match the XML attribute names and are shared by the attributes and
        /// the indexer.
        /// </summary>
        private const string NamePropertyName = "name";

        private const string ValuePropertyName = "value";

        /// <summary>
        /// IsKey makes the name the element's key within its collection.
        /// </summary>
        [ConfigurationProperty(NamePropertyName, IsRequired = true, IsKey = true)]
        public string Name
        {
            get { return (string)this[NamePropertyName]; }
            set { this[NamePropertyName] = value; }
        }

        [ConfigurationProperty(ValuePropertyName, IsRequired = true)]
        public TimeSpan Value
        {
            // The cast succeeds because the property is declared as TimeSpan.
            get { return (TimeSpan)this[ValuePropertyName]; }
            set { this[ValuePropertyName] = value; }
        }
    }
}
