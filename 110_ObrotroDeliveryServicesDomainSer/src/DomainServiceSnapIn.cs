namespace Obrotro.DeliveryServices.DomainService.Installer
{
    using System.ComponentModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.DomainService.Installer.Properties;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

    /// <summary>
    /// DomainService PowerShell snap-in class.
    /// </summary>
    [Localizable(false)]
    [RunInstaller(true)]
    public class DomainServiceSnapIn : PSSnapIn
    {
        /// <summary>
        /// Gets the snap-in's name.
        /// </summary>
        public override string Name
        {
            // PowerShell uses this name to register and load the snap-in, so changing it breaks
            // existing Add-PSSnapin calls.
            get { return "Obrotro.DeliveryServices.DomainService.Install"; }
        }

        /// <summary>
        /// Gets the snap-in's vendor.
        /// </summary>
        public override string Vendor
        {
            get { return FrameworkStepsResources.VendorResource; }
        }

        /// <summary>
        /// Gets the path to the snap-in's vendor resources.
        /// </summary>
        public override string VendorResource
        {
            get
            {
                // The "BaseName,Key" form lets PowerShell look up the localized vendor text; the
                // key must exist in that resource set.
                return FrameworkStepsResources.ResourceManager.BaseName + ",VendorResource";
            }
        }

        /// <summary>
        /// Gets the snap-in's description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Resources.DescriptionResource;
            }
        }

        /// <summary>
        /// Gets the path to the snap-in's descriptions resource.
        /// </summary>
        public override string DescriptionResource
        {
            get
            {
                // Same "BaseName,Key" form for the description; it points at this assembly's
                // resources, not the shared framework ones.
                return Resources.ResourceManager.BaseName + ",DescriptionResource";
            }
        }
    }
}
