/*
 * Maps the tokenValidation configuration section onto settings objects. The validationServices
 * list is read as a collection of service elements, and TokenValidationManagerSettings turns that
 * collection into a dictionary of service settings keyed by each element's id.
 */
using System.Configuration;
using System.Linq;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation
{
    /// <summary>
    /// &lt;tokenValidation&gt;&lt;validationServices&gt;&lt;add id="..." verifyingTokenServiceId="..." allowedClaimTypes="type,type" /&gt;
    /// </summary>
    public class TokenValidationSection : ConfigurationSection
    {
        private const string ValidationServicesPropertyName = "validationServices";

        [ConfigurationProperty(ValidationServicesPropertyName, IsRequired = false)]
        public TokenValidationServicesCollection ValidationServices
        {
            get { return this[ValidationServicesPropertyName] as TokenValidationServicesCollection; }
        }

        public ITokenValidationManagerSettings TokenValidationManagerSettings
        {
            get
            {
                // A new settings object and dictionary are built on every read.
                // Enumerable.ToDictionary throws if two entries share an id.
                return new TokenValidationManagerSettings
                {
                    ValidationServices = ValidationServices.Entries().ToDictionary(service => service.Id, service => service.TokenValidationServiceSettings)
                };
            }
        }
    }
}
