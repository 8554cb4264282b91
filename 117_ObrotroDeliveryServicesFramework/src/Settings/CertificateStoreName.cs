using Obrotro.DeliveryServices.CoreUtilities;
using System;
using System.ComponentModel;
using Microsoft.Win32;

namespace Obrotro.DeliveryServices.Framework.Settings
{
    /// <summary>
    /// The name of the certificate store used with the system.
    /// </summary>
    public static class CertificateStoreName
    {
        /// <summary>
        /// The default certificate store name.
        /// </summary>
        public const string DefaultCertificateStoreName = "Obrotro Delivery Services";

        /// <summary>
        /// Name of the value in the Platform key.
        /// </summary>
        [Localizable(false)]
        public static readonly string ValueName = "CertificateStoreName";

        /// <summary>
        /// Gets or sets the certificate store name.
        /// </summary>
        public static string Name
        {
            get 
            {
                // A null or non-string stored value falls back to the default name.
                string registryName = CoreUtilities.StoreFrontRegistry.GetPlatformProperty(ValueName) as string;
                // Only null triggers the default, so an empty string already stored is returned as
                // is.
                return (registryName ?? DefaultCertificateStoreName); 
            }
            set
            {
                // An empty name is rejected too, though it is reported as ArgumentNullException.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value");
                }
                CoreUtilities.StoreFrontRegistry.SetPlatformProperty(ValueName, value);
            }
        }
    }
}
