/*
 * Registers these installer cmdlets as a Windows PowerShell snap-in, and RunInstaller(true) lets
 * installer tools find the PSSnapIn installer in the assembly. Name is the name the snap-in is
 * added under. Vendor and Description return resource text directly, while VendorResource and
 * DescriptionResource give "BaseName,ResourceName" strings that PowerShell uses to load that text
 * from resources. Both kinds therefore have to point at the same resource classes.
 */
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.WebApplication.Installer.Properties;

namespace Obrotro.DeliveryServices.WebApplication.Installer
{
    [RunInstaller(true)]
    public class WebApplicationSnapIn : PSSnapIn
    {
        public override string Name
        {
            get
            {
                return "Obrotro.DeliveryServices.WebApplication.Install";
            }
        }

        public override string Vendor
        {
            get { return FrameworkStepsResources.VendorResource; }
        }

        #region NET_4_COMPAT_FEATURES
        public override string VendorResource
        {
            get
            {
                // This path has to agree with the real resource.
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
                // This path has to agree with the real resource.
                return "Obrotro.DeliveryServices.WebApplication.Installer.Properties.Resources,DescriptionResource";
            }
        }
        #endregion
    }
}
