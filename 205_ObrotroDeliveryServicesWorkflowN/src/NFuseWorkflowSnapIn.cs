/*
 * Registers a Windows PowerShell snap-in, giving the name, vendor and description that PowerShell
 * shows for it. Vendor text comes from the framework steps resources, while the description comes
 * from this assembly's own resources.
 */
namespace Obrotro.DeliveryServices.Workflow.NFuse.Installer
{
    using System.ComponentModel;
    using System.Management.Automation;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Web.Deployment.Cmdlets;
    using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
    using Obrotro.DeliveryServices.Workflow.NFuse.Installer.Properties;

    /// <summary>
    /// Lets installutil run the snap-in installer, which registers the snap-in with PowerShell.
    /// </summary>
    [RunInstaller(true)]
    public class NFuseWorkflowSnapIn : PSSnapIn
    {
        /// <summary>
        /// Changing this string changes the name passed to Add-PSSnapin.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Obrotro.DeliveryServices.Workflow.NFuse.Install";
            }
        }


        public override string Vendor
        {
            get
            {
                return FrameworkStepsResources.VendorResource;
            }
        }

        /// <summary>
        /// Uses the "resource base name,resource name" form that PowerShell uses to load localized
        /// text, so it must match the resource class that Vendor reads.
        /// </summary>
        public override string VendorResource
        {
            get
            {
                return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource";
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
                return "Obrotro.DeliveryServices.Workflow.NFuse.Installer.Properties.Resources,DescriptionResource";
            }
        }
    }
}
