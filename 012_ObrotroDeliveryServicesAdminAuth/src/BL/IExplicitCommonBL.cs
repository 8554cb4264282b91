using Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.Models;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Admin.Authentication.Extensions.ExplicitCommonExtension.BL
{
    /// <summary>
    /// Interface for Explicit common BL
    /// </summary>
    public interface IExplicitCommonBL
    {
        /// <summary>
        /// Property - data model for explicit common BL
        /// </summary>
        ExplicitCommonModel DataModel { get; }

        /// <summary>
        /// Read explicit data model from the admin configuration files for the provided IIS site details. 
        /// </summary>
        /// <param name="iisSiteDetails">IIS Site details. [Cannot be null]</param>
        /// <returns>Data model instance with the site being an explicit common data source.</returns>
        ExplicitCommonModel RefreshExplicitDataModel(IISSiteDetails iisSiteDetails);

        /// <summary>
        /// Update password option to the authentication configuration files on the server/farm which the provided IIS site details.
        /// </summary>
        /// <param name="iisSiteDetails">IIS Site details. [Cannot be null]</param>
        /// <param name="authenticationPasswordOptions">Password options configured. [Cannot be null]</param>
        void UpdatePasswordOptions(IISSiteDetails iisSiteDetails, PasswordOptions authenticationPasswordOptions);

        /// <summary>
        /// Update the list of allowable logon domains and default domain to the authentication configuration files on all the servers/farm which the provided IIS site details.
        /// </summary>
        /// <param name="iisSiteDetails">IIS Site details. [Cannot be null]</param>
        /// <param name="domains">List of allowable domains for user logon</param>
        /// <param name="defaultDomain">Default domain to pass for password passthrough</param>
        void UpdateDomains(IISSiteDetails iisSiteDetails, List<string> domains, string defaultDomain);
    }
}
