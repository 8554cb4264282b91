/*
 * Holds the validationServices entries as TokenValidationServiceElement items, keyed by a string
 * id.
 */
using System.Configuration;
using Obrotro.DeliveryServices.Configuration.Abstractions;

namespace Obrotro.DeliveryServices.Authentication.Services.Configuration.TokenValidation
{
    [ConfigurationCollection(typeof(TokenValidationServiceElement))]
    public class TokenValidationServicesCollection : ConfigurationElementCollection<string, TokenValidationServiceElement>
    {
    }
}
