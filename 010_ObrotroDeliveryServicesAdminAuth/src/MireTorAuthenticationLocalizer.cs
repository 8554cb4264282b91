/*
 * Looks up localized strings in this extension's own resource file for a requested culture.
 */
using System.Globalization;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;
using Resources = Obrotro.DeliveryServices.Admin.Authentication.Extensions.MireTorExtension.Properties.Resources;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.MireTorExtension
{
    public class MireTorAuthenticationLocalizer : IAuthenticationLocalizer
    {
        public string GetResource(string key, CultureInfo cultureInfo)
        {
            // ResourceManager returns null for an unknown key and uses the current UI culture when
            // cultureInfo is null.
            return Resources.ResourceManager.GetString(key, cultureInfo);
        }
    }
}
