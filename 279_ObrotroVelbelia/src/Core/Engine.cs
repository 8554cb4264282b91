using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Configuration;
using System.Globalization;

using Obrotro.Velbelia.Common;
using Obrotro.Velbelia.Common.Implementation;
using System.IO;

namespace Obrotro.Velbelia.Core
{
    /// <summary>
    /// The main class around which all other classes will be 
    /// written. This class knows about, and is the owner of
    /// the configuration provider extension, and extends the environment
    /// extension. 
    /// </summary>
    public class Engine : IVelbeliaEngine
    {
        /// <summary>
        /// Keyed by the extension's type name; a second instance of the same type gets a "_N"
        /// suffix so the key stays unique.
        /// </summary>
        private Dictionary<string, VelbeliaExtension> extensions = new Dictionary<string, VelbeliaExtension>();
        
        /// <summary>
        /// Counts added extensions per extension type. It is used to reject duplicates and to build
        /// the key suffix for repeated types.
        /// </summary>
        private Dictionary<ExtensionType, int> extensionCount = new Dictionary<ExtensionType, int>();

        /// <summary>
        /// Keeps the order in which extensions were added. Initialization, running, broadcasting
        /// and usage output all follow this order.
        /// </summary>
        private List<VelbeliaExtension> extensionList = new List<VelbeliaExtension>();

        private IExtensionCfgProvider configExtension;

        /// <summary>
        /// Keys ignore case under the invariant culture, so "env.path" and "Env.PATH" refer to the
        /// same entry.
        /// </summary>
        private ThreadSafeDictionary<string, string> propertyStore = new ThreadSafeDictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

        private bool printUseageFlag;

        public Engine()
        {

            // The static hooks and the services are wired before any extension is added, so
            // extension code can resolve the engine as soon as it is attached.
            Velbelia.Common.Expression.Engine = this;
            VelbeliaResourceManager.Engine = this;

            // Environment variables are loaded first with Add, into a store that is still empty.
            // The "Env." prefix keeps them apart from the CurrentLanguage entry added next.
            AddEnvVariablesToPropertyStore();
            AddSystemVariablesToPropertyStore();

            ServiceLocator.RegisterService<IVelbeliaEngine>(this);
            ServiceLocator.RegisterService<IFileSystem>(new FileSystem());
            ServiceLocator.RegisterService<IRegistry>(new RegistryImp());
        }

        private void AddSystemVariablesToPropertyStore()
        {
            propertyStore["CurrentLanguage"] = CultureInfo.CurrentCulture.Name;
        }

        /// <summary>
        /// Add the environment variables to the property store.
        /// </summary>
        private void AddEnvVariablesToPropertyStore()
        {
            foreach (System.Collections.DictionaryEntry entry in Environment.GetEnvironmentVariables())
            {
                // This uses Add, not the indexer. Two variable names that differ only in case
                // would map to the same key and throw.
                this.propertyStore.Add(GetVariableKey(entry), GetVariableValue(entry));
            }
        }

        private static string GetVariableKey(System.Collections.DictionaryEntry variable)
        {
            // For example, variable "Path" becomes key "Env.PATH".
            return "Env." + variable.Key.ToString().ToUpper(CultureInfo.InvariantCulture);
        }

        private static string GetVariableValue(System.Collections.DictionaryEntry variable)
        {
            return variable.Value.ToString();
        }

        /// <summary>
        /// Returns a read-only collection of the extensions registerd
        /// to this engine.
        /// </summary>
        public ReadOnlyCollection<VelbeliaExtension> ExtensionList
        {
            get
            {
                // Each call wraps the live list. The view is not a snapshot, so extensions added
                // later show up in it.
                return new ReadOnlyCollection<VelbeliaExtension>(this.extensionList);
            }
        }

        /// <summary>
        /// Tells the engine to print the extension usage.
        ///</summary>
        public void PrintExtensionUsage()
        {
            printUseageFlag = true;
        }

        /// <summary>
        /// Returns the extension of the specified type.
        /// </summary>
        /// <param name="type">The type of extension to return.</param>
        /// <returns>Extension of specified type, or null, if that 
        /// extension type doesn't exist.</returns> 
        public VelbeliaExtension FindExtensionByType(ExtensionType type)
        {
            VelbeliaExtension extension = null;
            
            // The scan does not stop at a match. When several extensions share a type, the one
            // added last is returned.
            foreach(VelbeliaExtension ext in this.ExtensionList)
            {
                ExtensionType extType = ExtensionAttributeReader.GetExtensionType(ext);
                if(type == extType)
                {
                    extension = ext;
                }
            }
            return extension;
        }


