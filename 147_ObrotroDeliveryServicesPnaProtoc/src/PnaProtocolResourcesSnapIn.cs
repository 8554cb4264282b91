/*
 * Registers the cmdlets as a PowerShell snap-in, and RunInstaller(true) lets installer tooling
 * pick the class up.
 */
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.PnaProtocol.Resources.Installer.Properties;

namespace Obrotro.DeliveryServices.PnaProtocol.Resources.Installer
{
    [RunInstaller(true)]
    public class PnaProtocolResourcesSnapIn : PSSnapIn
    {
        public override string Name
        {
            get { return "Obrotro.DeliveryServices.PnaProtocol.Resources.Install"; }
        }

        /// <summary>
        /// The display strings come from the resource classes, while each matching *Resource
        /// property names the same string.
        /// </summary>
        public override string Vendor
        {
            get { return FrameworkStepsResources.VendorResource; }
        }

        public override string VendorResource
        {
            // The format is the resource type's full name, a comma, then the resource key.
            get { return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource"; }
        }

        public override string Description
        {
            get { return Properties.Resources.DescriptionResource; }
        }

        public override string DescriptionResource
        {
            get { return "Obrotro.DeliveryServices.PnaProtocol.Resources.Installer.Properties.Resources,DescriptionResource"; }
        }
    }
}
