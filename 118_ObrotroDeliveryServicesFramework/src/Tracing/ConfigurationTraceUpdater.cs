/*
 * Edits an XML .NET configuration file so that all its trace switches run at one level and,
 * optionally, write to a shared text listener. SetConfigurationFileTraceLevel is the entry point:
 * it loads the document, adds or removes that listener, rewrites the switch values, sets trace
 * autoflush, and saves the file back. The path helpers build per-instance trace and backup file
 * names under the install directory's Admin\Trace folder from the instance's friendly name and Id,
 * with file-name-illegal characters replaced. The XML helpers create any missing elements along a
 * path, so edits also work on configs that lack a system.diagnostics section.
 */
extern alias coreutil;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Xml;
using coreutil::Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Administration.Commands.Tracing
{
    public static class ConfigurationTraceUpdater
    {
        /// <summary>
        /// Well-known security identifier of the Everyone group, used to let processes under any
        /// account write to the trace file.
        /// </summary>
        private const string EveryoneSid = "S-1-1-0";
        /// <summary>
        /// Fixed listener name, so later runs find and update or remove the same entries instead of
        /// adding duplicates.
        /// </summary>
        private const string TRACE_LISTENER_NAME = "SetDSTraceLevelCmdletListener";
        private const string TRACE_LISTENER_CLASS = "System.Diagnostics.TextWriterTraceListener";
        private const string TRACE_LISTENER_OPTIONS = "Timestamp, DateTime";
        private const string FRIENDLY_NAME_PROPERTY = "Friendly Name";
        private const string TRACE_FOLDER = @"Admin\Trace";

        /// <summary>
        /// Prefers ConfigLocation from a configurable feature instance. Otherwise it falls back to
        /// the instance's Data entry named ConfigLocation, and returns null when Data is null.
        /// </summary>
        public static string GetFeatureInstanceConfigFilePath(IFeatureInstance featureInstance)
        {
            var fi = featureInstance as DeliveryServices.Framework.Feature.Abstractions.ConfigurableFeatureInstanceBase;
            if (fi != null)
            {
                return fi.ConfigLocation;
            }

            var data = featureInstance.Data;
            return data?.GetOrDefault("ConfigLocation");
        }

        /// <summary>
        /// Returns only the file name, e.g. "D:\App\web.config" gives "web.config", or null when
        /// the instance has no config path.
        /// </summary>
        public static string GetFeatureInstanceConfigShortFileName(IFeatureInstance featureInstance)
        {
            var configFile = GetFeatureInstanceConfigFilePath(featureInstance);
            if (!string.IsNullOrEmpty(configFile))
            {
                return Path.GetFileName(configFile);
            }
            return null;
        }

        /// <summary>
        /// Each of these is replaced by an underscore, which also removes path separators, so a
        /// generated name stays a single path segment.
        /// </summary>
        private static readonly char[] ILLEGAL_CHARS = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        /// <summary>
        /// Throws for a null or empty path before anything is touched.
        /// </summary>
        public static void SetConfigurationFileTraceLevel(string configurationFile, TraceLevel traceLevel, string traceFile)
        {
            if (string.IsNullOrEmpty(configurationFile))
            {
                throw new ArgumentNullException("configurationFile");
            }

            var config = LoadXmlDocument(configurationFile);
            // The listener is wired in only when tracing is on and a trace file is given. Off, or
            // no trace file, removes it instead, so switching tracing off also detaches the file.
            var createListenerAndWriteFile = traceLevel != TraceLevel.Off && !string.IsNullOrEmpty(traceFile);

            if (createListenerAndWriteFile)
            {
                // The trace file and its permissions are set up before the config starts pointing
                // at it.
                CreateTraceFileWithEveryoneWritePermission(traceFile);
                EnsureTraceFileWriterConfig(config, traceFile, TRACE_LISTENER_NAME);
            }
            else
            {
                RemoveTraceListener(config, TRACE_LISTENER_NAME);
            }
            
            SetTraceSwitchTraceLevels(config, traceLevel);
            // Autoflush is true only for Verbose; every other level writes it as false.
            SetTraceAutoFlush(config, traceLevel == TraceLevel.Verbose);

            // Saving comes last, so an exception in any earlier XML step leaves the file on disk
            // unchanged.
            SaveXmlDocument(config, configurationFile);
        }

        /// <summary>
        /// Example: friendly name "Web App" with Id 42 gives "&lt;InstallDir&gt;\Admin\Trace\Web
        /// App 42.txt".
        /// </summary>
        public static string GetFeatureInstanceTraceFilePath(IFeatureInstance featureInstance)
        {
            var shortFileName = GetFeatureInstanceFriendlyShortName(featureInstance) + ".txt";
            shortFileName = MakeSafeShortFileName(shortFileName);
            var traceDirectory = GetTraceDirectory();
            var traceFile = Path.Combine(traceDirectory, shortFileName);
            return traceFile;
        }

        /// <summary>
        /// Builds the name as short name, then "_UTC_yyyy-MM-dd_HH-mm-ss", then the config file
        /// name appended with no separator, e.g. "Web App 42_UTC_…web.config", or ".config.bak"
        /// when there is no config path. The stamp has one-second resolution, so callers check for
        /// an existing file before copying.
        /// </summary>
        public static string GetFeatureInstanceBackupFilePath(IFeatureInstance featureInstance)
        {
            var featInstName = GetFeatureInstanceFriendlyShortName(featureInstance);
            var configFile = GetFeatureInstanceConfigShortFileName(featureInstance);
            var utcTimestamp = $"_UTC_{DateTime.UtcNow:yyyy-MM-dd_HH-mm-ss}";
            var configInBackupFilename = featInstName + utcTimestamp + (configFile ?? ".config.bak");
            var backupFilePath = Path.Combine(GetTraceDirectory(), configInBackupFilename);
            return backupFilePath;
        }

        /// <summary>
        /// CreateDirectory also creates any missing parent folders of the trace directory.
        /// </summary>
        public static void EnsureTraceDirectoryExists()
        {
            var traceDirectory = GetTraceDirectory();
            if (!Directory.Exists(traceDirectory))
            {
                Directory.CreateDirectory(traceDirectory);
            }
        }

        #region private methods

        /// <summary>
        /// Without a "Friendly Name" entry, the short name is just the instance Id.
        /// </summary>
        private static string GetFeatureInstanceFriendlyShortName(IFeatureInstance featureInstance)
        {
            var friendlyName = featureInstance.Data?.GetOrDefault(FRIENDLY_NAME_PROPERTY);
            var shortName = (friendlyName != null ? friendlyName + " " : "") + featureInstance.Id;
            shortName = MakeSafeShortFileName(shortName);
            return shortName;
        }

        /// <summary>
        /// Enum.GetName yields the level's name, e.g. "Verbose", which is the text form switches
        /// accept. Only existing switch entries that have both name and value attributes are
        /// changed; no switches are added.
        /// </summary>
        private static void SetTraceSwitchTraceLevels(XmlDocument configuration, TraceLevel traceLevel)
        {
            var tlString = Enum.GetName(typeof(TraceLevel), traceLevel);
            const string xpath = "/configuration/system.diagnostics/switches/add[@name]/@value";
            foreach (var xmlAttribute in configuration.SelectAttributes(xpath))
            {
                xmlAttribute.Value = tlString;
            }
        }

        /// <summary>
        /// Creates the trace element, and its parents, when they are missing before setting the
        /// attribute.
        /// </summary>
        private static void SetTraceAutoFlush(XmlDocument configuration, bool value)
        {
            var trace = EnsureXPathExists(configuration, "/configuration/system.diagnostics/trace");
            trace.SetAttribute("autoflush", value ? "true" : "false");
        }

        /// <summary>
        /// Removes the listener from all three places it can be referenced: the shared listener
        /// definition, the global trace listeners, and each source's listeners. Paths with no match
        /// are simply skipped.
        /// </summary>
        private static void RemoveTraceListener(XmlDocument configuration, string listenerName)
        {
            var xpath1 = $"/configuration/system.diagnostics/sharedListeners/add[@name='{listenerName}']";
            RemoveNodes(configuration, xpath1);

            var xpath2 = $"/configuration/system.diagnostics/trace/listeners/add[@name='{listenerName}']";
            RemoveNodes(configuration, xpath2);

            var xpath3 = $"/configuration/system.diagnostics/sources/source/listeners/add[@name='{listenerName}']";
            RemoveNodes(configuration, xpath3);
        }

        /// <summary>
        /// The null check covers a query that returns no node list.
        /// </summary>
        private static void RemoveNodes(XmlNode xmlNode, string xpath)
        {
            var nodes = xmlNode.SelectNodes(xpath);
            if (nodes != null)
            {
                foreach (XmlNode child in nodes)
                {
                    child.RemoveFromParent();
                }
            }
        }

        /// <summary>
        /// Reuses or creates the shared listener and always rewrites its attributes, so a new trace
        /// file path replaces an old one. It then references the listener by name from
        /// trace/listeners and from each existing source, creating a source's listeners element
        /// when missing. Sources are never added, so a config without sources gets only the global
        /// reference.
        /// </summary>
        private static void EnsureTraceFileWriterConfig(XmlDocument configuration, string traceFile, string listenerName)
        {
            var sharedListeners = EnsureXPathExists(configuration, "/configuration/system.diagnostics/sharedListeners");
            var sharedListener = EnsureAddChildElementWithGivenName(sharedListeners, listenerName);
            
            sharedListener.SetAttribute("type", TRACE_LISTENER_CLASS);
            sharedListener.SetAttribute("initializeData", traceFile);
            sharedListener.SetAttribute("traceOutputOptions", TRACE_LISTENER_OPTIONS);

            var tracingListeners = EnsureXPathExists(configuration, "/configuration/system.diagnostics/trace/listeners");
            EnsureAddChildElementWithGivenName(tracingListeners, listenerName);

            foreach (var source in configuration.SelectElements("/configuration/system.diagnostics/sources/source"))
            {
                var listeners = EnsureChildElement(source, "listeners");
                EnsureAddChildElementWithGivenName(listeners, listenerName);
            }
        }

        /// <summary>
        /// Returns the first matching child the lookup finds, or a newly created one.
        /// </summary>
        private static XmlElement EnsureChildElement(XmlElement parent, [System.ComponentModel.Localizable(false)] string childName)
        {
            var listeners = parent.SelectElement(childName) ?? parent.CreateChildElement(childName);
            return listeners;
        }

        /// <summary>
        /// Looks up an add element by its name attribute and creates one only when none exists,
        /// which keeps repeated runs from stacking duplicate entries.
        /// </summary>
        private static XmlElement EnsureAddChildElementWithGivenName(XmlElement parent, [System.ComponentModel.Localizable(false)] string childName)
        {
            var xpath = $"add[@name='{childName}']";
            var listenerElement = parent.SelectElement(xpath);
            if (listenerElement == null)
            {
                listenerElement = parent.CreateChildElement("add");
                listenerElement.SetAttribute("name", childName);
            }
            return listenerElement;
        }

        /// <summary>
        /// Walks the path one step at a time. For "/configuration/system.diagnostics/trace" it
        /// checks "/configuration", then "/configuration/system.diagnostics", then the full path,
        /// creating each missing element under the previous one. It then returns the element found
        /// by querying the full path again.
        /// </summary>
        private static XmlElement EnsureXPathExists(XmlDocument document, [System.ComponentModel.Localizable(false)] string path)
        {
            var steps = path.Split(new[] {'/'}, StringSplitOptions.RemoveEmptyEntries);
            XmlNode current = document;
            var xpath = "";
            foreach (var step in steps)
            {
                xpath += "/" + step;
                var currentElement = document.SelectElement(xpath) ?? current.CreateChildElement(step);
                current = currentElement;
            }
            return document.SelectElement(path);
        }

        /// <summary>
        /// A read-only flag is cleared for the write and the original attributes are restored
        /// afterwards. FileMode.Create truncates the old content, and the document is rewritten as
        /// UTF-8 with two-space indents and CRLF line ends.
        /// </summary>
        private static void SaveXmlDocument(XmlDocument config, string configFilePath)
        {
            var wasReadOnly = false;
            FileAttributes originalFileAttributes = 0;
            if (File.Exists(configFilePath))
            {
                originalFileAttributes = File.GetAttributes(configFilePath);
                if ((originalFileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    // XOR clears the ReadOnly bit here because the check above proved it is set.
                    var newAttributes = originalFileAttributes ^ FileAttributes.ReadOnly;
                    File.SetAttributes(configFilePath, newAttributes);
                    wasReadOnly = true;
                }
            }
            
            using (Stream stream = new FileStream(configFilePath, FileMode.Create))
            {
                var settings = new XmlWriterSettings
                {
                    Encoding = Encoding.UTF8,
                    NewLineHandling = NewLineHandling.None,
                    Indent = true,
                    NewLineChars = "\r\n",
                    IndentChars = "  "
                };
                using (var xw = XmlWriter.Create(stream, settings))
                {
                    config.Save(xw);
                }
                stream.Flush();
                stream.Close();
            }

            if (wasReadOnly)
            {
                File.SetAttributes(configFilePath, originalFileAttributes);
            }
        }

        private static XmlDocument LoadXmlDocument(string configFilePath)
        {
            var config = new XmlDocument();
            using (var xr = XmlReader.Create(configFilePath))
            {
                config.Load(xr);
                xr.Close();
            }
            return config;
        }

        /// <summary>
        /// Creates an empty file when it is missing, then adds an Allow rule for Everyone to the
        /// existing ACL. The rule grants write, append and attribute rights, but not read of the
        /// file content.
        /// </summary>
        private static void CreateTraceFileWithEveryoneWritePermission(string traceFile)
        {
            if (!File.Exists(traceFile))
            {
                using (var sw = File.CreateText(traceFile))
                {
                    sw.Close();
                }
            }

            var accessControl = File.GetAccessControl(traceFile);
            IdentityReference everyone = new SecurityIdentifier(EveryoneSid);
            accessControl.AddAccessRule(new FileSystemAccessRule(everyone,
                FileSystemRights.WriteData | FileSystemRights.AppendData | FileSystemRights.WriteExtendedAttributes | FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes,
                AccessControlType.Allow));
            File.SetAccessControl(traceFile, accessControl);
        }

        /// <summary>
        /// Replaces each illegal character in turn, e.g. "a/b:c" becomes "a_b_c".
        /// </summary>
        private static string MakeSafeShortFileName(string shortName)
        {
            return ILLEGAL_CHARS.Aggregate(shortName, (current, c) => current.Replace(c, '_'));
        }

        /// <summary>
        /// The install directory comes from the framework registry object; the result is
        /// "&lt;InstallDir&gt;\Admin\Trace".
        /// </summary>
        public static string GetTraceDirectory()
        {
            var framework = Install.DSRegistry.GetRegistry();
            var traceDirectory = Path.Combine(framework.Path.InstallDir, TRACE_FOLDER);
            return traceDirectory;
        }

        #endregion
    }
}