        /// <summary>
        /// Gets an XmlDocument representing the applications configuration.
        /// </summary>
        public System.Xml.XmlDocument Configuration
        {
            get
            {
                // This throws NullReferenceException if no ConfigurationProvider extension has
                // been added.
                return this.configExtension.Configuration;
            }
        }

        /// <summary>
        /// Get the property store dictionary.
        /// </summary>
        public IDictionary<string, string> PropertyStore
        {
            get
            {
                return this.propertyStore;
            }
        }
        /// <summary>
        /// Gets the exit code, which the VELBELIA engine should return to the console.
        /// </summary>
        public int ExitCode
        {
            get; private set;

        }

        /// <summary>
        /// Set the VELBELIA exit code, and the reason associated with the exit code, if appropraite. 
        /// If the exit code is already set, an attempt to set it again will cause a log message
        /// to be written.
        /// </summary>
        /// <param name="exitCode">Exit code for the VELBELIA engine</param>
        /// <param name="reason">Reason associated with the exit code, if appropriate, otherwise, null.</param>
        public void SetExitCode(int exitCode, string reason)
        {
            VelbeliaLog.Instance.Write(LogCategory.Debug, "Requested Exit Code = {0}. Reason = {1}", exitCode, reason);
            
            // Zero counts as "not yet set". A later call therefore always overwrites, and an
            // earlier non-zero code is kept only in the log.
            if (this.ExitCode != 0)
            {
                // User's exit code was already set. Record additional information in the log.
                string oldExitCode = this.ExitCode.ToString();
                
                string oldReason = string.Empty;
                // TryGetValue sets oldReason to null when the key is missing, so it is reset to
                // empty for the log line.
                if (!this.PropertyStore.TryGetValue("ExitCode.Reason", out oldReason))
                {
                    oldReason = string.Empty;
                }

                StringBuilder exitCodeInfo = new StringBuilder();
                exitCodeInfo.AppendLine("Exit code was previously set.");
                exitCodeInfo.AppendFormat("\tOld: {0} - {1}\r\n", oldExitCode, oldReason);
                exitCodeInfo.AppendFormat("\tNew: {0} - {1}\r\n", exitCode, reason);

                VelbeliaLog.Instance.Write(LogCategory.Debug, exitCodeInfo.ToString());
            }

            // The code and reason are mirrored into the property store, so extensions and answer
            // files can read them.
            this.PropertyStore["ExitCode"] = exitCode.ToString();
            this.PropertyStore["ExitCode.Reason"] = reason;

            this.ExitCode = exitCode;
        }

        /// <summary>
        /// Broadcast an event to all VELBELIA extensions.
        /// </summary>
        /// <param name="eventName">Event to broadcast.</param>
        /// <param name="eventArgs">Event arguments.</param>
        public void BroadcastEvent(string eventName, Dictionary<string, object> eventArgs)
        {
            if (string.IsNullOrEmpty(eventName))
            {
                throw new ArgumentException("Parameter cannot be null or empty.", "eventName");
            }

            StringBuilder broadcastInfo = new StringBuilder();

            broadcastInfo.AppendFormat("Broadcasting Event: {0}", eventName);

            // The argument details are only logged when arguments exist. A null dictionary is
            // still passed through to every extension.
            if (eventArgs != null && eventArgs.Count > 0)
            {
                broadcastInfo.AppendLine();
                broadcastInfo.AppendFormat("\tEvent Name: {0}", eventName);
                broadcastInfo.AppendLine();
                broadcastInfo.Append("\tEvent Arguments: ");
                broadcastInfo.AppendLine();
                foreach (string key in eventArgs.Keys)
                {
                    // A null value in eventArgs throws NullReferenceException here, before any
                    // extension receives the event.
                    broadcastInfo.AppendFormat("\t\t{0} : {1}", key, eventArgs[key].ToString());
                    broadcastInfo.AppendLine();
                }
            }

            VelbeliaLog.Instance.Write(LogCategory.EventInfo, broadcastInfo.ToString());

            // Handlers run one after another in registration order. An exception in one handler
            // stops delivery to the remaining extensions.
            foreach (VelbeliaExtension extension in this.ExtensionList)
            {
                extension.HandleEvent(eventName, eventArgs);
            }
        }

