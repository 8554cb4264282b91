/*
 * Finds extension DLLs in a folder beside this assembly and in install folders under Program
 * Files. It loads them into a shared read-only list and hooks assembly resolution so their
 * dependencies can be found by simple name. The Assemblies property builds the list through
 * LoadAssemblies on first access and returns the same instance after that. The resolve handler is
 * registered before any extension is loaded, since loading or inspecting an extension can request
 * further assemblies.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;

namespace Obrotro.GroupPolicy.DataModel.ContainerData
{
    /// <summary>
    /// Load extension assemblies from the special subdirectory.
    /// These assemblies are not loaded by default and also loaded by name instead
    /// of filename.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix")]
    public sealed class ExtensionAssemblies
        : ReadOnlyCollection<Assembly>
    {
        #region Instance Management

        /// <summary>
        /// Null until Assemblies is first read; later reads reuse the stored list.
        /// </summary>
        private static ExtensionAssemblies _instance;

        public static ExtensionAssemblies Assemblies
        {
            get
            {
                if (_instance == null)
                {
                    _instance = LoadAssemblies();
                }

                return _instance;
            }
        }

        #endregion

        static private ExtensionAssemblies LoadAssemblies()
        {
            // This assembly's folder. Its ExtensionsV2 subfolder is searched first, and its own
            // DLLs also back the resolve handler.
            var assemblyPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);

            // On a 64-bit machine, when MSTest runs the the "Program Files" folder
            // does not exist - instead it returns the x86 version.  Account for that here
            if (programFiles.EndsWith(" (x86)", StringComparison.OrdinalIgnoreCase))
            {
                // Trims the suffix so programFiles names the native folder. Both variants are
                // built again below by appending the suffix.
                programFiles = programFiles.Substring(0, programFiles.Length - " (x86)".Length);
            }

            var possibleFolders = new List<string>
                                      {
                                          Path.Combine(assemblyPath, "ExtensionsV2")
                                      };
            // An 8-byte pointer means a 64-bit process, which searches the native folder before
            // the x86 one; a 32-bit process uses the reverse order. Paths that don't exist are
            // dropped below.
            if (IntPtr.Size == 8)
            {
                possibleFolders.Add(Path.Combine(programFiles, @"Obrotro\Group Policy\Management\ExtensionsV2"));
                possibleFolders.Add(Path.Combine(programFiles + " (x86)", @"Obrotro\Group Policy\Management\ExtensionsV2"));
            }
            else
            {
                possibleFolders.Add(Path.Combine(programFiles + " (x86)", @"Obrotro\Group Policy\Management\ExtensionsV2"));
                possibleFolders.Add(Path.Combine(programFiles, @"Obrotro\Group Policy\Management\ExtensionsV2"));
            }

            // Distinct drops a folder listed twice, compared case-insensitively.
            var directories =
                possibleFolders
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .Where(d => Directory.Exists(d));
            // Groups DLLs by file name and keeps the first one. When two folders both hold
            // Foo.dll, the copy from the earlier folder in priority order wins, because GroupBy
            // keeps groups and their elements in first-seen order.
            var extAssemblyFiles = (from d in directories
                                    from f in Directory.GetFiles(d, "*.dll", SearchOption.TopDirectoryOnly)
                                    select new { dir = d, file = f })
                .GroupBy(a => Path.GetFileName(a.file), a => a.file)
                .Select(s => s.First())
                .ToList();

            var filteredFilesAndLocalDirectory =
                extAssemblyFiles.Concat(Directory.GetFiles(assemblyPath, "*.dll", SearchOption.TopDirectoryOnly))
                    .ToList();
            AppDomain.CurrentDomain.AssemblyResolve += (sender, args) =>
                                                           {
                                                               var filename = new AssemblyName(args.Name).Name + ".dll";
                                                               return
                                                                  filteredFilesAndLocalDirectory.Where(
                                                                      f => Path.GetFileName(f).Equals(filename, StringComparison.OrdinalIgnoreCase)
                                                                      )
                                                                      .Select(f => Assembly.LoadFile(f))
                                                                      .FirstOrDefault();
                                                           };

            var loaded = new List<Assembly>();
            foreach (var extAssembly in extAssemblyFiles)
            {
                // A DLL that can't be loaded as a managed assembly is traced and skipped, so the
                // other files still load. Other exceptions propagate out of the Assemblies getter.
                try
                {
                    loaded.Add(Assembly.LoadFrom(extAssembly));
                    Trace.WriteLine("Loaded assembly: " + extAssembly);
                }
                catch (FileLoadException exc)
                {
                    Trace.WriteLine(exc);
                }
                catch (BadImageFormatException exc)
                {
                    Trace.WriteLine(exc);
                }
            }

            return new ExtensionAssemblies(loaded);
        }

        /// <summary>
        /// Do not allow public construction of a list.  This list should be managed from
        /// the .Assemblies singleton.
        /// </summary>
        private ExtensionAssemblies(IList<Assembly> asms)
            : base(asms)
        {

        }
    }
}
