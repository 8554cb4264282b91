/*
 * Registers the cmdlets as a Windows PowerShell snap-in, and RunInstaller lets installation tools
 * find and register it. Vendor and Description return already resolved text. VendorResource and
 * DescriptionResource give "base name,resource id" strings that PowerShell uses to look up the
 * localized text itself.
 */
using System.ComponentModel;
using System.Management.Automation;
using Master = Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources;
using Obrotro.DeliveryServices.WebReceiver.Cmdlets.Properties;

namespace Obrotro.DeliveryServices.WebReceiver.Cmdlets
{
    [RunInstaller(true)]
    public class WebReceiverSnapIn : PSSnapIn
    {
        public override string Name
        {
            // This is the name used to load the snap-in, for example with Add-PSSnapin.
            get { return "Obrotro.DeliveryServices.WebReceiver.Installer"; }
        }

        public override string Vendor
        {
            get
            {
                return Master.VendorResource;
            }
        }

        public override string VendorResource
        {
            get { return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource"; }
        }

        public override string Description
        {
            get
            {
                return Resources.DescriptionResource;
            }
        }

        public override string DescriptionResource
        {
            get { return "Obrotro.DeliveryServices.WebReceiver.Cmdlets.Properties.Resources,DescriptionResource"; }
        }
    }
}
