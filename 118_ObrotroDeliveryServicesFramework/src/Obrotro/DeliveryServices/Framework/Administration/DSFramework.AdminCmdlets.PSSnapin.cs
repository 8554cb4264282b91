/*
 * Registers the administration cmdlets as a Windows PowerShell snap-in. The RunInstaller attribute
 * lets installer tooling find the class, and the overridden properties supply the snap-in name
 * plus its vendor and description. Vendor and description are each given twice: as text read from
 * the assembly's resources, and as a "base name,key" reference that PowerShell can resolve on its
 * own.
 */
using System.ComponentModel; 
using System.Management.Automation;
using System.Management.Automation.Provider;
using System.Management.Automation.Runspaces;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;

namespace Obrotro.DeliveryServices.Framework.Administration
{
    [RunInstaller(true)]
    public class Installer : System.Management.Automation.PSSnapIn
    {
        private IContainer components;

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
                return @"Obrotro.DeliveryServices.Framework.Commands.Properties.Resources,DescriptionResource";
            }
        }
        public override string Name
        {
            get
            {
                return "Obrotro.DeliveryServices.Framework.Commands";
            }
        }
        public override string Vendor
        {
            get
            {
                return Properties.Resources.VendorResource;
            }
        }
        public override string VendorResource
        {
            get
            {
                return @"Obrotro.DeliveryServices.Framework.Commands.Properties.Resources,VendorResource";
            }
        }

        /// <summary>
        /// Disposes the component container only on an explicit Dispose, not from a finalizer, and
        /// then lets the snap-in base class release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }

}
