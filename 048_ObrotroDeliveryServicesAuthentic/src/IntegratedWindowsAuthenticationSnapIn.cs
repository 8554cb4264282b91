/*
 * Registers the PowerShell snap-in that makes the certificate Add command available. Because of
 * RunInstaller(true), an installer run over the assembly registers this snap-in, and PowerShell
 * reads its name, vendor and description from these overrides.
 */
namespace Obrotro.DeliveryServices.Authentication.Certificate.Installer
{
    using System.ComponentModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;


    /// <summary>
    /// Handles being installed so that Add-DSCertificateAuthentication appears immediately
    /// </summary>
    [RunInstaller(true)]
    public class IntegratedWindowsAuthenticationSnapIn : PSSnapIn
    {
        public override string Name
        {
            get
            {
                // Add-PSSnapin uses this fixed name to load the snap-in once it is registered.
                return "Obrotro.DeliveryServices.Authentication.Certificate.Install";
            }
        }

        public override string Vendor
        {
            get
            {
                return FrameworkStepsResources.VendorResource;
            }
        }

        public override string VendorResource
        {
            get
            {
                // The value has the form "resource base name,resource id", which PowerShell uses
                // to look up localized vendor text.
                return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource";
            }
        }

        public override string Description
        {
            get
            {
                return Properties.Resources.DescriptionResource;
            }
        }

        public override string DescriptionResource
        {
            get
            {
                // This uses the same "base name,id" form, pointing at this assembly's own
                // resources.
                return "Obrotro.DeliveryServices.Authentication.Certificate.Installer.Properties.Resources,DescriptionResource";
            }
        }
    }
}
