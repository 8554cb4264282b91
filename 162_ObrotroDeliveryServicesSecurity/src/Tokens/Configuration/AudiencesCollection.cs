/*
 * Configuration collection of AudienceElement entries, which TokenServiceElement reads into
 * absolute audience URIs.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Configuration
{
    using System.Configuration;

    using Obrotro.DeliveryServices.Configuration.Abstractions;

    [ConfigurationCollection(typeof(AudienceElement))]
    public class AudiencesCollection : ConfigurationElementCollection<string, AudienceElement>
    {
    }
}
