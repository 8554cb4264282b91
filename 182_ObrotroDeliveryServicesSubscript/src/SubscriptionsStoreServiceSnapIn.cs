/*
 * Describes the PowerShell snap-in that carries the installer cmdlets, giving its registration
 * name, vendor and description; the RunInstaller attribute lets installer tooling register it.
 */
namespace Obrotro.DeliveryServices.SubscriptionsStoreService.Installer
{
    using System.Management.Automation;
    using System.ComponentModel;

    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.SubscriptionsStoreService.Installer.Properties;

    /// <summary>
    /// PowerShell snap-in that registers the Subscriptions Store Service installation cmdlets.
    /// </summary>
    [RunInstaller(true)]
    public class SubscriptionsStoreServiceSnapIn : PSSnapIn
    {
        public override string Name
        {
            // Name used to load the snap-in, for example with Add-PSSnapin.
            get { return "Obrotro.DeliveryServices.SubscriptionsStoreService.Install"; }
        }

        public override string Vendor
        {
            get { return FrameworkStepsResources.VendorResource; }
        }

        public override string VendorResource
        {
            get
            {
                // Base name and resource id separated by a comma, letting PowerShell look up the
                // localized vendor text; Vendor returns the same resource directly.
                return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource";
            }
        }

        public override string Description
        {
            get { return Resources.DescriptionResource; }
        }

        public override string DescriptionResource
        {
            get
            {
                // Same base-name,id form, but pointing at this assembly's Resources rather than
                // the framework's.
                return "Obrotro.DeliveryServices.SubscriptionsStoreService.Installer.Properties.Resources,DescriptionResource";
            }
        }
    }
}
