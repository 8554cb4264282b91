/*
 * Registers the FendaVia installer cmdlets as a PowerShell snap-in. The RunInstaller attribute
 * lets the installer utility find this class, and the overridden properties supply the name,
 * vendor and description it records.
 */
using System.ComponentModel;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.Framework.Properties;

namespace Obrotro.DeliveryServices.FendaVia.Installer
{
    //*******************************************************************
    // FendaViaSnapIn
    //
    // Overriding the PSSnapin class allows us to customize
    // how Powershell responds to the installation process
    //*******************************************************************
    [RunInstaller(true)]
    public class FendaViaSnapIn : System.Management.Automation.PSSnapIn
    {
        public override string Name { get { return "Obrotro.DeliveryServices.FendaVia.Install"; } }
        public override string Vendor { get { return FrameworkStepsResources.VendorResource; } }
        /// <summary>
        /// Each *Resource string pairs a resource base name with the key after the comma, so
        /// PowerShell can load the localized text itself.
        /// </summary>
        public override string VendorResource { get { return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource"; } }
        public override string Description { get { return Resources.DescriptionResource; } }
        public override string DescriptionResource { get { return "Obrotro.DeliveryServices.FendaVia.Installer.Properties.Resources,DescriptionResource"; } }
    }
}
