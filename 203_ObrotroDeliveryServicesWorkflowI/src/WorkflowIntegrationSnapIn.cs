using System.ComponentModel;
using Obrotro.DeliveryServices.Workflow.Installer.Properties;
using System.Management.Automation;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

namespace Obrotro.DeliveryServices.Workflow.Installer
{
    /// <summary>
    /// SnapIn class.
    /// </summary>
    [RunInstaller(true)]
    public class WorkflowIntegrationSnapIn : PSSnapIn
    {
        /// <summary>
        /// The SnapIn name.
        /// </summary>
        public override string Name
        {
            get
            {
                // PowerShell registers and loads the snap-in by this name, so changing it breaks
                // existing Add-PSSnapin calls.
                return "Obrotro.DeliveryServices.Workflow.Install";
            }
        }
        /// <summary>
        /// The Vendor's name. 
        /// </summary>
        public override string Vendor
        {
            get
            {
                return FrameworkStepsResources.VendorResource;
            }
        }
        /// <summary>
        /// Resource string for the vendor name for localization support.
        /// </summary>
        public override string VendorResource
        {
            get
            {
                // The form is resource base name, a comma, then key; it must name the same
                // resource as Vendor so localized and default text agree.
                return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource";
            }
        }

        /// <summary>
        /// The textual description of the SnapIn.
        /// </summary>
        public override string Description
        {
            get
            {
                return Resources.DescriptionResource;
            }
        }

        /// <summary>
        /// Resource string for the SnapIn description for localization support.
        /// </summary>
        public override string DescriptionResource
        {
            get
            {
                // The base name and key must match Resources.DescriptionResource, which
                // Description returns, for localized lookups to find the same text.
                return "Obrotro.DeliveryServices.Workflow.Installer.Properties.Resources,DescriptionResource";
            }
        }
    }
}
