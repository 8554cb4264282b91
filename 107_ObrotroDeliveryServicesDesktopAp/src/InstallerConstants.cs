using Obrotro.DeliveryServices.DesktopAppliance.Cmdlets.Properties;
using System;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.DesktopAppliance.Cmdlets
{
    /// <summary>
    /// Constants used by the Web Application installer.
    /// </summary>
    public static class InstallerConstants
    {
        /// <summary>
        /// The noun used by the cmdlets to add features.
        /// </summary>
        public const string DesktopApplianceNoun = "DSDesktopAppliance";

        /// <summary>
        /// guid for Desktop Appliance FeatureClass
        /// </summary>
        public static readonly Guid DesktopApplianceClassGuid = new Guid("b21f23a2-82a3-4767-ba58-3ceda2b9fe0e");
    }
}
