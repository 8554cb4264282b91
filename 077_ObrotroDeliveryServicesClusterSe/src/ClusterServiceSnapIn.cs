/*
 * Registers the cluster service cmdlets with Windows PowerShell as a snap-in; RunInstaller lets
 * installutil find the class, and PowerShell reads the snap-in's name, vendor and description from
 * these overrides. Vendor and description each come in two forms: the resolved text for display,
 * and a "BaseName,ResourceId" string that PowerShell uses to look up the same text from resources.
 */
namespace Obrotro.DeliveryServices.ClusterService.Installer
{
    using System.ComponentModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.ClusterService.Installer.Properties;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

    /// <summary>
    /// The cluster service snap-in.
    /// </summary>
    [RunInstaller(true)]
    public class ClusterServiceSnapIn : PSSnapIn
    {
        /// <summary>
        /// Gets the Name.
        /// </summary>
        public override string Name
        {
            get
            {
                // The name users pass to Add-PSSnapin; it is a fixed string rather than a
                // resource.
                return "Obrotro.DeliveryServices.ClusterService.Commands";
            }
        }

        /// <summary>
        /// Gets the Vendor.
        /// </summary>
        public override string Vendor
        {
            get
            {
                return FrameworkStepsResources.VendorResource;
            }
        }

        /// <summary>
        /// Gets the VendorResource.
        /// </summary>
        public override string VendorResource
        {
            get
            {
                // Names the resource base and key that Vendor reads, separated by a comma, so the
                // registered vendor and the displayed vendor match.
                return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource";
            }
        }

        /// <summary>
        /// Gets the Description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Resources.DescriptionResource;
            }
        }

        /// <summary>
        /// Gets the DescriptionResource.
        /// </summary>
        public override string DescriptionResource
        {
            get
            {
                // Points at the same resource entry that Description returns.
                return "Obrotro.DeliveryServices.ClusterService.Installer.Properties.Resources,DescriptionResource";
            }
        }
    }
}
