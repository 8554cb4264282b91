namespace Obrotro.DeliveryServices.SubscriptionsSynchroniser.Installer
{
    using System.ComponentModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.SubscriptionsSynchroniser.Installer.Properties;

    /// <summary>
    /// The subscriptions synchroniser snap in.
    /// </summary>
    [RunInstaller(true)]
    public class SubscriptionsSynchroniserSnapIn : PSSnapIn
    {
        /// <summary>
        ///  Gets the name for Subscriptions Synchronizer Powershell Snap-in.
        /// </summary>
        public override string Name
        {
            get
            {
                // PowerShell registers and loads the snap-in under this name, so changing it
                // breaks any script that adds the snap-in by name.
                return "Obrotro.DeliveryServices.SubscriptionsSynchroniser.Install";
            }
        }

        /// <summary>
        ///  Gets the vendor for Subscriptions Synchronizer Powershell Snap-in.
        /// </summary>
        public override string Vendor
        {
            get
            {
                return FrameworkStepsResources.VendorResource;
            }
        }

        /// <summary>
        ///  Gets the vendor resource for Subscriptions Synchronizer Powershell Snap-in.
        /// </summary>
        public override string VendorResource
        {
            get
            {
                // The string is in "BaseName,ResourceId" form and must stay in step with the
                // resource that Vendor reads.
                return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource";
            }
        }

        /// <summary>
        /// Gets the description for Subscriptions Synchronizer Powershell Snap-in.
        /// </summary>
        public override string Description
        {
            get
            {
                return Resources.DescriptionResource;
            }
        }

        /// <summary>
        /// Gets the description resource for Subscriptions Synchronizer Powershell Snap-in.
        /// </summary>
        public override string DescriptionResource
        {
            get
            {
                // This must name an existing resource base and key, or the localised description
                // cannot be resolved when the snap-in is registered.
                return "Obrotro.DeliveryServices.SubscriptionsSynchroniser.Installer.Properties.Resources,DescriptionResource";
            }
        }
    }
}
