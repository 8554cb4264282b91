/*
 * Registers the Integrated Windows authentication installer cmdlets as a PowerShell snap-in; the
 * RunInstaller attribute lets installer tooling register it, and the properties supply the
 * snap-in's name, vendor and description.
 */
namespace Obrotro.DeliveryServices.Authentication.IntegratedWindows.Installer
{
    using System.ComponentModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Authentication.IntegratedWindows.Installer.Properties;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

    /// <summary>
    /// This class activates the Integrated Windows Authentication cmdlets.
    /// </summary>
    [System.ComponentModel.RunInstallerAttribute(true)]
    public class IntegratedWindowsAuthenticationSnapIn : PSSnapIn
    {
        #region SnapIn properties.

        public override string Name
        {
            get
            {
                // Fixed snap-in name used when registering and loading it, for example with
                // Add-PSSnapin, so changing it changes how scripts load the snap-in.
                return "Obrotro.DeliveryServices.Authentication.IntegratedWindows.Install";
            }
        }

        public override string Vendor
        {
            get { return FrameworkStepsResources.VendorResource; }
        }

        public override string VendorResource
        {
            // Resource reference in the "base name,key" form PowerShell reads to localize Vendor;
            // it must match the FrameworkStepsResources class the Vendor getter reads.
            get { return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource"; }
        }

        public override string Description
        {
            get { return Resources.DescriptionResource; }
        }

        public override string DescriptionResource
        {
            get { return "Obrotro.DeliveryServices.Authentication.IntegratedWindows.Installer.Properties.Resources,DescriptionResource"; }
        }

        #endregion
    }
}
