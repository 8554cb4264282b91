using System.Diagnostics.CodeAnalysis;
using System.Management.Automation;
using System.ComponentModel;

namespace Obrotro.DeliveryServices.ConfigurationProvider
{
    /// <summary>
    /// PowerShell snap-in that registers the Delivery Services configuration provider.
    /// </summary>
    [RunInstaller(true)]
    [SuppressMessage("Microsoft.Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
    public class ConfigurationProviderSnapIn : PSSnapIn
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConfigurationProviderSnapIn()
            : base()
        {   
        }
        
        /// <summary>
        ///  Gets the name of this PowerShell snap-in.  The name of the PowerShell snap-in is used in PowerShell
        ///  to load the PowerShell snap-in.  The name of the PowerShell snap-in is recorded in the Windows registry.
        ///  This method is called when the PowerShell snap-in is loaded.
        /// </summary>
        public override string Name
        {
            // This name is recorded in the registry at install time; renaming it stops existing
            // Add-PSSnapin calls from loading the snap-in.
            get { return "Obrotro.DeliveryServices.ConfigurationProvider"; }
        }

        /// <summary>
        ///  Gets the vendor of this PowerShell snap-in.
        /// </summary>
        public override string Vendor
        {
            get { return "Obrotro Systems, Inc."; }
        }

        /// <summary>
        /// Gets the description of this PowerShell snap-in.
        /// </summary>
        public override string Description
        {            
            get { return "Delivery Services Configuration Provider"; }
        }

        /// <summary>
        /// Gets the formats file (.format.ps1xml) used by this PowerShell snap-in.
        /// </summary>
        public override string[] Formats
        {            
            // The formats file is looked up by this name, so it has to ship with the assembly
            // under exactly this name.
            get { return new string[] { "Obrotro.DeliveryServices.ConfigurationProvider.Format.ps1xml" }; }
        }        
    }
}
