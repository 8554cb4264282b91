/*
 * Registers a PowerShell snap-in named Obrotro.DeliveryServices.WING.Install so this assembly's
 * cmdlets, such as Add-DSWing, can be loaded; vendor and description text come from resource
 * classes.
 */
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.WING.Installer.Properties;

namespace Obrotro.DeliveryServices.WING.Installer
{
    /// <summary>
    /// RunInstaller(true) lets installutil find this class and register the snap-in when the
    /// assembly is installed.
    /// </summary>
    [RunInstaller(true)]
    public class WingCorePSSnapIn : PSSnapIn
    {
        #region Overridden Properties

        public override string Name
        {
            get { return "Obrotro.DeliveryServices.WING.Install"; }
        }

        public override string Vendor
        {
            get { return FrameworkStepsResources.VendorResource; }
        }

        public override string VendorResource
        {
            // Uses the form BaseName,ResourceName so PowerShell can look up the text.
            get { return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource"; }
        }

        public override string Description
        {
            get { return Properties.Resources.DescriptionResource; }
        }

        public override string DescriptionResource
        {
            get { return "Obrotro.DeliveryServices.WING.Installer.Properties.Resources,DescriptionResource"; }
        }
        #endregion
    }
}
