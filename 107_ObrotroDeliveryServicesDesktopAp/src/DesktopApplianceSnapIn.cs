/*
 * Registers this assembly's cmdlets as a PowerShell snap-in named
 * Obrotro.DeliveryServices.DesktopAppliance.Installer; RunInstaller(true) lets the installer tool
 * register it, and vendor and description text come from resources.
 */
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.DesktopAppliance.Cmdlets.Properties;

namespace Obrotro.DeliveryServices.DesktopAppliance.Cmdlets
{
    [RunInstaller(true)]
    public class DesktopApplianceSnapIn : PSSnapIn
    {
        public override string Name
        {
            get { return "Obrotro.DeliveryServices.DesktopAppliance.Installer"; }
        }

        // Vendor information for the PowerShell snap-in
        public override string Vendor
        {
            get { return FrameworkStepsResources.VendorResource; }
        }

        /// <summary>
        /// Each resource property holds a "base name,resource id" pair that PowerShell can use to
        /// look up localized text, while Vendor and Description return the text directly.
        /// </summary>
        public override string VendorResource
        {
            get { return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource"; }
        }

        // Description of the snap-in
        public override string Description
        {
            get { return Resources.DescriptionResource; }
        }

        public override string DescriptionResource
        {
            get { return "Obrotro.DeliveryServices.DesktopAppliance.Cmdlets.Properties.Resources,DescriptionResource"; }
        }
    }
}
