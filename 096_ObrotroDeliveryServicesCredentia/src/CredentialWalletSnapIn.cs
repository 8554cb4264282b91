using System.ComponentModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.DeliveryServices.Framework.Deployment.Cmdlets;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.CredentialWallet.Installer.Properties;

namespace Obrotro.DeliveryServices.CredentialWallet.Installer
{
    /// <summary>
    /// This class implements the base snap-in installer class.  All customer
    /// snap-ins need an implementation of this base class.
    /// </summary>
    [RunInstaller(true)]
    public class CredentialWalletSnapIn : PSSnapIn
    {
        /// <summary>
        /// Gets the name of this snap-in object.
        /// </summary>
        public override string Name
        {
            // This is the name used to register and add the snap-in, so changing it breaks
            // existing scripts that load it by name.
            get { return "Obrotro.DeliveryServices.CredentialWallet.Install"; }
        }

        /// <summary>
        /// Gets the name of the vendor of the Credential Wallet snap-in.
        /// </summary>
        public override string Vendor
        {
            // The display text comes from the shared framework resources, so it matches other
            // snap-ins built on the same framework.
            get { return FrameworkStepsResources.VendorResource; }
        }

        /// <summary>
        /// Gets the name of the vendor resource for the snap-in.
        /// </summary>
        public override string VendorResource
        {
            // Format is "resource base name,resource key" and must name the same resource that
            // Vendor reads.
            get { return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource"; }
        }

        /// <summary>
        /// Gets the description for the Credential Wallet snap-in.
        /// </summary>
        public override string Description
        {
            // The text is read from this installer's own resources, not the framework resources
            // that Vendor uses.
            get { return Obrotro.DeliveryServices.CredentialWallet.Installer.Properties.Resources.DescriptionResource; }
        }

        /// <summary>
        /// Gets the description resource for the Credential Wallet snap-in.
        /// </summary>
        public override string DescriptionResource
        {
            // Format is "resource base name,resource key" and must match the resource that
            // Description reads.
            get { return "Obrotro.DeliveryServices.CredentialWallet.Installer.Properties.Resources,DescriptionResource"; }
        }


    }
}
