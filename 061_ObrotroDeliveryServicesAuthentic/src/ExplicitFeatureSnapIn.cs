using System.ComponentModel;
using System.Management.Automation;
using Obrotro.DeliveryServices.Authentication.Explicit.Installer.Properties;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

namespace Obrotro.DeliveryServices.Authentication.Explicit.Installer
{
    /// <summary>
    /// Constants related to the explicit authentication feature.
    /// </summary>
    public static class ExplicitFeatureConstants
    {
        /// <summary>
        /// Noun value for explicit authentication feature.
        /// </summary>
        public const string ExplicitFeatureNoun = "DSExplicitAuthentication";

        /// <summary>
        /// ClassId for the explicit authentication feature.
        /// </summary>
        public static readonly System.Guid ExplicitFeatureClassId = new System.Guid("D9C049FB-9ADA-4acc-B396-F382B9DC81BD");
    }

    /// <summary>
    /// Represents the SnapIn (PowerShell module) for explicit authentication feature.
    /// </summary>
    [RunInstaller(true)]
    public class ExplicitFeatureSnapIn : PSSnapIn
    {
        /// <summary>
        /// Gets the name of the module.
        /// </summary>
        public override string Name
        {
            // This is the name the snap-in is registered and loaded under, so renaming it means
            // registering it again and updating every script that loads it by the old name.
            get { return "Obrotro.DeliveryServices.Authentication.Explicit.Install"; }
        }

        /// <summary>
        /// Gets the vendor information for the PowerShell module.
        /// </summary>
        public override string Vendor
        {
            // The vendor text comes from the shared framework resources, not from this assembly's
            // own resources.
            get { return FrameworkStepsResources.VendorResource; }
        }

        /// <summary>
        ///  Gets the resource information for vendor information of the PowerShell module.
        /// </summary>
        public override string VendorResource
        {
            // This string has the form "resource base name,key" and must stay in step with the
            // resource class that Vendor reads.
            get { return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource"; }
        }

        /// <summary>
        ///  Gets the description for the PowerShell module.
        /// </summary>
        public override string Description
        {
            // The description comes from this assembly's own Resources class.
            get { return Resources.DescriptionResource; }
        }

        /// <summary>
        /// Gets the resource information for description of the PowerShell module.
        /// </summary>
        public override string DescriptionResource
        {
            // This string has the same "resource base name,key" form and must match the resource
            // that Description reads.
            get { return "Obrotro.DeliveryServices.Authentication.Explicit.Installer.Properties.Resources,DescriptionResource"; }
        }
    }
}
