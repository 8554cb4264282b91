/*
 * Registers this assembly's cmdlets as a PowerShell snap-in, and RunInstaller(true) lets
 * installutil install it. Name is a fixed string, while Vendor and Description are read from
 * resource strings. The two Resource properties return 'BaseName,Key' references that PowerShell
 * resolves to localized text.
 */
namespace Obrotro.DeliveryServices.Web.Commands
{
    using System.ComponentModel;
    using System.Management.Automation;
    using Properties;
    
    [RunInstaller(true)]
    public class IISCmdletsSnapIn : PSSnapIn
    {
        public override string Name
        {
            get { return "Obrotro.DeliveryServices.Web.Commands";}
        }
        
        public override string Vendor
        {
            get { return Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources.VendorResource;}
        }
        
        public override string VendorResource
        {
            get { return "Obrotro.DeliveryServices.Web.Commands.Properties.Resources,VendorResource";}
        }
        
        public override string Description
        {
            get {return Resources.DescriptionResource;}
        }
        
        public override string DescriptionResource
        {
            get { return "Obrotro.DeliveryServices.Web.Commands.Properties.Resources,DescriptionResource"; }
        }
    }
}
