/*
 * Base class for the DSFeatureClass cmdlets. It supplies the shared cmdlet noun and a helper that
 * turns known feature and install exceptions into localized warning text. Derived cmdlets call the
 * helper from their catch blocks, after writing their own generic failure warning and before
 * writing an ErrorRecord. The helper therefore adds a second, more specific warning, and also
 * traces the text.
 */
namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Feature
{
    using System;
    using System.IO;
    using System.Management.Automation;

    using Obrotro.DeliveryServices.Framework.Commands.Abstractions;
    using Obrotro.DeliveryServices.Framework.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Install.Exceptions;
    using Obrotro.DeliveryServices.Framework.Utilities;

    using Properties = Obrotro.DeliveryServices.Framework.Administration.Properties;

    /// <summary>
    /// Base class for all PowerShell commands that reference DSFeatureClass method invocations.
    /// </summary>
    public abstract class DSFeatureClassCmdletBase : DSCmdletBase
    {
        /// <summary>
        /// Noun given to the DSFeatureClass commandlets.
        /// </summary>
        internal const string FEATURE_NOUN = "DSFeatureClass";

        /// <summary>
        /// Error message output helper for certain DS features class exceptions.
        /// </summary>
        /// <param name="ex">The exception (could be an inner exception) which requires additional output.</param>
        protected void GiveExtraErrorMessageDetails(Exception ex)
        {
            // Stays null unless one of the checked exception types matches; a null or empty value
            // later means falling back to the exception's own message.
            string message = null;

            // The checks run top to bottom and stop at the first match, so if one checked type
            // derives from another, the earlier branch decides the message.
            if (ex is FileNotFoundException)
            {
                var fileNotFoundException = ex as FileNotFoundException;
                // The missing file's name from the exception fills the resource format string, so
                // the warning names the file rather than giving generic text.
                message = string.Format(Properties.Resources.FileNotFoundError, fileNotFoundException.FileName);
            }
            else if (ex is ClassDependencyNotFoundException)
            {
                message = Properties.Resources.PreRequisiteFeaturesMissing;
            }
            else if (ex is FeatureAlreadyInstalledException)
            {
                message = Properties.Resources.FeatureAlreadyInstalled;
            }
            else if (ex is FeatureClassNotFoundException)
            {
                message = Properties.Resources.FeatureNotInstalled;
            }
            else if (ex is FeatureInstanceDependenciesExistException)
            {
                message = Properties.Resources.FeatureInstancesExistOnUninstall;
            }
            else if (ex is FeatureDependenciesExistException)
            {
                message = Properties.Resources.FeatureDependenciesExistOnUninstall;
            }
            else if (ex is CannotDeleteLoadedAssemblyException)
            {
                var e = ex as CannotDeleteLoadedAssemblyException;
                // Only the first entry of Files is put into the message, even when the exception
                // lists several locked assemblies.
                message = string.Format(Properties.Resources.CannotDeleteLockedAssembly, e.Files[0]);
            }

            // For example, an ArgumentOutOfRangeException matches no branch, so its own Message
            // becomes the warning text.
            message = string.IsNullOrEmpty(message) ? ex.Message : message;
            DSCmdletBase.TraceLine("DSFeatureClass: Error {0}", message);
            this.WriteWarning(message);
        }
    }
}
