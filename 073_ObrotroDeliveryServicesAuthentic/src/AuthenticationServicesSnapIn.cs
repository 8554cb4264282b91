/*
 * Registers the authentication install cmdlets as a PowerShell snap-in, and RunInstaller(true)
 * lets installer tooling find the class. Name, Vendor and Description return display text.
 * VendorResource and DescriptionResource return "TypeFullName,ResourceName" strings that point at
 * the same resource entries.
 */
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Authentication.Services.Installer.Properties;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

namespace Obrotro.DeliveryServices.Authentication.Services.Installer
{
    [RunInstaller(true)]
    public class AuthenticationServicesSnapIn : PSSnapIn
    {
        public override string Name
        {
            get
            {
                return "Obrotro.DeliveryServices.Authentication.Services.Install";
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
                // Joins the resource class's full type name and the key "VendorResource" with a
                // comma, giving "<type name>,VendorResource".
                return string.Concat(typeof(FrameworkStepsResources).FullName, ",", "VendorResource");

            }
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
            get
            {
                return string.Concat(typeof(Resources).FullName, ",", "DescriptionResource");
            }
        }
    }
    
}
