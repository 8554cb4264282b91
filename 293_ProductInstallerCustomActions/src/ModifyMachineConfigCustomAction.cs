namespace ProductInstallerCustomActions
{
    using Obrotro.DeliveryServices.Xml.Modifier;
    using Microsoft.Deployment.WindowsInstaller;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    
    /// <summary>
    /// Class to contain our .NET config file modifications
    /// </summary>
    public class ModifyMachineConfigCustomAction
    {
        /// <summary>Embedded resource configuration file</summary>
        private const string MachineMergeConfig = "ProductInstallerCustomActions.machine.merge.config";
        
        /// <summary>Embedded resource configuration file</summary>
        private const string MachineUnmergeConfig = "ProductInstallerCustomActions.machine.unmerge.config";
        
        /// <summary>.NET install location</summary>
        private static readonly string MicrosoftDotNetFolder = Path.Combine("%systemroot%", "Microsoft.NET");
        
        /// <summary>Subfolder for 64 bit .NET</summary>
        private const string Framework64 = "Framework64";

        /// <summary>Collection key for 64 bit .NET bitness</summary>
        private const string Bit64 = "64-bit";
        
        /// <summary>Subfolder for 32 bit .NET</summary>
        private const string Framework = "Framework";

        /// <summary>Collection key for 32 bit .NET bitness</summary>
        private const string Bit32 = "32-bit";

        /// <summary>Config file location relative to .NET folder</summary>
        private static readonly string ConfigMachineConfig = Path.Combine("Config", "machine.config");

        /// <summary>Failed to load .NET merge / unmerge file</summary>
        private const string InstructionsNotFoundError = "Error occured updating .NET machine.config, unable to read embedded instructions";

        /// <summary>Failed to find .NET folder</summary>
        private const string DotNetNotInstalledAtDefaultLocation = "Error occured updating .NET machine.config, .NET not found at default location";

        /// <summary>Logged if .NET bitness not found</summary>
        private const string DotNetBitnessNotFound = "Warning occured updating .NET machine.config, {0} .NET not found at default location";

        /// <summary>Logged if .NET version not supported</summary>
        private const string UnsupportedDotNetVersionFound = "Found {0} .NET version {1} but it is not in the supported versions list";

        /// <summary>Logged if .NET version is missing a config file</summary>
        private const string NoMachineConfigFileFound = "Found {0} .NET version {1} but it had no machine.config file";
        
        /// <summary>List of supported .NET versions</summary>
        private static readonly Dictionary<string, Dictionary<string, DotNetVersion>> DotNetVersions = new Dictionary<string, Dictionary<string, DotNetVersion>>
        {
            {
                "v2.0", new Dictionary<string, DotNetVersion>
                {
                    {
                        Bit32, new DotNetVersion
                        {
                            Bitness = Bit32,
                            MergeFile = MachineMergeConfig,
                            UnmergeFile = MachineUnmergeConfig
                        }
                    },
                    {
                        Bit64, new DotNetVersion
                        {
                            Bitness = Bit64,
                            MergeFile = MachineMergeConfig,
                            UnmergeFile = MachineUnmergeConfig
                        }
                    }
                }
            },
            {
                "v4.0", new Dictionary<string, DotNetVersion>
                {
                    {
                        Bit32, new DotNetVersion
                        {
                            Bitness = Bit32,
                            MergeFile = MachineMergeConfig,
                            UnmergeFile = MachineUnmergeConfig
                        }
                    },
                    {
                        Bit64, new DotNetVersion
                        {
                            Bitness = Bit64,
                            MergeFile = MachineMergeConfig,
                            UnmergeFile = MachineUnmergeConfig
                        }
                    }
                }
            }
        };

        /// <summary>
        ///     This custom action is for merging the settings in .NET configuration files for the installer.
        /// </summary>
        /// <param name="session">WiX session object.</param>
        /// <returns>Success regardless of the outcome of the exception.</returns>
        [CustomAction]
        public static ActionResult MergeDotNetMachineConfig(Session session)
        {
            // Any exception, including a missing .NET folder or missing embedded instructions, is
            // only logged; the install never fails because of this step.
            try
            {
                // Discovery and instruction loading for every version run before any
                // machine.config is written, so a missing embedded resource throws before any file
                // is changed.
                UpdateDotNetMachineConfig(session, true);
            }
            catch (Exception e)
            {
                string logMessage = "[ModifyMachineConfigCustomAction::MergeDotNetMachineConfig] Failed due to exception: " + e;
                session.Log(logMessage);
            }

            // Always Success, so a failed merge leaves machine.config files partly or wholly
            // unmodified without stopping the install.
            return ActionResult.Success;
        }

        /// <summary>
        ///     This custom action is for removing the settings in .NET configuration files for the installer.
        /// </summary>
        /// <param name="session">WiX session object.</param>
        /// <returns>Success regardless of the outcome of the exception.</returns>
        [CustomAction]
        public static ActionResult UnmergeDotNetMachineConfig(Session session)
        {
            try
            {
                // Unmerge follows the same path as merge; only the embedded instruction resource
                // chosen differs.
                UpdateDotNetMachineConfig(session, false);
            }
            catch (Exception exception)
            {
                string errorMessage = "[ModifyMachineConfigCustomAction::UnmergeDotNetMachineConfig] Failed due to exception: " + exception;
                session.Log(errorMessage);
            }

            // Always Success so that uninstall continues even when a config could not be restored.
            return ActionResult.Success;
        }

        /// <summary>
        ///     This helper method is for merging the settings in .NET configuration files for the installer.
        /// </summary>
        /// <param name="session">WiX session object.</param>
        /// <param name="isMerge">True to merge, false to unmerge.</param>
        public static void UpdateDotNetMachineConfig(Session session, bool isMerge)
        {
            // 32-bit is scanned before 64-bit; a missing Framework64 folder is only logged, while
            // a missing Microsoft.NET root throws and stops both scans.
            FindDotNetVersions(session, Framework, Bit32, isMerge);
            FindDotNetVersions(session, Framework64, Bit64, isMerge);

            // Only entries flagged IsInstalled by the scans are processed, so a version/bitness
            // pair with no machine.config is skipped.
            foreach (KeyValuePair<string, Dictionary<string, DotNetVersion>> versionBitness in DotNetVersions)
            {
                // Each DotNetVersion in the static table is mutated in place, so state from an
                // earlier call in the same process stays set and can be processed again.
                foreach (DotNetVersion installedDotNetVersion in versionBitness.Value.Where(kvp => kvp.Value.IsInstalled).Select(kvp => kvp.Value))
                {
                    // Versions are processed one at a time; an exception here stops the loop,
                    // leaving earlier configs already saved and later ones untouched.
                    ProcessInstructionsXml(session, installedDotNetVersion);
                }
            }
        }

        /// <summary>
        ///     This helper method is for merging the settings in .NET configuration files for the installer.
        /// </summary>
        /// <param name="session">WiX session object.</param>
        /// <param name="dotNetSubFolder">subfolder for bitness</param>
        /// <param name="bitness">32 or 64</param>
        /// <param name="isMerge">True to merge, false to unmerge.</param>
        private static void FindDotNetVersions(Session session, string dotNetSubFolder, string bitness, bool isMerge)
        {
            // Expands %systemroot%, e.g. to C:\Windows\Microsoft.NET on a typical system.
            DirectoryInfo dotNetFolder = new DirectoryInfo(Environment.ExpandEnvironmentVariables(MicrosoftDotNetFolder));
            if (!dotNetFolder.Exists)
            {
                // Throwing here aborts the whole update, unlike a missing bitness folder, which is
                // only logged.
                throw new Exception(DotNetNotInstalledAtDefaultLocation);
            }

            DirectoryInfo netRoot = new DirectoryInfo(Path.Combine(dotNetFolder.FullName, dotNetSubFolder));
            if (!netRoot.Exists)
            {
                string errorMessage = string.Format(DotNetBitnessNotFound, bitness);
                session.Log(errorMessage);
                return;
            }

            // look at each .net version and update the machine.config if it exists
            foreach (var versionInfo in netRoot.GetDirectories().Where(info => info.Name.StartsWith("v")))
            {
                // Each version folder must hold Config\machine.config; folders such as v1.x
                // without one are logged and skipped.
                var machineConfigFile = new FileInfo(Path.Combine(versionInfo.FullName, ConfigMachineConfig));
                if (!machineConfigFile.Exists)
                {
                    string noMachineConfigMessage = string.Format(NoMachineConfigFileFound, bitness, versionInfo.Name);
                    session.Log(noMachineConfigMessage);
                    continue;
                }

                // Folders are keyed by major.minor, so "v4.0.30319" and "v2.0.50727" match the
                // "v4.0" and "v2.0" table entries.
                string truncatedVersion = ModifyMachineConfigCustomAction.GetTruncatedVersion(versionInfo);
                if (DotNetVersions.ContainsKey(truncatedVersion))
                {
                    // set version and path for later processing
                    DotNetVersion dotNetVersion = DotNetVersions[truncatedVersion][bitness];
                    // If several folders truncate to the same key, the last one found overwrites
                    // Version and ConfigPath, so only that folder's config is updated.
                    dotNetVersion.IsInstalled = true;
                    // Strips the leading "v", e.g. "v4.0.30319" becomes "4.0.30319", which is used
                    // only for logging.
                    dotNetVersion.Version = versionInfo.Name.Substring(1);
                    dotNetVersion.ConfigPath = machineConfigFile.FullName;

                    // The instructions are read during the scan so that a missing resource fails
                    // before any config file is saved.
                    if (!ModifyMachineConfigCustomAction.GetInstructionsXml(dotNetVersion, isMerge))
                    {
                        throw new Exception(InstructionsNotFoundError);
                    }
                }
                else
                {
                    string versionInfoMessage = string.Format(UnsupportedDotNetVersionFound, bitness, versionInfo.Name);
                    session.Log(versionInfoMessage);
                }
            }
        }

        /// <summary>
        ///     This helper method is for merging the settings in .NET configuration files for the installer.
        /// </summary>
        /// <param name="dotNetVersionInfo">.NET version to extract truncated version from</param>
        /// <returns>The major and minor part of the version folder name</returns>
        private static string GetTruncatedVersion(DirectoryInfo dotNetVersionInfo)
        {
            // A folder name with no '.' (e.g. "vNext") leaves one component and makes the index
            // below throw IndexOutOfRangeException, aborting the scan.
            string[] versionComponents = dotNetVersionInfo.Name.Split('.');
            // Keeps only the first two parts, e.g. "v4.0.30319" gives "v4.0".
            string version = string.Format("{0}.{1}", versionComponents[0], versionComponents[1]);
            return version;
        }

        /// <summary>
        ///     This helper method is for merging the settings in .NET configuration files for the installer.
        /// </summary>
        /// <param name="session">WiX session object.</param>
        /// <param name="installedDotNetVersion">.NET version instructions</param>
        private static void ProcessInstructionsXml(Session session, DotNetVersion installedDotNetVersion)
        {
            string message = string.Format("Updating {0} .NET version {1}", installedDotNetVersion.Bitness, installedDotNetVersion.Version);
            session.Log(message);

            // load the config file and the instructions then modify the config with the instructions
            XmlDocument configFileDocument = new XmlDocument();
            // A null resolver stops external DTDs and entities from being fetched while the file
            // is loaded.
            configFileDocument.XmlResolver = null;
            configFileDocument.Load(installedDotNetVersion.ConfigPath);

            XmlDocument instructionsDocument = new XmlDocument();
            instructionsDocument.XmlResolver = null;
            instructionsDocument.LoadXml(installedDotNetVersion.InstructionsXml);

            // The config document is changed in memory first; the file is only overwritten by the
            // save below, after Process returns without throwing.
            XmlModifier.Process(configFileDocument, instructionsDocument);

            // Overwrites machine.config in place with no backup, so an exception during Save can
            // leave the file partly written.
            configFileDocument.Save(installedDotNetVersion.ConfigPath);
        }

        /// <summary>
        ///     This helper method is for merging the settings in .NET configuration files for the installer.
        /// </summary>
        /// <param name="dotNetVersion">Version to load merge instructions into</param>
        /// <param name="isMerge">true to load instructions to merge, false to unmerge</param>
        private static bool GetInstructionsXml(DotNetVersion dotNetVersion, bool isMerge)
        {
            // The resource name must match the default namespace plus file name exactly; a
            // mismatch returns null rather than throwing.
            Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(isMerge ? dotNetVersion.MergeFile : dotNetVersion.UnmergeFile);
            if (resourceStream == null)
            {
                return false;
            }

            StreamReader sr = new StreamReader(resourceStream);
            string mergeXml = sr.ReadToEnd();
            // Closing the reader also closes the resource stream.
            sr.Close();

            dotNetVersion.InstructionsXml = mergeXml;

            return true;
        }
        
        /// <summary>
        ///     This class represents a version of .NET
        /// </summary>
        private class DotNetVersion
        {
            /// <summary>
            ///     Gets or sets whether this is version is installed
            /// </summary>
            internal bool IsInstalled { get; set; }

            /// <summary>
            ///     Gets or sets bitness
            /// </summary>
            internal string Bitness { get; set; }

            /// <summary>
            ///     Gets or sets version number
            /// </summary>
            internal string Version { get; set; }

            /// <summary>
            ///     Gets or sets path to config file
            /// </summary>
            internal string ConfigPath { get; set; }

            /// <summary>
            ///     Gets or sets embedded resource name for merge file
            /// </summary>
            internal string MergeFile { get; set; }

            /// <summary>
            ///     Gets or sets embedded resource name for unmerge file
            /// </summary>
            internal string UnmergeFile { get; set; }

            /// <summary>
            ///     Gets or sets modification instructions xml
            /// </summary>
            internal string InstructionsXml { get; set; }
        }
    }
}
