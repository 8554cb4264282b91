using System;
using System.ComponentModel;
using System.Management.Automation;

namespace Obrotro.DeliveryServices.ResourcesCommon.Installer
{
    /// <summary>
    /// Co-op PSSnapIn
    /// </summary>
    [RunInstaller(true)] // attribute tells installutil that this is the target for installutil.exe
    public class ResourcesCoreSnapIn : System.Management.Automation.PSSnapIn
    {
        /// <summary>
        /// Gets the name of a class derived from PSSnapIn.
        /// </summary>
        /// <returns>
        /// The name of the snap-in.
        /// </returns>
        /// <exception cref="T:System.ArgumentException">
        /// The snap-in name is null or empty.
        /// </exception>
        /// <exception cref="T:System.InvalidOperationException">
        /// The snap-in name is unknown when reflection on the assembly fails.
        /// </exception>
        /// <exception cref="T:System.ArgumentNullException">
        /// The class that derives from <see cref="T:System.Management.Automation.PSSnapIn"/> is null.
        /// </exception>
        /// <exception cref="T:System.ArgumentException">
        /// The assembly that contains the exception is not valid.
        /// </exception>
        /// <exception cref="T:System.OverflowException">
        /// The name of the assembly is too long.
        /// </exception>
        public override string Name
        {
            get
            {
                // PowerShell registers and loads the snap-in under this name, so renaming it
                // breaks any script or profile that adds it by the old name.
                return "Obrotro.DeliveryServices.ResourcesCommon.Install";
            }
        }

        /// <summary>
        /// Gets the vendor of the PSSnapIn.
        /// </summary>
        public override string Vendor
        {
            get
            {
                // The vendor text is read from the shared framework steps resources, so this
                // snap-in's vendor always matches theirs.
                return Framework.Deployment.Steps.Properties.FrameworkStepsResources.VendorResource;
            }
        }

        /// <summary>
        /// Gets the resource reference for the vendor. This value of the property is the following format:
        /// assemblyname,resourcename.
        /// </summary>
        public override string VendorResource
        {
            get
            {
                // This reference must stay in the assemblyname,resourcename form and name the same
                // resource that Vendor reads, or the displayed vendor will not match it.
                return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource";
            }
        }

        /// <summary>
        /// Gets the description of the PSSnapIn.
        /// </summary>
        public override string Description
        {
            get
            {
                return Properties.Resources.DescriptionResource;
            }
        }

        /// <summary>
        /// Gets the resource reference for the description of the snap-in. This value 
        /// of the property is in the following format:
        /// assemblyname,resourcename.
        /// </summary>
        public override string DescriptionResource
        {
            get
            {
                // This reference must keep naming the resource that Description reads, in the same
                // assemblyname,resourcename form, so both give the same text.
                return "Obrotro.DeliveryServices.ResourcesCommon.Installer.Properties.Resources,DescriptionResource";
            }
        }
    }
}
