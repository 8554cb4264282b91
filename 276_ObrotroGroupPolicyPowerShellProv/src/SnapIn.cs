using System.ComponentModel;
using System.Management.Automation;

namespace Obrotro.GroupPolicy.PowerShellProvider
{
    /// <summary>
    /// RunInstaller lets installutil register this snap-in, after which Add-PSSnapin can load it by
    /// the Name below.
    /// </summary>
    [RunInstaller(true)]
    public class SnapIn : PSSnapIn
    {
        /// <summary>
        /// Provides a description of the Snap-in.
        /// </summary>
        public override string Description
        {
            get { return "Obrotro Group Policy Provider"; }
        }

        /// <summary>
        /// The name of the Snap-in
        /// </summary>
        public override string Name
        {
            // Scripts pass this exact string to Add-PSSnapin, so changing it breaks existing
            // profiles and scripts.
            get { return "Obrotro.Common.GroupPolicy"; }
        }

        /// <summary>
        /// Gets the vendor name of the Snap-in.
        /// </summary>
        public override string Vendor
        {
            get { return "Obrotro Systems, Inc."; }
        }
    }
}
