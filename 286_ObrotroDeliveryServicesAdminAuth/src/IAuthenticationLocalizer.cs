/*
 * Declares a contract for looking up a localized resource string by key and culture.
 */
using System.Globalization;


namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces
{
    public interface IAuthenticationLocalizer
    {
        string GetResource(string key, System.Globalization.CultureInfo cultureInfo);
    }
}
