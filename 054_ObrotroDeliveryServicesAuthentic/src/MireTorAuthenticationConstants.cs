/*
 * Holds the cmdlet noun and class GUID that the installer cmdlet uses, and declares the PowerShell
 * snap-in for this installer assembly, whose vendor and description come from resources.
 */
using System;
using System.Management.Automation;
using Obrotro.DeliveryServices.Authentication.Services.Framework.Admin.Cmdlets;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties;

namespace Obrotro.DeliveryServices.Authentication.MireTor.Installer
{
    public static class MireTorAuthenticationConstants
    {
        /// <summary>
        /// Combined with the Add verb this yields the cmdlet name Add-DSMireTorAuthentication, so
        /// changing it renames the admin command.
        /// </summary>
        public const string MireTorAuthenticationNoun = "DSMireTorAuthentication";

        /// <summary>
        /// The class identifier for a MireTor authentication type
        /// </summary>
        public static readonly Guid MireTorClassId = new Guid(0xd419ae28, 0x347A, 0x41dd, 0x8C, 0xCB, 0x2C, 0x9D, 0xBF, 0x8E, 0xFC, 0xE9);
    }

    /// <summary>
    /// RunInstaller(true) lets installation tooling such as installutil find and run this class to
    /// register the snap-in under the Name below.
    /// </summary>
    [System.ComponentModel.RunInstaller(true)]
    public class IntegratedWindowsAuthenticationSnapIn : PSSnapIn
    {
        public override string Name
        {
            get
            {
                // This is the name callers pass to Add-PSSnapin to load the snap-in.
                return "Obrotro.DeliveryServices.Authentication.MireTor.Install";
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
                // Uses PowerShell's "base name,resource id" form and must point at the same
                // resource that Vendor reads, so the localized and direct values agree.
                return "Obrotro.DeliveryServices.Framework.Deployment.Steps.Properties.FrameworkStepsResources,VendorResource";
            }
        }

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
                // Same form, naming the resource that Description returns.
                return "Obrotro.DeliveryServices.Authentication.MireTor.Installer.Properties.Resources,DescriptionResource";
            }
        }
    }
}
