namespace Obrotro.DeliveryServices.PnaProtocol.Redirect.Installer
{
    using System.ComponentModel;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.PnaProtocol.Redirect.Installer.Properties;

    /// <summary>
    /// Lets installutil register this snap-in with PowerShell.
    /// </summary>
    [RunInstaller(true)]
    public class PnaRedirectSnapIn : System.Management.Automation.PSSnapIn
    {
        /// <summary>
        /// Gets the name for this shell
        /// </summary>
        public override string Name
        {
            // The snap-in is registered and loaded under this name.
            get { return "Obrotro.DeliveryServices.PnaProtocol.Redirect.Install"; }
        }

        /// <summary>
        /// Gets the vendor for this shell
        /// </summary>
        public override string Vendor
        {
            get { return FrameworkStepsResources.VendorResource; }
        }

        /// <summary>
        /// Indirect string that gets the Vendor from a resource
        /// </summary>
        public override string VendorResource
        {
            // The format is the resource class name, a comma, then the resource key, which lets
            // PowerShell resolve the localized vendor string.
            get { return @"Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource"; }
        }
        /// <summary>
        /// Gets the description for this shell
        /// </summary>
        public override string Description
        {
            get { return Resources.DescriptionResource; }
        }
        /// <summary>
        /// Indirect string that gets the Description from a resource
        /// </summary>
        public override string DescriptionResource
        {
            // This must name the same resource class and key that Description reads, or the
            // localized description will differ from the direct one.
            get { return @"Obrotro.DeliveryServices.PnaProtocol.Redirect.Installer.Properties.Resources,DescriptionResource"; }
        }
    }
}
