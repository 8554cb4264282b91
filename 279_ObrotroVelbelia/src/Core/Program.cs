using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Obrotro.Velbelia.Common;

namespace Obrotro.Velbelia.Core
{
    /// <summary>
    /// Starts the engine: puts the command line into the property store, adds the extensions and
    /// installation configuration files that the program's configuration names, makes sure the
    /// installation media is there, runs the engine and returns its exit code.
    /// </summary>
    public static class Program
    {
        private const int ERROR_FILE_NOT_FOUND = 2;
        private const string CommandLineArgsKey = "CommandLineArgs.{0}";
        private const string CommandLinePropertyKey = "CommandLineArgs.Properties.{0}";
        private const string DVDRootKey = "DVDRoot";

        [STAThread]
        public static int Main(string[] args)
        {
            Engine engine = new Engine();

            // The program runs from a folder of the media, so the media root is the folder above
            // it unless the command line sets DVDRoot.
            string programFolder = AppDomain.CurrentDomain.BaseDirectory;
            engine.PropertyStore[DVDRootKey] = Path.GetDirectoryName(programFolder.TrimEnd(Path.DirectorySeparatorChar));
            ReadCommandLine(args, engine.PropertyStore);

            string logFile;
            if (engine.PropertyStore.TryGetValue(string.Format(CultureInfo.InvariantCulture, CommandLineArgsKey, "logfile"), out logFile))
            {
                VelbeliaLog.Instance.LogPath = Path.GetFullPath(logFile);
            }

            if (new[] { "help", "h", "?" }.Any(name => engine.PropertyStore.ContainsKey(string.Format(CultureInfo.InvariantCulture, CommandLineArgsKey, name))))
            {
                engine.PrintExtensionUsage();
            }

            VelbeliaSection section = (VelbeliaSection)ConfigurationManager.GetSection(VelbeliaSection.SectionName);
            if (section == null)
            {
                throw new ExtensionException("The program's configuration has no <" + VelbeliaSection.SectionName + "> section.");
            }
            foreach (ExtensionElement element in section.Extensions)
            {
                foreach (VelbeliaExtension extension in CreateExtensions(element, programFolder))
                {
                    engine.AddExtension(extension);
                }
            }

            IMediaLocator mediaLocator = engine.ExtensionList.OfType<IMediaLocator>().FirstOrDefault();
            if (mediaLocator != null && !mediaLocator.IsMediaAvailable())
            {
                Console.WriteLine();
                Console.WriteLine("ERROR: The installation media was not found at '{0}'.", engine.PropertyStore[DVDRootKey]);
                engine.SetExitCode(ERROR_FILE_NOT_FOUND, "The installation media was not found.");
                return engine.ExitCode;
            }

            foreach (InstallConfigFileElement configFile in section.InstallConfigFiles)
            {
                string location = Expression.EvaluateString(configFile.Location);
                engine.AddConfigFile(Path.GetFullPath(Path.Combine(programFolder, location)));
            }

            engine.Run();
            engine.Shutdown();
            return engine.ExitCode;
        }

        /// <summary>
        /// "/name:value" or "-name:value" is stored as CommandLineArgs.name (lower case) with its
        /// value, a switch without a value with its own name as the value. NAME=VALUE is a property:
        /// it is stored as CommandLineArgs.Properties.NAME for the packages and as NAME itself.
        /// </summary>
        private static void ReadCommandLine(string[] args, IDictionary<string, string> propertyStore)
        {
            foreach (string arg in args)
            {
                int equals = arg.IndexOf('=');
                if (!arg.StartsWith("/", StringComparison.Ordinal) && !arg.StartsWith("-", StringComparison.Ordinal) && equals > 0)
                {
                    string name = arg.Substring(0, equals);
                    string value = arg.Substring(equals + 1);
                    propertyStore[string.Format(CultureInfo.InvariantCulture, CommandLinePropertyKey, name)] = value;
                    propertyStore[name] = value;
                    continue;
                }

                string option = arg.TrimStart('/', '-');
                int colon = option.IndexOf(':');
                string optionName = (colon < 0 ? option : option.Substring(0, colon)).ToLower(CultureInfo.InvariantCulture);
                string optionValue = colon < 0 ? optionName : option.Substring(colon + 1);
                propertyStore[string.Format(CultureInfo.InvariantCulture, CommandLineArgsKey, optionName)] = optionValue;
            }
        }

        /// <summary>
        /// Creates every extension of the element's type that the assembly at its location holds.
        /// </summary>
        private static IEnumerable<VelbeliaExtension> CreateExtensions(ExtensionElement element, string programFolder)
        {
            ExtensionType extensionType = (ExtensionType)Enum.Parse(typeof(ExtensionType), element.Type, true);
            Assembly assembly = Assembly.LoadFrom(Path.Combine(programFolder, element.Location));
            List<VelbeliaExtension> extensions = new List<VelbeliaExtension>();
            foreach (Type type in assembly.GetTypes())
            {
                if (!type.IsAbstract && typeof(VelbeliaExtension).IsAssignableFrom(type))
                {
                    ExtensionInfoAttribute info = (ExtensionInfoAttribute)Attribute.GetCustomAttribute(type, typeof(ExtensionInfoAttribute), false);
                    if (info != null && info.ExtensionType == extensionType)
                    {
                        extensions.Add((VelbeliaExtension)Activator.CreateInstance(type, true));
                    }
                }
            }
            if (extensions.Count == 0)
            {
                throw new ExtensionException("No extension of type " + element.Type + " was found in " + element.Location + ".");
            }
            return extensions;
        }
    }
}
