namespace Obrotro.DeliveryServices.Authentication.FormsProtocol.Installer
{
    using System.ComponentModel;
    using System.Management.Automation;
    using Framework.Deployment.Steps.Properties;
    using Properties;

    /// <summary>
    ///  Encapsulates textual module information associated with this module
    /// </summary>
    [RunInstaller(true)]
    public class FormsProtocolSnapIn : PSSnapIn
    {
        #region PSSnapIn Overrides

        /// <summary>
        /// Gets the name with which the snap-in will be registered with the PowerShell runtime.
        /// </summary>
        public override string Name
        {
            // This is the name the snap-in is registered under, so changing it changes the name
            // that callers pass when adding the snap-in.
            get { return "Obrotro.DeliveryServices.Authentication.FormsProtocol.Install"; }
        }

        /// <summary>
        /// Gets the vendor of the snap-in.
        /// </summary>
        public override string Vendor
        {
            get { return FrameworkStepsResources.VendorResource; }
        }

        /// <summary>
        /// Gets the resource path for the vendor property. The string is of the form:
        /// "<resourceBaseName>, <resourcePropertyName>"
        /// </summary>
        public override string VendorResource
        {
            get
            {
                // The vendor text comes from the shared framework resources rather than this
                // assembly, so the base name must match that class's full name exactly.
                return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources," +
                       "VendorResource";
            }
        }

        /// <summary>
        /// Gets the description for the snap-in.
        /// </summary>
        public override string Description
        {
            get
            {
                return Resources.DescriptionResource;
            }
        }

        /// <summary>
        /// Gets the description resource path for the snap-in. The string is in the form:
        /// "<resourceBaseName>, <resourcePropertyName>"
        /// </summary>
        public override string DescriptionResource
        {
            get
            {
                // The base name and property name must match the Resources class and its
                // DescriptionResource property, or the description cannot be resolved by resource
                // lookup.
                return "Obrotro.DeliveryServices.Authentication.FormsProtocol.Installer.Properties.Resources," +
                       "DescriptionResource";
            }
        }
        #endregion
    }
}
