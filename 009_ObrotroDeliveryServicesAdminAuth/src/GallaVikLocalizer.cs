/*
 * Looks up localized text for the authentication framework in this extension's resource table.
 */
using System.Globalization;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension.Properties;
using Obrotro.DeliveryServices.Admin.Authentication.Extensions.Interfaces;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.GallaVikExtension
{
    // ReSharper disable InconsistentNaming
    /// <summary>
    /// Obrotro AG Basic Localizer class.
    /// </summary>
    public class GallaVikLocalizer : IAuthenticationLocalizer
    {
        #region IAuthenticationLocalizer Members
        /// <summary>
        /// ResourceManager.GetString falls back through parent cultures to the neutral resources.
        /// It returns null for a key found in none of them, and uses the current UI culture when
        /// cultureInfo is null.
        /// </summary>
        public string GetResource(string key, CultureInfo cultureInfo)
        {
            return Resources.ResourceManager.GetString(key, cultureInfo);
        }
        #endregion
    }
    // ReSharper restore InconsistentNaming
}
