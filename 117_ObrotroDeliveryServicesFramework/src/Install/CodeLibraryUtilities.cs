/*
 * Puts an assembly on the machine in three independent ways, each taking a file path: running its
 * installer classes through AssemblyInstaller with commit or rollback, registering its types for
 * COM with the code base recorded, and adding it to or removing it from the global assembly cache
 * through fusion's IAssemblyCache. No state is shared between calls, and a fresh cache object is
 * created for each cache operation. HRESULTs from the cache are turned into exceptions.
 * IsAssemblyLoaded reports whether a file is already loaded in this domain.
 */
namespace Obrotro.DeliveryServices.Framework.Install
{
    #region Namespaces
    using System;
    using System.Collections;
    using System.Configuration.Install;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using Trace = System.Diagnostics.Trace;
    #endregion

    /// <summary>
    /// Installs the code libraries of a feature: into the global assembly cache, through their
    /// installer classes (as InstallUtil does), and as COM registrations; and takes them out again.
    /// </summary>
    public static class CodeLibraryUtilities
    {
        /// <summary>
        /// Fusion's factory for the cache object; it returns an HRESULT, and the second argument is
        /// passed as 0.
        /// </summary>
        [DllImport("fusion.dll")]
        private static extern Int32 CreateAssemblyCache(out IAssemblyCache assemblyCache, Int32 reserved);

        /// <summary>
        /// Whether an assembly loaded in this application domain was loaded from the file.
        /// </summary>
        public static bool IsAssemblyLoaded(string assemblyPath)
        {
            // Compared by full path and case-insensitively, so a relative path such as "bin\a.dll"
            // matches the location of the loaded file.
            string fullPath = Path.GetFullPath(assemblyPath);
            // Dynamic assemblies have no file behind them, and reading their Location throws
            // NotSupportedException, so they are filtered out first.
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => !assembly.IsDynamic)
                .Any(assembly => string.Equals(assembly.Location, fullPath, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Runs the installers of the assembly and commits them; rolls them back on failure.
        /// </summary>
        public static void InstallAssembly(string assemblyPath)
        {
            Trace.WriteLine("CodeLibraryUtilities: installing " + assemblyPath);
            // UseNewContext gives each call its own install context; no command-line options are
            // passed to the installers.
            var installer = new AssemblyInstaller(assemblyPath, new string[0]) { UseNewContext = true };
            var savedState = new Hashtable();
            try
            {
                // Install fills savedState, and Commit or Rollback read it back, so all of them
                // must get the same dictionary.
                installer.Install(savedState);
                installer.Commit(savedState);
            }
            catch
            {
                // A failure in either Install or Commit undoes the installers' work, then the
                // original exception is rethrown.
                installer.Rollback(savedState);
                throw;
            }
        }

        public static void UninstallAssembly(string assemblyPath)
        {
            Trace.WriteLine("CodeLibraryUtilities: uninstalling " + assemblyPath);
            var installer = new AssemblyInstaller(assemblyPath, new string[0]) { UseNewContext = true };
            // The installers get null as their saved state, since none from the install is kept.
            installer.Uninstall(null);
        }

        public static void RegisterAssembly(string assemblyPath)
        {
            Trace.WriteLine("CodeLibraryUtilities: registering " + assemblyPath);
            // Assembly.LoadFrom loads the file into this domain; SetCodeBase records the file's
            // location in the registration so COM can find it outside the global assembly cache.
            new RegistrationServices().RegisterAssembly(Assembly.LoadFrom(assemblyPath), AssemblyRegistrationFlags.SetCodeBase);
        }

        public static void UnregisterAssembly(string assemblyPath)
        {
            Trace.WriteLine("CodeLibraryUtilities: unregistering " + assemblyPath);
            new RegistrationServices().UnregisterAssembly(Assembly.LoadFrom(assemblyPath));
        }

        public static void AddAssemblyToCache(string assemblyPath)
        {
            Trace.WriteLine("CodeLibraryUtilities: adding to the assembly cache " + assemblyPath);
            // Force replaces an assembly of the same identity already in the cache; null means no
            // install reference.
            Marshal.ThrowExceptionForHR(GetAssemblyCache().InstallAssembly((Int32)AssemblyCommitFlags.Force, assemblyPath, null));
        }

        public static void RemoveAssemblyFromCache(string assemblyPath)
        {
            // The cache removes by display name (name, version, culture, public key token), so it
            // is read from the file's metadata, which needs the file to still exist.
            string assemblyName = AssemblyName.GetAssemblyName(assemblyPath).FullName;
            Trace.WriteLine("CodeLibraryUtilities: removing from the assembly cache " + assemblyName);
            AssemblyCacheUninstallDisposition disposition;
            // The disposition is not examined, so a successful HRESULT is all that counts.
            Marshal.ThrowExceptionForHR(GetAssemblyCache().UninstallAssembly(0, assemblyName, null, out disposition));
        }

        private static IAssemblyCache GetAssemblyCache()
        {
            IAssemblyCache assemblyCache;
            Marshal.ThrowExceptionForHR(CreateAssemblyCache(out assemblyCache, 0));
            return assemblyCache;
        }
    }
}
