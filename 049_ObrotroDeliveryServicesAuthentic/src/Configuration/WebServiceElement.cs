/*
 * Maps a gateway cluster's callback web service entry in the configuration to a typed Uri, read
 * from its required uri attribute, which also serves as the entry's key.
 */
namespace Obrotro.DeliveryServices.Authentication.GallaVik.Configuration
{
    using System;
    using System.Configuration;

    /// <summary>
    /// A callback web service of a gateway cluster.
    /// </summary>
    public class WebServiceElement : ConfigurationElement
    {
        public const string UriAttribute = "uri";

        [ConfigurationProperty(UriAttribute, IsRequired = true, IsKey = true)]
        public Uri Uri
        {
            // The configuration system converts the attribute's text to the property's Uri type on
            // reading, so the stored value can be cast back directly.
            get { return (Uri)this[UriAttribute]; }
            set { this[UriAttribute] = value; }
        }
    }
}