        /// <summary>
        /// Add an extension to this engine.
        /// </summary>
        /// <param name="extension">VELBELIA extension to be added to this engine.</param>
        public void AddExtension(VelbeliaExtension extension)
        {
            if(extension == null)
            {
                throw new ArgumentNullException("extension", "Cannot pass a null extension to AddExtension.");
            }
            ExtensionType extensionType = ExtensionAttributeReader.GetExtensionType(extension);

            // StartupIndicator and AnswerFile are the only types that may be added more than once.
            // Any other repeated type throws before any state changes.
            if (extensionCount.ContainsKey(extensionType) && 
                extensionType != ExtensionType.StartupIndicator &&
                extensionType != ExtensionType.AnswerFile
                )
            {
                throw new ExtensionException("An attmpt to add duplicate extension -" + extensionType.ToString("G"));
            }

            if (extensionCount.ContainsKey(extensionType))
            {
                extensionCount[extensionType]++;
            }
            else
            {
                extensionCount.Add(extensionType, 1);
            }

            if (extensionType == ExtensionType.ConfigurationProvider)
            {
                // The type comes from the attribute, but the engine still needs the interface. A
                // mismatch throws after the count has already been incremented.
                this.configExtension = extension as IExtensionCfgProvider;
                if (this.configExtension == null)
                {
                    throw new ExtensionException("Extension type information indicated that this extension was the cofiguration extension, but cast to IExtensionCfgProvider failed.");
                }
            }   

            // Engine is set before the extension is stored, so the extension is never listed
            // without an engine.
            extension.Engine = this;

            Type type = extension.GetType();

            string key = type.Name;

            if (extensions.ContainsKey(key))
            {
                // For example, a second StartupIndicator gets the key "StartupIndicator_2",
                // because the count is already 2 by this point.
                string keyPostFix = string.Format(CultureInfo.InvariantCulture, "_{0}", extensionCount[extensionType]);
                key += keyPostFix;
            }

            extensions.Add(key, extension);
            extensionList.Add(extension);

        }

        /// <summary>
        /// Add a configuration XML file to this engine.
        /// </summary>
        /// <param name="configFile">Configuration file to be added to this engine.</param>
        public void AddConfigFile(string configFile)
        {
            if(string.IsNullOrEmpty(configFile))
            {
                // Empty strings also land here, even though the exception type says null.
                throw new ArgumentNullException("configFile", "Cannot pass a null config file path to AddConfigFile.");
            }
            if(this.configExtension == null)
            {
                throw new ExtensionException("Attempt to add config file to a null configuration extenstion");
            }
            this.configExtension.AddConfigFile(configFile);
        }

        /// <summary>
        /// Have all engine extensions run.
        /// </summary>
        public void Run()
        {
            // Validators and command-line processors are gathered while every extension is
            // initialized. This fixes the phase order: initialize all, load config, process
            // config, validate, parse the command line, then run.
            List<IConfigValidator> configValidators = new List<IConfigValidator>();
            List<ICommandLineProcessor> clProcessors = new List<ICommandLineProcessor>();

            IEnumerable<VelbeliaExtension> extensionArray = ExtensionList;
            
            foreach (VelbeliaExtension extension in extensionArray)
            {
                // Initialize runs outside the try block. Exceptions thrown here are not turned
                // into exit codes and reach the caller.
                extension.Initialize();

                IConfigValidator configValidator = extension as IConfigValidator;
                if (configValidator != null)
                {
                    configValidators.Add(configValidator);
                }

                ICommandLineProcessor clProcessor = extension as ICommandLineProcessor;
                if (clProcessor != null)
                {
                    clProcessors.Add(clProcessor);
                }
            }

            try
            {
                // This check comes after initialization, so extensions are initialized even when
                // no configuration provider exists.
                if (this.configExtension == null)
                {
                    throw new ExtensionException("Must at least have one instance of a configuration extension in engine run()");
                }

                // First, ask the ConfigExtension to load the configuration files.
                this.configExtension.LoadConfigFiles();

                // Next, tell the config extension to process the configuration. 
                // Second parameter is for the purposes of grabbing globalization specific stuff.
                this.configExtension.ProcessConfiguration(CultureInfo.CurrentCulture);


                foreach (IConfigValidator configValidator in configValidators)
                {
                    configValidator.ValidateConfigXml();
                }

                foreach (ICommandLineProcessor clProcessor in clProcessors)
                {
                    clProcessor.ProcessCommandLine();
                }

                if (printUseageFlag)
                {
                    // The usage request is raised while processing the command line. The process
                    // ends with 0 before any extension runs.
                    DisplayUsage();

                    Environment.Exit(0);
                }

                // Run all extensions.
                foreach (VelbeliaExtension extension in extensionArray)
                {
                    IRunnableExtension runner = extension as IRunnableExtension;
                    if(runner != null)
                    {
                        runner.Run();
                    }
                }
            }
            // Specific exceptions first, VelbeliaException second.
            // Otherwise, you will always catch at the VelbeliaException level.

            /* Generic XML parsing errors. Nothing with schemas or validation. Doesn't have a lot of information. So be it. */
            catch (System.Xml.XmlException ex)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendFormat("ConfigExtension.ProcessConfiguration() XML Parsing Exception:{0}", ex.Message);
                builder.AppendLine();
                builder.AppendFormat("XML File Causeing Error:{0}", ex.SourceUri);
                builder.AppendLine();
                builder.AppendFormat("XML Parsing Source:{0}", ex.Source);
                builder.AppendLine();
                builder.AppendFormat("XML Parsing Line Number:{0}", ex.LineNumber);
                builder.AppendLine();
                builder.AppendFormat("XML Parsing Line Position:{0}", ex.LinePosition);
                builder.AppendLine();
                builder.AppendFormat("ConfigExtension.ProcessConfiguration() Stack Trace:{0}", ex.StackTrace);

                VelbeliaLog.Instance.Write(LogCategory.ExtensionError, builder.ToString());

                // Every error path sets exit code -1 first and then broadcasts "velbelia_error" with
                // the exception under the "Exception" key.
                this.SetExitCode(-1, "Encountered a configuration error.");

                this.BroadcastEvent("velbelia_error", new Dictionary<string, object>() { { "Exception", ex } });
            }
            /* Generic XPath errors (probably have to do with IXPathNavigable) */
            catch (XPathException ex)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendFormat("ConfigExtension.ProcessConfiguration() XPath Exception:{0}", ex.Message);
                builder.AppendLine();
                builder.AppendFormat("XPath Exception Source:{0}", ex.Source);
                builder.AppendLine();
                builder.AppendFormat("XPath Exception Stack Trace:{0}", ex.StackTrace);
                builder.AppendLine();

