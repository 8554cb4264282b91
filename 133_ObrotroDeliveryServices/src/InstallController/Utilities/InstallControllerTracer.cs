using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.InstallController.Utilities
{
    /// <summary>
    /// A class used to provide trace information to support MSI debugging.
    /// <para>
    /// The file trace log filename is customisable and the location of file is always in
    /// 'Installation Dir\Admin\logs\' directory.
    /// </para>
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    internal static class InstallControllerTracer
    {
        /// <summary>
        /// Throws ArgumentNullException for both a null and an empty file name.
        /// </summary>
        public static FileTracer GetFileTracer(string filename, string category, bool includeTime)
        {
            if (String.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException("filename");
            }

            // Get logs location from Framework install directory and specify log file name
            var dirPath = Path.Combine(RegistryUtils.GetFrameworkInstallLocation(), @"Admin\logs\");
            // The log folder comes from the registry install location, so this throws when that
            // value is missing.
            var filePath = Path.Combine(dirPath, filename);
            // With includeTime a file name "setup" becomes "setup_05-03-2024_14.07.09.log".
            // Without it, repeated calls reuse "setup.log".
            var fullFilePath = (!includeTime) 
                                    ? string.Format(CultureInfo.InvariantCulture, "{0}.log", filePath)
                                    : string.Format(CultureInfo.InvariantCulture, "{0}_{1:dd-MM-yyyy_HH.mm.ss}.log", filePath, SystemTime.Now);

            // Setup trace logging
            var fileTracer = new FileTracer(fullFilePath, category);
            // The tracer is returned already started, so callers must not start it again.
            fileTracer.StartTrace();
            return fileTracer;
        }

        public static FileTracerWrapper GetFileTracerWrapper(string filename, string category, bool includeTime)
        {
            return new FileTracerWrapper(GetFileTracer(filename, category, includeTime));
        }
    }
}
