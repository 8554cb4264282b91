using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Resources = Obrotro.DeliveryServices.AGDiscover.Installer.Properties.Resources;

namespace Obrotro.DeliveryServices.AGDiscover.Installer
{
    /// <summary>
    ///     A PowerShell Snapin that must be imported when installing the tools.
    /// </summary>
    [RunInstaller(true)]
    public class AGDiscoverPSSnapIn : PSSnapIn
    {
        /// <summary>
        ///     Gets the PSSnapIn name
        /// </summary>
        public override string Name
        {
            // PowerShell registers and loads the snap-in under this name, so changing it breaks
            // existing registrations and any scripts that add it.
            get { return "Obrotro.DeliveryServices.AGDiscover.Install"; }
        }

        /// <summary>
        ///     Gets the vendor information for the PSSnapIn
        /// </summary>
        public override string Vendor
        {
            get { return FrameworkStepsResources.VendorResource; }
        }

        /// <summary>
        ///     Gets the resource reference for the vendor information
        /// </summary>
        public override string VendorResource
        {
            // The string has the form "resource type,resource name", and PowerShell uses it to
            // look up a localized vendor; it must stay consistent with Vendor.
            get { return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource"; }
        }

        /// <summary>
        ///     Gets the description of the PSSnapIn.
        /// </summary>
        public override string Description
        {
            get { return Resources.DescriptionResource; }
        }

        /// <summary>
        ///     Gets the resource reference for the description
        /// </summary>
        public override string DescriptionResource
        {
            // The string has the same "resource type,resource name" form for the localized
            // description, and must name the same resource that Description reads.
            get { return "Obrotro.DeliveryServices.AGDiscover.Installer.Properties.Resources,DescriptionResource"; }
        }
    }
}