                VelbeliaLog.Instance.Write(LogCategory.ExtensionError, builder.ToString());

                SetExitCode(-1, "Error occurred while processing the configuration.");

                this.BroadcastEvent("velbelia_error", new Dictionary<string, object>() { { "Exception", ex } });
            }
            /* Generic XMLSchema errors caught while validating configuration */
            catch (XmlSchemaException ex)
            {
                StringBuilder builder = new StringBuilder("XmlSchema Exception Caught in Engine");
                builder.AppendLine();
                builder.AppendFormat("Message:{0}", ex.Message);
                builder.AppendLine();
                builder.AppendFormat("File that Loaded Schema:{0}", ex.SourceUri);
                builder.AppendLine();
                builder.AppendFormat("Source:{0}", ex.Source);
                builder.AppendLine();
                builder.AppendFormat("Target Site:{0}", ex.TargetSite);
                builder.AppendLine();
                builder.AppendFormat("Error Occured on Line Number:{0}", ex.LineNumber);
                builder.AppendLine();
                builder.AppendFormat("Error Occured at Line Position:{0}", ex.LinePosition);
                builder.AppendLine();
                builder.AppendFormat("Exception Stack Trace:{0}", ex.StackTrace);
                builder.AppendLine();


                VelbeliaLog.Instance.Write(LogCategory.ExtensionError, builder.ToString());

                this.SetExitCode(-1, "Encountered an XML schema or syntax error.");

                this.BroadcastEvent("velbelia_error", new Dictionary<string, object>() { { "Exception", ex } });
            }
            /* General VELBELIA exception handling. This means something VELBELIA specific happened as opposed to some generic exception */
            catch (VelbeliaException ex)
            {
                // A command-line error ends the process with -1 right away. No "velbelia_error" is
                // broadcast, and Shutdown is never reached.
                VelbeliaCommandLineException cle = ex as VelbeliaCommandLineException;
                if (cle != null)
                {
                    // Command line errors cause us to exit the engine immediately.
                    DisplayCommandLineError(cle);
                    // This sets the usage flag, although the process exits on the next lines
                    // anyway.
                    this.PrintExtensionUsage();
                    DisplayUsage();
                    this.SetExitCode(-1, "Command-line error: " + cle.Message);
                    Environment.Exit(-1);
                }
                else
                {
                    StringBuilder builder = new StringBuilder("Exception caught in VELBELIA Engine::Run()");
                    builder.AppendLine();
                    builder.AppendFormat("Message:{0}", ex.Message);
                    builder.AppendLine();
                    builder.AppendFormat("Source:{0}", ex.Source);
                    builder.AppendLine();
                    builder.AppendFormat("Inner Exception:{0}", ex.InnerException);
                    builder.AppendLine();
                    builder.AppendFormat("Stack Trace:{0}", ex.StackTrace);

                    VelbeliaLog.Instance.Write(LogCategory.ExtensionError, builder.ToString());

                    this.SetExitCode(-1, ex.Message);

                    this.BroadcastEvent("velbelia_error", new Dictionary<string, object>() { { "Exception", ex } });
                }
            }

