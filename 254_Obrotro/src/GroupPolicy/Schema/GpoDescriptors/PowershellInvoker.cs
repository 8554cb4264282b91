using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using Obrotro.RalveVan.VirtualDesktopAgent.Resources;

namespace Obrotro.GroupPolicy.Schema.GpoDescriptors
{
    /// <summary>
    /// Runs broker cmdlets through cached runspaces, one per snap-in version plus one under the
    /// empty key for the auto-detected version.
    /// </summary>
    static class PowershellInvoker
    {
        private static readonly Dictionary<string, Runspace> m_runspaces = new Dictionary<string, Runspace>();
        const string SnapinPrefix = "Obrotro.Broker.Admin.V";
        const string AdminVersion = "1.0";
        private static readonly object m_pipelineLock = new object();
        private static IEnumerable<string> m_installedVersions = null;

        #region Public methods

        internal static T InvokeSingleReturn<T>(Command command)
        {
            T result = default(T);

            try
            {
                using (Pipeline pipeline = CreatePipeline())
                {
                    pipeline.Commands.Add(command);
                    var psResult = pipeline.Invoke();
                    // Only the first output object is returned, unwrapped from its PSObject; the
                    // cast throws if its type is not T. With no output, default(T) is returned.
                    if (psResult.Any())
                    {
                        result = (T)(psResult.First().BaseObject);
                    }
                }
            }
            catch (Exception)
            {

                throw;
            }
            return result;

        }

        internal static void InvokeNoReturn(Command command)
        {
            try
            {
                using (Pipeline pipeline = CreatePipeline())
                {
                    pipeline.Commands.Add(command);
                    var psResult = pipeline.Invoke();
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        #endregion

        /// <summary>
        /// An enumerable containing all of the Obrotro PowerShell snap-in versions installed on the current machine
        /// </summary>
        internal static IEnumerable<string> InstalledVersions
        {
            get
            {
                // The lock makes snap-in discovery run once; CreatePipeline and the runspace cache
                // are not covered by it.
                lock (m_pipelineLock)
                {
                    if (m_installedVersions == null)
                    {
                        // If we have a version, use that to avoid spinning up yet another Runspace if possible
                        Runspace runspace = m_runspaces.Values.FirstOrDefault();
                        // A runspace created here is left open and is not added to the cache.
                        if (runspace == null)
                        {
                            runspace = RunspaceFactory.CreateRunspace();
                            runspace.Open();
                        }
                        Pipeline pipe = runspace.CreatePipeline();

                        Command getPsSnapins = new Command("Get-PSSnapin");
                        getPsSnapins.Parameters.Add(new CommandParameter("Registered"));
                        // Each name's prefix is removed below, so "Obrotro.Broker.Admin.V2"
                        // becomes the version "2".
                        getPsSnapins.Parameters.Add(new CommandParameter("Name", "Obrotro.Broker.Admin.V*"));
                        pipe.Commands.Add(getPsSnapins);
                        var results = pipe.Invoke();

                        m_installedVersions = (from s in results
                                               select s.Properties["Name"].Value.ToString().Substring(SnapinPrefix.Length)).ToArray();
                    }

                    return m_installedVersions;
                }
            }
        }

        /// <summary>
        /// Creates a new pipeline using the Obrotro PowerShell snap-in.
        /// Currently does not let you override the selected version of the Obrotro snap-in, but
        /// the C# library code for interacting with the snap-in supports this.
        /// </summary>
        /// <returns>A pipeline that has the Obrotro snap-in attached and ready for use</returns>
        private static Pipeline CreatePipeline(string version = null)
        {
            Runspace runspace;
            // A null version looks up the empty key, which holds the runspace chosen by
            // auto-detection.
            if (m_runspaces.TryGetValue(version ?? string.Empty, out runspace))
            {
                return runspace.CreatePipeline();
            }

            // If we have no version yet we need to add the snap-in first so we can tell what version to use
            runspace = RunspaceFactory.CreateRunspace();
            runspace.Open();
            if (version == null)
            {
                var versions = InstalledVersions;
                // Auto-detection needs exactly one registered snap-in. None and several are
                // reported as separate errors, because with several the choice would be ambiguous.
                if (!versions.Any())
                {
                    throw new InvalidOperationException(VDAresources.NoRalveVanSnapin);
                }
                if (versions.Skip(1).Any()) // More than one snap-in is registered!
                {
                    throw new InvalidOperationException(VDAresources.NeedRalveVanSnapin);
                }
                version = versions.First();
                // The runspace is stored under the empty key as well as under its version below,
                // so later calls with no version skip detection and Add-PSSnapin.
                m_runspaces[string.Empty] = runspace; // Save the results of our discovery here
            }
            
            Pipeline pipeline = runspace.CreatePipeline();

            var addSnapin = new Command("Add-PSSnapin");
            addSnapin.Parameters.Add(new CommandParameter("Name", SnapinPrefix+version));
            pipeline.Commands.Add(addSnapin);
            pipeline.Invoke();
            // Add-PSSnapin reports failure through the error stream rather than by throwing, so
            // the stream is checked here and only the first error is surfaced.
            if (pipeline.Error.Count != 0)
            {
                Runspace cached;
                if (m_runspaces.TryGetValue(string.Empty, out cached) && cached == runspace)
                {
                    m_runspaces.Remove(string.Empty);
                }
                throw new InvalidOperationException(pipeline.Error.Read().ToString());
            }

            m_runspaces[version] = runspace;

            // A fresh pipeline is returned because the one used for Add-PSSnapin has already been
            // invoked and cannot be reused.
            return runspace.CreatePipeline();
        }
    }
}
