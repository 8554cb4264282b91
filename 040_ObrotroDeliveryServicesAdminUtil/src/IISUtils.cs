using System.ComponentModel;
using Obrotro.DeliveryServices.Admin.Utils.IIS;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;

namespace Obrotro.DeliveryServices.Admin.Utils.PowerShell.Interfaces
{
    /// <summary>
    /// Utilities for dealing with IIS, many of which are offered by various IIS interfaces.
    /// </summary>
    [Localizable(false)]
    public static class IISUtils
    {
        /// <summary>
        /// Converts the given PowerShell object to .Net an IIS Site Details.
        /// </summary>
        public static IISSiteDetails GetIISSiteDetails(this System.Management.Automation.PSObject psObject)
        {
            // Fields are read one at a time by property name, so a shell object missing a property
            // still yields a details object with only the found fields set. Renaming a shell
            // property breaks the mapping silently.
            var result = new IISSiteDetails();
            result.FriendlyName = psObject.GetStringValue("FriendlyName");
            // The shell property is "SiteId" but it fills Id.
            result.Id = psObject.GetLongValue("SiteId");
            result.SiteName = psObject.GetStringValue("SiteName");
            result.VirtualPath = psObject.GetStringValue("VirtualPath");

            return result;
        }
    }
}
