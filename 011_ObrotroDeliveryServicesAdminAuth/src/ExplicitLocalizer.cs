/*
 * Looks up localized strings for the explicit authentication extension by key and culture.
 */
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitAuthenticationExtension.Properties;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;
using System.Globalization;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitAuthenticationExtension
{
    public class ExplicitLocalizer : IAuthenticationLocalizer
    {
        public string GetResource(string key, CultureInfo cultureInfo)
        {
            // Returns null when no resource with this key exists.
            return Resources.ResourceManager.GetString(key, cultureInfo);
        }
    }
}
