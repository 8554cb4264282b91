using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.Utils.IIS;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces
{
    /// <summary>
    /// IIS related stuff.
    /// </summary>
    public interface IiisBL
    {
        /// <summary>
        /// Gets the web sites.
        /// </summary>
        IList<IISSite> GetWebSites();

        /// <summary>
        /// Gets whether the service can be installed to the given site.
        /// </summary>
        /// <param name="siteDetails">The site details, previously obtained by GetWebSites().</param>
        bool GetCanInstallServiceToSite(IISSiteDetails siteDetails);
    }
}
