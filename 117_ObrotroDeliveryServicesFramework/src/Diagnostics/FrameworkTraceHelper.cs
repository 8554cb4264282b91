using System;
using System.Globalization;
using System.IO;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework.Install;

namespace Obrotro.DeliveryServices.Framework.Diagnostics
{
    /// <summary>
    /// A helper class to establish new diagnostic components
    /// </summary>
    public static class FrameworkTraceHelper
    {
        /// <summary>
        /// Gets a fileTracer
        /// </summary>
        /// <returns>A new fileTracer that apears in the Admin\logs folder of the install directory</returns>
        public static FileTracer GetFileTracer(string filename, string category, bool includeTime)
        {
            // An empty name is also rejected, though the exception type says null.
            if(string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException("filename");
            }
            // The log folder always sits under the install directory read from the registry,
            // whatever the caller's working directory.
            string traceDirectory = Path.Combine(DSRegistry.GetRegistry().Path.InstallDir, @"Admin\logs\");
            DSPath.EnsureDirectoryExists(traceDirectory);

            var tracePathWithName = Path.Combine(traceDirectory, filename);
            // Unlike CmdletTracer, this uses "HH", a 24-hour clock, so e.g. 14:05:09 gives
            // "setup_05-03-2024_14.05.09.log"; without the time every call reuses "setup.log".
            var tracePath = includeTime ?
                            string.Format(
                                CultureInfo.InvariantCulture, 
                                "{0}_{1:dd-MM-yyyy_HH.mm.ss}.log", 
                                tracePathWithName, 
                                SystemTime.Now) :
                            string.Format(
                                CultureInfo.InvariantCulture, 
                                "{0}.log", 
                                tracePathWithName);
            
            // The tracer is started before it is returned; the caller owns it and must end it.
            var tracer = new FileTracer(tracePath, category);
            tracer.StartTrace();
            return tracer;
        }

        /// <summary>
        /// Gets a fileTracerWrapper
        /// </summary>
        /// <returns>A new fileTracerWrapper that apears in the Admin\logs folder of the install directory</returns>
        public static FileTracerWrapper GetFileTracerWrapper(string filename, string category, bool includeTime)
        {
            return new FileTracerWrapper(GetFileTracer(filename, category, includeTime));
        }
    }
}