            catch (ArgumentException ex)
            {
                StringBuilder builder = new StringBuilder("Exception caught in VELBELIA Engine::Run()");
                builder.AppendLine();
                builder.AppendFormat("Message:{0}", ex.Message);
                builder.AppendLine();
                builder.AppendFormat("Source:{0}", ex.Source);
                builder.AppendLine();
                builder.AppendFormat("Inner Exception:{0}", ex.InnerException);
                builder.AppendLine();
                builder.AppendFormat("Stack Trace:{0}", ex.StackTrace);

                VelbeliaLog.Instance.Write(LogCategory.ExtensionError, builder.ToString());

                this.SetExitCode(-1, ex.Message);

                this.BroadcastEvent("velbelia_error", new Dictionary<string, object>() { { "Exception", ex } });
            }
        }

        /// <summary>
        /// Have all engine extensions shutdown.
        /// </summary>
        public void Shutdown()
        {
            // "velbelia_shutdown" is broadcast with null arguments. Handlers must accept a null dictionary.
            BroadcastEvent("velbelia_shutdown", null);
        }

        #region Output
        private static void DisplayCommandLineError(VelbeliaCommandLineException ex)
        {
            Console.WriteLine();
            Console.WriteLine("ERROR: " + ex.Message);
            Console.WriteLine();
        }

        private void DisplayUsage()
        {
            HelpTextFormatter fmt = new HelpTextFormatter();
            // ProcessName has no extension, so ".exe" is added for the examples.
            String exeName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            exeName += ".exe";


            Console.WriteLine();
            Console.WriteLine("Obrotro Extensible Meta-Installer v1.1");
            Console.WriteLine();
            Console.WriteLine("Examples:");
            Console.WriteLine();
            Console.WriteLine("   {0} /install:XenApp /Platinum", exeName);
            Console.WriteLine("   {0} /install:XenApp /Platinum /exclude:XA_Console", exeName);
            Console.WriteLine("   {0} /install:XenApp,WebInterface INSTALLDIR=C:\\Obrotro", exeName);

            Dictionary<string, string> usage = new Dictionary<string, string>();

            usage["/help"] = "Shows this help information. Alternatives: /h, /?";
            usage["/logfile:<path>"] = "Specifies the path for the generated log file.";
            usage["/install:<item list>"]="Selects the components specified in the comma-delimited list for install. Alternatives: /i";
            usage["/exclude:<item list>"] = "Modifies the components provided with /install:<...>, by deselecting any sub-features specified in the comma-delimited list. Alternatives: /x";

            fmt.AddLine();
            fmt.AddParameters("Usage:", usage);

            Dictionary<string, string> eds = new Dictionary<string, string>();

            eds["/Platinum"] = "Selects XenApp Platinum Edition.";

            // The Gold option replaces Enterprise only when CurrentLanguage is exactly "zh-CN",
            // ignoring case.
            if (this.IsSimplifiedChinese())
            {
                eds["/Gold"] = "Selects XenApp Gold Edition.";
            }
            else
            {
                eds["/Enterprise"] = "Selects XenApp Enterprise Edition.";
            }

            eds["/Advanced"] = "Selects XenApp Advanced Edition.";

            fmt.AddLine();
            fmt.AddParameters("Selecting product edition:", eds);
            fmt.AddLine();
            fmt.AddString("If no edition is specified, the default is /Platinum.");

            foreach (string line in fmt.Output)
            {
                Console.WriteLine(line);
            }

            // The engine's own help text is printed first, then each extension's lines in
            // registration order.
            foreach (VelbeliaExtension ext in this.ExtensionList)
            {
                Collection<string> lines = ext.UsageInfo;
                foreach (string line in lines)
                {
                    Console.WriteLine(line);
                }
            }

            Console.WriteLine();
        }
        #endregion

        /// <summary>
        /// Returns whether the current language is Simplified Chinese or not
        /// </summary>
        private bool IsSimplifiedChinese()
        {
            String ug;

            // CurrentLanguage holds the culture name taken at construction, unless something has
            // overwritten it since.
            return this.PropertyStore.TryGetValue("CurrentLanguage", out ug) &&
                   !String.IsNullOrEmpty(ug) &&
                    ug.Equals("zh-CN", StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
