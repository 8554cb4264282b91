namespace Obrotro.DeliveryServices.Features.PeerResolutionService.Installer
{
    using System.ComponentModel;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

    /// <summary>
    /// Provides context on the commands and providers that are contained in this snap in.
    /// </summary>
    [RunInstaller(true)]
    public class PeerResolutionSnapIn : PSSnapIn
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get
            {
                // Name under which the snap-in is registered and added to a session; changing it
                // breaks scripts that load it by this name.
                return "Obrotro.DeliveryServices.PeerResolutionService.Install.Commands";
            }
        }

        /// <summary>
        /// Gets the snapin's vendor
        /// </summary>
        public override string Vendor
        {
            get
            {
                return FrameworkStepsResources.VendorResource;
            }
        }

        /// <summary>
        /// Gets the resource string for the vendor
        /// </summary>
        public override string VendorResource
        {
            get
            {
                // Format is "resource base name,key"; the base name must match the compiled
                // resource class or the vendor text cannot be found.
                return @"Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource";
            }
        }

        /// <summary>
        /// Gets the description for this snap-in.
        /// </summary>
        public override string Description
        {
            get
            {
                return Properties.Resources.DescriptionResource;
            }
        }

        /// <summary>
        /// Gets the string reference to the description.  
        /// The string reference pulls the string from a resource DLL to support different languages.
        /// </summary>
        public override string DescriptionResource
        {
            get
            {
                // Same "base name,key" format as the vendor resource, pointing at this assembly's
                // own resources.
                return @"Obrotro.DeliveryServices.Features.PeerResolutionService.Installer.Properties.Resources,DescriptionResource";
            }
        }
    }
}
