using Obrotro.DeliveryServices.Authentication.GallaVik.Installer.Properties;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.Authentication.GallaVik.Installer
{
    /// <summary>
    /// Command set for managing Delivery Services GallaVik Authentication feature Powershell module.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class GallaVikFeatureSnapIn : PSSnapIn
    {
        /// <summary>
        /// Gets a name for this snap-in.
        /// </summary>
        public override string Name
        {
            get
            {
                // This name is what the shell records at registration, so renaming it requires
                // re-registering the snap-in.
                return "Obrotro.DeliveryServices.Authentication.GallaVik.Install";
            }
        }

        /// <summary>
        /// Gets a vendor for this snap-in.
        /// </summary>
        public override string Vendor
        {
            get
            {
                return FrameworkStepsResources.VendorResource;
            }
        }

        /// <summary>
        /// Gets a vendor resource for this snap-in.
        /// </summary>
        public override string VendorResource
        {
            get
            {
                // The shell resolves this "BaseName,ResourceId" string to a localized vendor, so
                // it must name the same resource as Vendor above.
                return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource";
            }
        }

        /// <summary>
        /// Gets a description for this snap-in.
        /// </summary>
        public override string Description
        {
            get
            {
                return Resources.DescriptionResource;
            }
        }

        /// <summary>
        /// Gets a description resource for this snap-in.
        /// </summary>
        public override string DescriptionResource
        {
            get
            {
                // Must name the same resource as Description above; a wrong base name or key
                // leaves the shell without a localized description.
                return "Obrotro.DeliveryServices.Authentication.GallaVik.Installer.Properties.Resources,DescriptionResource";
            }
        }
    }
}
