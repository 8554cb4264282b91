/*
 * Merges a set of XML configuration files into one validated document and then turns its settings
 * into engine properties. Initialize maps the prefix x to the Velbelia namespace and loads
 * ConfigSchema.xsd from the assembly's folder, AddConfigFile queues files, and LoadConfigFiles
 * follows Include elements, validates each file and appends the children of every later file's
 * VELBELIA element under the first file's VELBELIA element. ProcessConfiguration then keeps only
 * the chosen culture's Lang content, folds Ref elements into the element they name, copies
 * GlobalProperties into the engine property store, revalidates and broadcasts config_ready. The
 * schema set, the file list and the static namespace manager are shared by these steps, so
 * Initialize comes first and ProcessConfiguration last.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;

using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Config
{
    [ExtensionInfo(ExtensionType.Core)]
    public class ConfigExtension : VelbeliaExtension, IExtensionCfgProvider
    {
        /// <summary>
        /// Target namespace of the schema, bound to the prefix x in every XPath here and passed
        /// directly to the SelectChildren and MoveToChild calls in ProcessGlobalProperties.
        /// </summary>
        private const string velbeliaNamespace = "http://www.obrotro.com/velbelia/velbelia-1.0";
        /// <summary>
        /// Static, so it is shared by all instances and rebuilt by each Initialize call; every
        /// query using the x prefix depends on it being set.
        /// </summary>
        private static XmlNamespaceManager namespaceManager;
        private ValidationEventHandler eventHandlerValidation;
        /// <summary>
        /// Order matters: index 0 becomes the base document, and included files are appended after
        /// all files added through AddConfigFile, in the order they are discovered.
        /// </summary>
        private List<ConfigFile> configFiles = new List<ConfigFile>();
        /// <summary>
        /// Filled by Initialize; LoadConfigFiles refuses to run while it is empty.
        /// </summary>
        private XmlSchemaSet schemaSet = new XmlSchemaSet();

        #region ConfigExtension public methods and properties

        public ConfigExtension()
        {
            // Cached so GetAllIncludesInFile reuses one delegate for every file it validates.
            eventHandlerValidation = new ValidationEventHandler(ValidationCallback);
            Configuration = new XmlDocument();
        }

        /// <summary>
        /// Starts as an empty document and is replaced by the first config file's document in
        /// LoadConfigFiles.
        /// </summary>
        public XmlDocument Configuration { get; internal set; }

        public void AddConfigFile(string configFileName)
        {
            ConfigFile file = new ConfigFile(configFileName);
            // Contains uses ConfigFile.Equals, an exact string match on the name as given, so
            // "a.xml" and "./a.xml" both pass this check; AddIncludeFilesToList compares full
            // paths instead.
            if (configFiles.Contains(file) == false)
            {
                configFiles.Add(file);
            }
            else
            {
                throw new VelbeliaException("Duplicate configuration file added to ConfigExtension.");
            }
        }
        public void LoadConfigFiles()
        {
            if (schemaSet.Count <= 0)
            {
                throw new InvalidOperationException("LoadConfigFiles() called, but no schema exists for validation.");
            }
            if (configFiles.Count <= 0)
            {
                throw new InvalidOperationException("LoadConfigFiles() called, but no config files to load.");
            }

            // Both checks above run first so that no files are loaded or validated without a
            // schema or without input.
            Configuration.Schemas = schemaSet;
            // Every file in the list, including the first, gets its Document loaded and validated
            // here, so the steps below can read configFiles[i].Document.
            AddIncludeFilesToList();

            // set the base document as the first config file.
            Configuration = configFiles[0].Document;

            // validate the initial load - this will throw if it fails.
            Configuration.Validate(null);

            // get the VELBELIA node from the first loaded xml file.
            XmlNode velbeliaNode = configFiles[0].Document.SelectSingleNode("//x:VELBELIA", namespaceManager);

            // append all configuration nodes to the configuration xmlDocument.
            // We start at 1, because we have already handled the first element above.
            for (int i = 1; i < configFiles.Count; i++)
            {
                // Selects the direct children of VELBELIA in each later file; for example, file 0
                // holding A and file 1 holding B and C gives a merged VELBELIA of A, B, C.
                XmlNodeList nodes = configFiles[i].Document.SelectNodes("//x:VELBELIA/*", namespaceManager);
                foreach (XmlNode node in nodes)
                {
                    // ImportNode makes a deep copy owned by Configuration, which AppendChild
                    // requires because the node belongs to a different XmlDocument.
                    velbeliaNode.AppendChild(Configuration.ImportNode(node, true));
                }
            }
        }
        public void ProcessConfiguration(CultureInfo culture)
        {
            if (Configuration == null)
            {
                throw new InvalidOperationException("ConfigExtension:ProcessConfiguration() called, but xmldocument containing xml config is null.");
            }

            if (culture == null)
            {
                throw new ArgumentException("ConfigExtension:ProcessConfiguration() called with null culture parameter.");
            }

            // Culture filtering runs before references are resolved, so Lang blocks of other
            // cultures are already gone when Ref elements move their children.
            ProcessCulture(culture);

            // Properties are read only after Ref merging, so a Property placed under a
            // GlobalProperties element with a Ref is picked up at its target.
            ProcessReferences(Configuration);
            ProcessGlobalProperties();

            // Validate the final XmlDocument after processing.
            Configuration.Validate(new ValidationEventHandler(ValidationCallback));

            // Sent only after the final validation, which throws through ValidationCallback on
            // errors that carry an exception.
            Engine.BroadcastEvent("config_ready", null);
        }
        #endregion ConfigExtension public methods and properties

        private void AddIncludeFilesToList()
        {
            // Count is re-read on each pass, so includes appended during the loop are visited too,
            // giving transitive inclusion; IncludeElementParsed keeps each entry from being parsed
            // twice.
            for (int i = 0; i < configFiles.Count; i++)
            {
                ConfigFile configFile = configFiles[i];
                if (configFile.IncludeElementParsed == false)
                {
                    List<ConfigFile> includeFiles = GetAllIncludesInFile(configFile);
                    foreach (ConfigFile includeFile in includeFiles)
                    {
                        // Include names arrive as full paths, so the existing entry is normalised
                        // before comparing; a file already listed, even one that includes itself
                        // back, is not added again.
                        if (configFiles.Exists(f => Path.GetFullPath(f.Fullname) == includeFile.Fullname) == false)
                        {
                            configFiles.Add(includeFile);
                        }
                    }
                }
            }
        }
        private List<ConfigFile> GetAllIncludesInFile(ConfigFile configFile)
        {
            List<ConfigFile> includes = new List<ConfigFile>();

            XmlDocument doc = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities.
            doc.XmlResolver = null;
            doc.Load(configFile.Fullname);
            configFile.Document = doc;
            // The shared schema set is attached so that Validate below checks this file against
            // ConfigSchema.xsd.
            configFile.Document.Schemas = schemaSet;

            // Validate this file.
            configFile.Document.Validate(eventHandlerValidation);

            // Collect the files named by the Include elements.
            XmlNodeList nodes = doc.SelectNodes("//x:Include", namespaceManager);
            foreach (XmlNode node in nodes)
            {
                string sourceFileName = node.Attributes["Source"].Value;
                if (string.IsNullOrEmpty(sourceFileName) == false)
                {
                    ConfigFile includeConfigFile = null;
                    // Rooted paths are only normalised; relative ones are resolved against the
                    // including file's folder, so "sub/b.xml" inside "/cfg/a.xml" becomes
                    // "/cfg/sub/b.xml".
                    if (Path.IsPathRooted(sourceFileName))
                    {
                        sourceFileName = Path.GetFullPath(sourceFileName);

                        if (File.Exists(sourceFileName))
                        {
                            includeConfigFile = new ConfigFile(sourceFileName);
                        }
                    }
                    else
                    {
                        sourceFileName = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(configFile.Fullname)), sourceFileName);
                        sourceFileName = Path.GetFullPath(sourceFileName);
                        if (File.Exists(sourceFileName))
                        {
                            includeConfigFile = new ConfigFile(sourceFileName);
                        }
                    }

                    // A file is null only when the resolved path does not exist, and that stops
                    // loading with the full path in the message.
                    if (includeConfigFile != null)
                    {
                        includes.Add(includeConfigFile);
                    }
                    else
                    {
                        StringBuilder message = new StringBuilder();
                        message.AppendLine("Configuration:The following install configuration file was not found.");
                        message.Append("\tFileName: ");
                        message.AppendLine(sourceFileName);
                        throw new VelbeliaException(message.ToString());
                    }
                }
                else
                {
                    throw new VelbeliaException("Configuration:You cannot specify an empty SourceFile attribute on an Include element.");
                }
            }
            // Set only after every Include resolved, since any failure above throws before
            // reaching this line.
            configFile.IncludeElementParsed = true;
            return includes;
        }
        internal void ProcessCulture(CultureInfo culture)
        {
            // Remove all nodes that dont have the desired culture.
            XmlNodeList nodesToRemove = Configuration.SelectNodes("//x:Lang[@Id!='" + culture.Name + "']", namespaceManager);
            foreach (XmlNode node in nodesToRemove)
            {
                node.ParentNode.RemoveChild(node);
            }

            // Move all remaining cultured nodes to their parents, and remove the Lang tag.
            nodesToRemove = null;
            nodesToRemove = Configuration.SelectNodes("//x:Lang", namespaceManager);
            foreach (XmlNode langNode in nodesToRemove)
            {
                XmlNode parentNode = langNode.ParentNode;
                // AppendChild moves an existing node, so FirstChild advances until the Lang is
                // empty; the moved children land after the parent's other children, e.g. X holding
                // Lang(A) then B ends up as B, A.
                while (langNode.FirstChild != null)
                {
                    parentNode.AppendChild(langNode.FirstChild);
                }
                parentNode.RemoveChild(langNode);
            }
        }
        internal static void ProcessReferences(XmlDocument doc)
        {
            // Matches any element carrying a Ref attribute; each one is emptied into its target
            // and then deleted.
            XmlNodeList nodes = doc.SelectNodes("//*[@Ref]", namespaceManager);
            foreach (XmlNode node in nodes)
            {
                // The target must have the same element name and an Id equal to the Ref value; for
                // example, Feature Ref="Core" empties its children into Feature Id="Core" after
                // that element's existing children.
                XmlNode parent = FindParentToReference(node, doc);
                if (parent == null)
                {
                    string msg = string.Format(CultureInfo.CurrentCulture, "Config Extension Found Invalid Reference in XML Config at node <{0} {1}>", node.Name, node.Attributes["Ref"].Value);
                    throw new VelbeliaException(msg);
                }

                if (node.HasChildNodes)
                {
                    while (node.FirstChild != null)
                    {
                        parent.AppendChild(node.FirstChild);
                    }
                }

                node.ParentNode.RemoveChild(node);
            }
        }
        /// <summary>
        /// Returns null when either argument is null, when the Ref attribute is missing or empty,
        /// or when no element matches; ProcessReferences turns that null into an exception.
        /// </summary>
        internal static XmlNode FindParentToReference(XmlNode refNode, XmlDocument doc)
        {
            // Parse the Ref qualifer.
            if (refNode != null && doc != null)
            {
                string parentId = string.Empty;
                XmlAttributeCollection refAttribs = refNode.Attributes;
                foreach (XmlAttribute refAttrib in refAttribs)
                {
                    // Compares the qualified attribute name exactly, so only an unprefixed Ref
                    // counts.
                    if (refAttrib.Name.Equals("Ref"))
                    {
                        parentId = refAttrib.Value;
                        break;
                    }
                }

                // Find the parent node.
                XmlNode parent = null;
                if (string.IsNullOrEmpty(parentId) == false)
                {
                    // search for node.
                    string nodeToFind = "//x:" + refNode.Name + "[@Id='" + parentId + "']";
                    parent = doc.SelectSingleNode(nodeToFind, namespaceManager);
                }
                return parent;
            }
            return null;
        }
        internal void ProcessGlobalProperties()
        {
            XPathNavigator navigator = Configuration.CreateNavigator();
            string xpathStatement = "//x:GlobalProperties";

            XPathNodeIterator iterator = navigator.Select(xpathStatement, namespaceManager);
            while (iterator.MoveNext())
            {
                XPathNavigator nav = iterator.Current;
                // Only Property children in the Velbelia namespace are read; attributes are read
                // without a namespace and come back as empty strings when absent.
                XPathNodeIterator propertyIterator = nav.SelectChildren("Property", velbeliaNamespace);
                while (propertyIterator.MoveNext())
                {
                    XPathNavigator propertyNav = propertyIterator.Current;
                    string id = propertyNav.GetAttribute("Id", "");
                    string velbeliaParam = propertyNav.GetAttribute("VelbeliaParam", "");
                    string outParam = propertyNav.GetAttribute("OutParam", "");

                    string value = string.Empty;
                    string helpText = string.Empty;
                    // Value and HelpText default to empty; each move back to the Property node is
                    // needed so the next MoveToChild searches from the right place, and Value
                    // takes the whole text content of the child.
                    if (propertyNav.HasChildren)
                    {
                        if (propertyNav.MoveToChild("Value", velbeliaNamespace))
                        {
                            value = propertyNav.Value;
                            propertyNav.MoveToParent();
                        }
                        if (propertyNav.MoveToChild("HelpText", velbeliaNamespace))
                        {
                            helpText = propertyNav.Value;
                            propertyNav.MoveToParent();
                        }
                    }

                    // Later Property elements in document order win; the earlier value is only
                    // traced, not kept.
                    if (Engine.PropertyStore.ContainsKey(id) == true)
                    {
                        string previousValue = Engine.PropertyStore[id];
                        string newSetting = value;
                        VelbeliaLog.Instance.Write(LogCategory.Trace, "The value of property '{0}' was overridden. Was: {1}. Now: {2}.", id, previousValue, newSetting);
                    }

                    // Setup VELBELIA property - no ".Value" appended because that is the default behavior.
                    Engine.PropertyStore[id] = value;

                    // Derived keys are suffixes of the Id. For example, Id "InstallDir" gives
                    // "InstallDir.VelbeliaParam", "InstallDir.OutParam" and "InstallDir.HelpText".
                    if (string.IsNullOrEmpty(velbeliaParam) == false)
                    {
                        // Setup the VELBELIA Param.
                        Engine.PropertyStore[id + ".VelbeliaParam"] = velbeliaParam;
                    }

                    if (string.IsNullOrEmpty(outParam) == false)
                    {
                        // Setup the OutParam.
                        Engine.PropertyStore[id + ".OutParam"] = outParam;
                    }

                    // Usage lines are added only for properties with help text; VelbeliaParam
                    // "/dir" and HelpText "Target folder" give "/dir : Target folder", and an
                    // empty VelbeliaParam gives " : Target folder".
                    if (string.IsNullOrEmpty(helpText) == false)
                    {
                        // Setup the helptext.
                        Engine.PropertyStore[id + ".HelpText"] = helpText;

                        // setup the usage info.
                        StringBuilder usage = new StringBuilder();
                        usage.Append(velbeliaParam);
                        usage.Append(" : ");
                        usage.Append(helpText);
                        UsageInfo.Add(usage.ToString());
                    }
                }
            }
        }
        /// <summary>
        /// Shared by per-file and final validation; an event carrying an exception is logged with
        /// its position and rethrown to stop Validate, while one without an exception is only
        /// logged and validation continues.
        /// </summary>
        private void ValidationCallback(object sender, ValidationEventArgs e)
        {
            StringBuilder err = new StringBuilder();
            err.AppendFormat("XML Validation Error Message: {0}", e.Message);
            err.AppendLine();
            err.AppendFormat("XML Validation Error Severity: {0}", e.Severity);
            err.AppendLine();
            if (e.Exception != null)
            {
                err.AppendFormat("Validation Error Line Number:{0} Position:{1}", e.Exception.LineNumber, e.Exception.LinePosition);
                err.AppendLine();
                err.AppendFormat("Validation Error Source: {0}", e.Exception.Source);
                err.AppendLine();
                err.AppendFormat("Validation Error Source Schema: {0}", e.Exception.SourceSchemaObject);
                err.Append("Stack Trace:");
                err.AppendLine();
                err.Append(e.Exception.StackTrace);

                VelbeliaLog.Instance.Write(LogCategory.Error, err.ToString());

                // Throw a new exception, to kill processing.
                throw new XmlSchemaException("New Exception", e.Exception);
            }
            else
            {
                VelbeliaLog.Instance.Write(LogCategory.Error, err.ToString());
            }
        }

        public override void Initialize()
        {
            // Built from the current document's name table and bound to the prefix x that every
            // query in this class uses.
            namespaceManager = new XmlNamespaceManager(Configuration.NameTable);
            namespaceManager.AddNamespace("x", velbeliaNamespace);

            // Load schema.
            string schemaName = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ConfigSchema.xsd");
            // XmlReader.Create immediately loads the schema and can throw an exception of the schema is invalid.
            schemaSet.Add(velbeliaNamespace, XmlReader.Create(schemaName));
        }
        /// <summary>
        /// Only property_dump is handled; other events are ignored. Keys starting with "Strings."
        /// are left out of the dump.
        /// </summary>
        public override void HandleEvent(string eventName, Dictionary<string, object> eventArgs)
        {
            if (eventName == "property_dump")
            {
                // Dump all properties to the Trace output.
                VelbeliaLog.Instance.Write(LogCategory.Trace, "---- BEGIN: All Properties ------------------------------------------");
                foreach (KeyValuePair<string, string> kvp in Engine.PropertyStore)
                {
                    if (!kvp.Key.StartsWith("Strings."))
                    {
                        VelbeliaLog.Instance.Write(LogCategory.Trace, string.Format(CultureInfo.InvariantCulture, "  {0} = \"{1}\"", kvp.Key, kvp.Value));
                    }
                }
                VelbeliaLog.Instance.Write(LogCategory.Trace, "---- FINISH: All Properties ------------------------------------------");
            }
        }
    }

    /// <summary>
    /// Holds one file's path exactly as given, whether its Include elements have been read, and its
    /// loaded document.
    /// </summary>
    class ConfigFile : IEquatable<ConfigFile>
    {
        public string Fullname { get; private set; }
        public bool IncludeElementParsed { get; set; }
        public XmlDocument Document { get; set; }

        public ConfigFile(string fullname)
        {
            Fullname = fullname;
            IncludeElementParsed = false;
            // Placeholder document; GetAllIncludesInFile replaces it with the loaded and validated
            // one.
            Document = new XmlDocument();
        }

        /// <summary>
        /// Exact, case-sensitive comparison of the stored names; List.Contains in AddConfigFile
        /// relies on it.
        /// </summary>
        public bool Equals(ConfigFile other)
        {
            return Fullname == other.Fullname;
        }
    }
}
