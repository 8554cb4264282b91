/*
 * Models a package declared by an XML Package element and turns its declared properties into a
 * command line. The constructor parses the element into the engine's shared property store, under
 * keys of the form Packages.{package Id}.Properties.{property Id} with VelbeliaParam, OutParam and
 * HelpText suffixes, while the local properties dictionary tracks which property Ids exist. Each
 * read of CommandLine first lets values passed as CommandLineArgs.Properties.* replace the stored
 * defaults. It then emits declared OutParam properties as name="value" pairs, adds the remaining
 * user properties unless UseOnlyExplicitArgs is set, and ends with the CmdLineArgs or
 * CmdLineArgsOnUninstall text, chosen by the engine's InstallMode.
 */
namespace Obrotro.Velbelia.Package
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml.XPath;
    using Obrotro.Velbelia.Common;

    public class BasicPackage : PackageBase, IBasicPackage
    {
        /// <summary>
        /// Keys of values passed on the command line start with this prefix; GetAllUserProperties
        /// strips it to get the emitted name, so CommandLineArgs.Properties.PORT is emitted as
        /// PORT.
        /// </summary>
        private const string UserPropertyPrefix = "CommandLineArgs.Properties.";
        private const string UserProperty = "CommandLineArgs.Properties.{0}";
        /// <summary>
        /// The format arguments are the package Id and the property Id, e.g.
        /// Packages.P1.Properties.Port; the next three keys add suffixes to that same key.
        /// </summary>
        private const string PropertyValue = "Packages.{0}.Properties.{1}";
        private const string PropertyUserVisibleName = "Packages.{0}.Properties.{1}.VelbeliaParam";
        private const string PropertyExternalName = "Packages.{0}.Properties.{1}.OutParam";
        private const string PropertyHelpText = "Packages.{0}.Properties.{1}.HelpText";
        private const string CmdLineArgs = "Packages.{0}.CmdLineArgs";
        private const string CmdLineArgsOnUninstall = "Packages.{0}.CmdLineArgsOnUninstall";
        private string _path;
        /// <summary>
        /// When true, BuildCommandLine emits only the properties declared with an OutParam plus the
        /// extra CmdLineArgs text, and leaves out the other user properties.
        /// </summary>
        private bool _useOnlyExplicitArgs;
        /// <summary>
        /// Maps each property Id to its XML default Value. Its keys decide which properties
        /// BuildCommandLine and BuildParameterHelp look at, while the values put on the command
        /// line come from the property store.
        /// </summary>
        private Dictionary<string, string> properties = new Dictionary<string, string>();

        public BasicPackage(IVelbeliaEngine engine, XPathNavigator node, CreationMethod createMethod)
            : base(engine, node, createMethod)
        {
            // Each parse step gets its own clone so that its navigation cannot move node, which
            // SetExplicitPropertyFlag, InitializeIsEnabled and GetAttribute still read afterwards.
            ParseXml(node.Clone());
            ParseRequiredPackages(node.Clone(), createMethod);
            ParseExcludes(node.Clone(), createMethod);
            SetExplicitPropertyFlag(node);
            InitializeIsEnabled(node);
            HideInARP = GetAttribute(node, "HideInARP", false);
        }

        private void SetExplicitPropertyFlag(XPathNavigator node)
        {
            // A missing attribute means false; ValueAsBoolean throws when the value is not an
            // xs:boolean such as true, false, 1 or 0.
            if (!node.MoveToAttribute("UseOnlyExplicitArgs", ""))
            {
                _useOnlyExplicitArgs = false;
            }
            else
            {
                _useOnlyExplicitArgs = node.ValueAsBoolean;
                // Moves back from the attribute to the element, because node is the constructor's
                // own navigator and the later steps read other attributes of the element.
                node.MoveToParent();
            }
        }

        private void InitializeIsEnabled(XPathNavigator node)
        {
            // IsEnabled starts at the default and from then on follows the selection manager's
            // Enabled and Disabled events.
            var isEnabledByDefault = IsEnabledByDefault(node.Clone());
            IsEnabled = isEnabledByDefault;
            SelectMgr = new PackageSelectMgr(this, isEnabledByDefault);

            SelectMgr.Enabled += (sender, args) =>
                {
                    IsEnabled = true;
                };

            SelectMgr.Disabled += (sender, args) =>
                {
                    IsEnabled = false;
                };
        }

        static BasicPackage()
        {
            // Runs once before the first BasicPackage is used and adds Package to the base's
            // KnownElements collection.
            KnownElements.Add("Package");
        }

        protected void ParseXml(XPathNavigator nav)
        {
            base.ParseXml(nav);
            PType = GetPackageType(nav);
            Path = GetPackagePath(nav);
            // The dictionary is recreated here, so a repeated parse drops the Ids collected by an
            // earlier one.
            properties = new Dictionary<string, string>();
            GetPackageProperties(nav);
            GetCmdLineArgs(nav);
            GetCmdLineArgsOnUninstall(nav);
            // Runs after the properties are read; each help line is appended under the VelbeliaParam
            // name, e.g. "PORT : Port to listen on".
            AppendAllPropertyHelpText(nav);
        }

        private void AppendAllPropertyHelpText(XPathNavigator nav)
        {
            // Only properties that carry a VelbeliaParam attribute contribute help lines; the x
            // prefix is resolved through Manager.
            const string xpath = @"./x:Property[@VelbeliaParam]/x:HelpText";

            foreach (XPathNavigator nav2 in nav.Select(xpath, Manager))
            {
                // nav2 sits on the HelpText element, so a clone is moved up to the Property
                // element to read its VelbeliaParam, leaving the iterated node in place.
                var parent = nav2.Clone();
                parent.MoveToParent();
                string name = parent.GetAttribute("VelbeliaParam", "");
                var help = nav2.Value;

                AppendPropertyHelpText(name, help);
            }
        }

        private void AppendPropertyHelpText(string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // Each entry is preceded by a newline, so the lines follow whatever HelpText
                // already held; empty help adds nothing.
                HelpText = HelpText + Environment.NewLine + string.Format(CultureInfo.CurrentCulture, "{0} : {1}", name, value);
            }
        }

        protected void ParseRequiredPackages(XPathNavigator nav, CreationMethod create)
        {
            base.ParseRequiredPackages(nav, create);
        }

        private static PackageType GetPackageType(XPathNavigator node)
        {
            var s = node.GetAttribute("Type", "");
            if (string.IsNullOrEmpty(s))
            {
                throw new ArgumentException("A package element must have a type.");
            }
            // Parsing ignores case, so "msi" and "MSI" give the same value; an unknown name makes
            // Enum.Parse throw ArgumentException.
            return (PackageType)Enum.Parse(typeof(PackageType), s, true);
        }

        private static string GetPackagePath(XPathNavigator node)
        {
            // Returns "" when Source is absent; the raw text is stored here and expanded by the
            // Path getter on each read.
            var src = node.GetAttribute("Source", "");
            return src;
        }

        /// <summary>
        /// Returns the text of the first node matching xpath relative to nav, or "" when nothing
        /// matches.
        /// </summary>
        private string GetValue(XPathNavigator nav, string xpath)
        {
            var s = ""; 
            var node = nav.SelectSingleNode(xpath, Manager);
            if (node != null)
            {
                s = node.Value;
            }
            return s;
        }

        /// <summary>
        /// Reads an attribute converted to T, or returns defaultValue when it is absent, and moves
        /// node back to the element; a value that cannot be converted throws instead of falling
        /// back to the default.
        /// </summary>
        private static T GetAttribute<T>(XPathNavigator node, string attributeName, T defaultValue)
        {
            var attr = defaultValue;
            if (node.MoveToAttribute(attributeName, String.Empty))
            {
                attr = (T)node.ValueAs(typeof(T));
                node.MoveToParent();
            }
            return attr;
        }

        private void GetPackageProperties(XPathNavigator nav)
        {
            var xpath = string.Format(CultureInfo.InvariantCulture, @"./{0}:Property", "x");

            foreach (XPathNavigator node in nav.Select(xpath, Manager))
            {
                GetPackageProperty(node);
            }
        }

        private void GetPackageProperty(XPathNavigator nav)
        {
            SaveDefaultValue(nav);
            SaveIncomingName(nav);
            SaveOutgoingName(nav);
            SaveHelpText(nav);
        }

        /// <summary>
        /// The Value is written even when empty, so every Property gets a value key; a repeated Id
        /// overwrites the earlier default.
        /// </summary>
        private void SaveDefaultValue(XPathNavigator nav)
        {
            var id = nav.GetAttribute("Id", "");
            var value = GetValue(nav, string.Format(CultureInfo.InvariantCulture, "./{0}:Value", "x"));
            WriteToPropertyStore(value, PropertyValue, Id, id);
            properties[id] = value;
        }

        /// <summary>
        /// The VelbeliaParam key is only written for a non-empty attribute, and its presence is
        /// what IsUserVisible tests.
        /// </summary>
        private void SaveIncomingName(XPathNavigator nav)
        {
            var id = nav.GetAttribute("Id", "");
            var incoming = nav.GetAttribute("VelbeliaParam", "");
            if (!string.IsNullOrEmpty(incoming))
            {
                WriteToPropertyStore(incoming, PropertyUserVisibleName, Id, id);
            }
        }

        /// <summary>
        /// The OutParam key likewise marks a property for GetXmlDeclaredProperties through
        /// IsExternal.
        /// </summary>
        private void SaveOutgoingName(XPathNavigator nav)
        {
            var id = nav.GetAttribute("Id", "");
            var outgoing = nav.GetAttribute("OutParam", "");
            if (!string.IsNullOrEmpty(outgoing))
            {
                WriteToPropertyStore(outgoing, PropertyExternalName, Id, id);
            }
        }

        private void SaveHelpText(XPathNavigator nav)
        {
            var id = nav.GetAttribute("Id", "");
            var help = GetValue(nav, string.Format(CultureInfo.InvariantCulture, "./{0}:HelpText", "x"));
            if (!string.IsNullOrEmpty(help))
            {
                WriteToPropertyStore(help, PropertyHelpText, Id, id);
            }
        }

        private void GetCmdLineArgs(XPathNavigator nav)
        {
            var args = nav.GetAttribute("CmdLineArgs", "");
            if (!string.IsNullOrEmpty(args))
            {
                // The attribute is expanded here and expanded again by GetOtherParameters when the
                // command line is built.
                args = Expression.EvaluateString(args);
                WriteToPropertyStore(args, CmdLineArgs, Id);
            }
        }

        private void GetCmdLineArgsOnUninstall(XPathNavigator nav)
        {
            var args = nav.GetAttribute("CmdLineArgsOnUninstall", "");
            if (!string.IsNullOrEmpty(args))
            {
                args = Expression.EvaluateString(args);
                WriteToPropertyStore(args, CmdLineArgsOnUninstall, Id);
            }
        }

        public PackageType PType { get; private set; }
        public string Path
        {
            get
            {
                // Expands _path on every read, so the result follows the current state of
                // Expression.
                return Expression.EvaluateString(_path);
            }
            set
            {
                _path = value;
            }
        }

        /// <summary>
        /// Each read rebuilds the string and, outside uninstall mode, also rewrites the stored
        /// property values from user input.
        /// </summary>
        public string CommandLine { get { return BuildCommandLine(); } }

        public Dictionary<string, string> PropertyHelp
        {
            get
            {
                // A new dictionary from display name to expanded help text is built on each read.
                return BuildParameterHelp();
            }
        }

        public bool HideInARP { get; set; }

        /// <summary>
        /// Returns null for an unknown Id; the value is the XML default or whatever SetProperty
        /// stored, never a command-line override.
        /// </summary>
        public string GetProperty(string propName)
        {
            if (!properties.ContainsKey(propName))
            {
                return null;
            }
            return properties[propName];
        }

        /// <summary>
        /// Changes only the local dictionary; the command line reads its values from the property
        /// store, although a new key joins the set of Ids that are checked.
        /// </summary>
        public void SetProperty(string propName, string propValue)
        {
            properties[propName] = propValue;
        }

        private Dictionary<string, string> BuildParameterHelp()
        {
            var result = new Dictionary<string, string>();

            foreach (var pair in properties)
            {
                var name = pair.Key;
                if (IsUserVisible(name))
                {
                    var displayName = GetFromPropertyStore(PropertyUserVisibleName, Id, name);
                    var helpText = GetFromPropertyStore(PropertyHelpText, Id, name);
                    helpText = Expression.EvaluateString(helpText);
                    if (!string.IsNullOrEmpty(helpText))
                    {
                        // Add throws if two properties share the same VelbeliaParam display name with
                        // non-empty help.
                        result.Add(displayName, helpText);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Example: property Port with OutParam port and VelbeliaParam PORT, with store entries
        /// CommandLineArgs.Properties.PORT = 8080 and CommandLineArgs.Properties.LOG = 1. Install
        /// mode gives port="8080" LOG="1" followed by the expanded CmdLineArgs, while uninstall
        /// mode uses only CmdLineArgsOnUninstall. Trim drops the leading space that each piece
        /// starts with.
        /// </summary>
        private string BuildCommandLine()
        {
            var commandLineSb = new StringBuilder();
            if (!ModeIsUninstall)
            {
                // Must run before GetXmlDeclaredProperties, which reads the stored values that
                // this step overwrites.
                SetPropertiesToUserValues();
                GetXmlDeclaredProperties(commandLineSb);
                if (!_useOnlyExplicitArgs)
                {
                    GetAllUserProperties(commandLineSb);
                }
            }
            GetOtherParameters(commandLineSb);
            return commandLineSb.ToString().Trim();
        }

        private void GetXmlDeclaredProperties(StringBuilder sb)
        {
            var props = properties.Keys.Where(IsExternal);
            foreach (var prop in props)
            {
                var outParam = GetFromPropertyStore(PropertyExternalName, Id, prop);
                var value = GetFromPropertyStore(PropertyValue, Id, prop);
                value = Expression.EvaluateString(value);
                // Each value is wrapped in double quotes after a leading space, e.g. port="8080".
                var formatted = string.Format(CultureInfo.InvariantCulture, @" {0}=""{1}""", outParam, value);
                sb.Append(formatted);
            }
        }

        private void GetAllUserProperties(StringBuilder sb)
        {
            var props = Engine.PropertyStore.Where(IsAUserProperty);
            foreach (var pair in props)
            {
                var outParam = pair.Key.Replace(UserPropertyPrefix, "");
                var value = Expression.EvaluateString(pair.Value);

                // A user property is skipped when a declared property takes it as its VelbeliaParam,
                // because GetXmlDeclaredProperties already emitted it under its OutParam name.
                if (!AlreadyAccountedFor(outParam))
                {
                    sb.Append(string.Format(CultureInfo.InvariantCulture, @" {0}=""{1}""", outParam, value));
                }
            }
        }

        private bool IsAUserProperty(KeyValuePair<string, string> pair)
        {
            return pair.Key.StartsWith(UserPropertyPrefix, StringComparison.Ordinal);
        }

        private bool AlreadyAccountedFor(string name)
        {
            // True when any declared property's VelbeliaParam equals name exactly.
            var count = properties.Count(o => name == GetFromPropertyStore(PropertyUserVisibleName, Id, o.Key));
            if (count > 0)
            {
                return true;
            }
            return false;
        }

        private void GetOtherParameters(StringBuilder sb)
        {
            string args;
            if (ModeIsUninstall)
            {
                args = CmdLineArgsOnUninstall;
            }
            else
            {
                args = CmdLineArgs;
            }

            // Nothing is appended when the selected key was never written, which happens when the
            // attribute was absent or empty.
            string extraArgs = GetFromPropertyStore(args, Id);
            if (!string.IsNullOrEmpty(extraArgs))
            {
                extraArgs = Expression.EvaluateString(extraArgs);
                sb.Append(' ' + extraArgs);
            }
        }

        /// <summary>
        /// Overwrites the stored default with the value passed on the command line, keyed by the
        /// VelbeliaParam name; the local properties dictionary keeps the XML default.
        /// </summary>
        private void SetPropertiesToUserValues()
        {
            var props = properties.Keys.Where(IsUserVisible);
            foreach (var prop in props)
            {
                var userName = GetFromPropertyStore(PropertyUserVisibleName, Id, prop);
                // Only names present under CommandLineArgs.Properties override; other properties
                // keep their XML default in the store.
                if (PropertyStoreContains(UserProperty, userName))
                {
                    var userValue = GetFromPropertyStore(UserProperty, userName);
                    WriteToPropertyStore(userValue, PropertyValue, Id, prop);
                }
            }
        }

        private bool IsUserVisible(string property)
        {
            var userProp = string.Format(CultureInfo.InvariantCulture, PropertyUserVisibleName, Id, property);
            return Engine.PropertyStore.ContainsKey(userProp);
        }

        private bool IsExternal(string property)
        {
            var outProp = string.Format(CultureInfo.InvariantCulture, PropertyExternalName, Id, property);
            return Engine.PropertyStore.ContainsKey(outProp);
        }

        private bool ModeIsUninstall
        {
            get
            {
                // The comparison is exact and case-sensitive, and a missing InstallMode counts as
                // install.
                return Engine.PropertyStore.ContainsKey("InstallMode") && Engine.PropertyStore["InstallMode"] == "Uninstall";
            }
        }
    }
}
