/*
 * Describes this assembly's cmdlets to PowerShell as a snap-in with a fixed name and localized
 * vendor and description text.
 */
using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.ConfigurationReplication.FeatureInstance;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;
using Obrotro.DeliveryServices.Framework.Diagnostics;
using Obrotro.DeliveryServices.Framework.Install;

namespace Obrotro.DeliveryServices.ConfigurationReplication.Installer
{
    /// <summary>
    /// RunInstaller(true) lets installer tools such as InstallUtil find this class and register the
    /// snap-in.
    /// </summary>
    [RunInstaller(true)]
    public class ConfigurationReplicationSnapIn : PSSnapIn
    {
        public override string Name
        {
            get { return "Obrotro.DeliveryServices.ConfigurationReplication.Commands"; }
        }

        public override string Vendor
        {
            get { return FrameworkStepsResources.VendorResource; }
        }

        /// <summary>
        /// The "BaseName,ResourceId" string lets PowerShell load the vendor text from the resource
        /// set, matching what Vendor returns.
        /// </summary>
        public override string VendorResource
        {
            get { return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource"; }
        }

        public override string Description
        {
            get { return Properties.Resources.DescriptionResource; }
        }

        /// <summary>
        /// Uses the same "BaseName,ResourceId" form, pointing at the resource that Description
        /// reads.
        /// </summary>
        public override string DescriptionResource
        {
            get { return "Obrotro.DeliveryServices.ConfigurationReplication.Installer.Properties.Resources,DescriptionResource"; }
        }
    }
}
