/*
 * Looks up the extension's localized strings in its resource file for the requested culture. It
 * returns whatever ResourceManager yields, which is null for a key it cannot find.
 */
using System.Globalization;
using System.Text;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.IntegratedWindowsAuthenticationExtension.Properties;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.IntegratedWindowsAuthenticationExtension
{
    public class IWALocalizer : IAuthenticationLocalizer
    {
        public string GetResource(string key, CultureInfo cultureInfo)
        {
            return Resources.ResourceManager.GetString(key, cultureInfo);
        }
    }
}
