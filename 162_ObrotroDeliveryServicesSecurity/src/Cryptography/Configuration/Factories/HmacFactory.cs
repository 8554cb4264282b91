/*
 * Binds a settings object and one use name at construction. On each CreateHmac call it looks that
 * name up in the settings' HMAC collection and wraps the settings it finds in an Hmac.
 */
namespace Obrotro.DeliveryServices.Security.Cryptography.Configuration.Factories
{
    using System;
    using System.Configuration;

    using Obrotro.DeliveryServices.Security.Cryptography.Algorithm;
    using Obrotro.DeliveryServices.Security.Cryptography.Configuration.Interfaces;
    using Obrotro.DeliveryServices.Security.Properties;

    /// <summary>
    /// Makes the HMAC for one named use from the cryptographic settings.
    /// </summary>
    public class HmacFactory
    {
        private readonly ICryptographicSettings settings;

        private readonly string name;

        public HmacFactory(ICryptographicSettings settings, string name)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }

            // Null and empty names are both rejected, so CreateHmac never looks up an empty name.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            this.settings = settings;
            this.name = name;
        }

        public Hmac CreateHmac()
        {
            IHmacSettings hmacSettings;
            // A missing collection, an unknown name and an empty key all end in the same
            // configuration error, so no Hmac is ever built without a key.
            if (this.settings.HmacSettings == null || !this.settings.HmacSettings.TryGetValue(this.name, out hmacSettings) || string.IsNullOrEmpty(hmacSettings.Key))
            {
                throw new ConfigurationErrorsException(string.Format(Resources.FailedToCreateHmacFormat, this.name, 0));
            }

            return new Hmac(hmacSettings);
        }
    }
}
