using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.RoamingFeature.Installer.Properties;

namespace Obrotro.DeliveryServices.RoamingFeature.Installer
{
    /// <summary>
    /// PowerShell snap-in for installing the roaming feature of Delivery Services.
    /// </summary>
    [RunInstaller(true)]
    public class RoamingPSSnapIn : PSSnapIn
    {
        /// <summary>
        /// Gets the name of this PSSnapIn.
        /// </summary>
        public override string Name
        {
            // This name is what Add-PSSnapin registers and loads; changing it breaks existing
            // scripts.
            get { return "Obrotro.DeliveryServices.Roaming.Install"; }
        }

        /// <summary>
        /// Gets the vendor of this PSSnapIn.
        /// </summary>
        public override string Vendor
        {
            get { return FrameworkStepsResources.VendorResource; }
        }

        /// <summary>
        /// Gets the resource identifier for the vendor of this PSSnapIn.
        /// </summary>
        public override string VendorResource
        {
            // Must stay "type name,resource name" so PowerShell can resolve the vendor string.
            get { return typeof(FrameworkStepsResources).FullName + ",VendorResource"; }
        }
        /// <summary>
        /// Gets a description of this PSSnapIn.
        /// </summary>
        public override string Description
        {
            get { return Resources.DescriptionResource; }
        }
        /// <summary>
        /// Gets the resource identifier for the description of this PSSnapIn.
        /// </summary>
        public override string DescriptionResource
        {
            // Namespace in this name is "Roaming.Installer", while the Resources class is in
            // "RoamingFeature.Installer.Properties"; the two are resolved separately.
            get { return "Obrotro.DeliveryServices.Roaming.Installer.Properties.Resources,DescriptionResource"; }
        }
    }
}
