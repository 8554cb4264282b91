/*
 * Registers this assembly as a PowerShell snap-in. RunInstaller(true) lets installer tools such as
 * InstallUtil find and register it. The vendor and description come from compiled resource
 * classes.
 */
namespace Obrotro.DeliveryServices.PnaProtocol.Authentication.Installer
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Management.Automation;

    [System.ComponentModel.RunInstaller(true)]
    public class PnaProtocolAuthenticationSnapIn : PSSnapIn
    {
        public override String Name
        {
            get { return "Obrotro.DeliveryServices.PnaProtocol.Authentication.Install"; }
        }

        public override string Vendor
        {
            get { return Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources.VendorResource; }
        }

        /// <summary>
        /// Format is "resource base name,resource name", which PowerShell uses to load localized
        /// text. It points to the same resource that Vendor reads directly.
        /// </summary>
        public override string VendorResource
        {
            get { return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource"; }
        }
        public override string Description
        {
            get { return Obrotro.DeliveryServices.PnaProtocol.Authentication.Installer. Properties.Resources.DescriptionResource; }
        }

        /// <summary>
        /// Must name the same resource entry that Description reads, or the localized and plain
        /// descriptions diverge.
        /// </summary>
        public override string DescriptionResource
        {
            get { return "Obrotro.DeliveryServices.PnaProtocol.Authentication.Installer.Properties.Resources,DescriptionResource"; }
        }
    }
}
