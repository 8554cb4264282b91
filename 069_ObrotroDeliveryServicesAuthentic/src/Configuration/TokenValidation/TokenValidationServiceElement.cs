/*
 * Binds one validation service entry to its configuration attributes: the id, the verifying token
 * service id and a comma-separated list of allowed claim types. It then converts the entry into a
 * TokenValidationServiceSettings object, with the claim types held as a list.
 */
using System;
using System.Configuration;
using System.Linq;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation
{
    /// <summary>
    /// A token validation service: &lt;add id="..." verifyingTokenServiceId="..." allowedClaimTypes="..." /&gt;.
    /// </summary>
    public class TokenValidationServiceElement : ConfigurationElement
    {
        private const string IdPropertyName = "id";

        private const string VerifyingTokenServiceIdPropertyName = "verifyingTokenServiceId";

        private const string AllowedClaimTypesPropertyName = "allowedClaimTypes";

        /// <summary>
        /// This id is the collection key, and TokenValidationSection also uses it as the dictionary
        /// key.
        /// </summary>
        [ConfigurationProperty(IdPropertyName, IsRequired = true, IsKey = true)]
        public string Id
        {
            get { return this[IdPropertyName] as string; }
            set { this[IdPropertyName] = value; }
        }

        [ConfigurationProperty(VerifyingTokenServiceIdPropertyName, IsRequired = true)]
        public string VerifyingTokenServiceId
        {
            get { return this[VerifyingTokenServiceIdPropertyName] as string; }
            set { this[VerifyingTokenServiceIdPropertyName] = value; }
        }

        /// <summary>
        /// The default is an empty string, so a missing attribute gives an empty claim type list.
        /// </summary>
        [ConfigurationProperty(AllowedClaimTypesPropertyName, IsRequired = false, DefaultValue = "")]
        public string AllowedClaimTypes
        {
            get { return this[AllowedClaimTypesPropertyName] as string; }
            set { this[AllowedClaimTypesPropertyName] = value; }
        }

        public ITokenValidationServiceSettings TokenValidationServiceSettings
        {
            get
            {
                // A new settings object is built on each read. Claim types are split on commas,
                // empty pieces are dropped and each piece is trimmed, so " name, role,,email"
                // gives "name", "role" and "email".
                return new TokenValidationServiceSettings
                {
                    Id = Id,
                    VerifyingTokenServiceId = VerifyingTokenServiceId,
                    AllowedClaimTypes = (AllowedClaimTypes ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(type => type.Trim()).ToList()
                };
            }
        }
    }
}
