using System;
using System.Configuration;
using System.IO;
using Obrotro.DeliveryServices.Configuration.Helpers;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Localisation.Interfaces;

namespace Obrotro.DeliveryServices.Localisation
{
    /// <summary>
    /// Configuration parser for the Delivery Services localisation
    /// configuration.
    /// </summary>
    public class LocalisationConfigurationParser
    {
        private static readonly Tracer Tracer = TraceHelper.Tracer;

        private const string DefaultSectionName = "obrotro.deliveryservices/localisation";

        private readonly string sectionName;

        /// <summary>
        /// Create an instance of the LocalisationConfiguationParser and 
        /// parse the configuration in the standard place.
        /// </summary>
        public LocalisationConfigurationParser()
            : this(DefaultSectionName)
        {
        }

        /// <summary>
        /// Create an instance of the LocalisationConfiguationParser and 
        /// parse the configuration in the provided section.
        /// </summary>
        /// <param name="sectionName">The name of the configuration section to parse</param>
        public LocalisationConfigurationParser(string sectionName)
        {
            this.sectionName = sectionName;
        }

        /// <summary>
        /// Create a LocaliserFactory
        /// </summary>
        /// <returns>A factory object that can be used to create <see cref="ILocaliser"/> instances.</returns>
        public ILocaliserFactory CreateLocaliserFactory()
        {
            // Each call reads the section and loads every resource file again; the factory keeps
            // the resulting provider for all localisers it creates.
            return new DefaultLocaliserFactory(this.CreateLocalisedResourceProvider());
        }

        /// <summary>
        /// Create a <see cref="ILocalisedResourceProvider"/> based on the LocalisationConfigSection
        /// </summary>
        /// <returns>An ILocalisedResourceProvider based on the file path information in the LocalisationConfigSection</returns>
        public ILocalisedResourceProvider CreateLocalisedResourceProvider()
        {
            LocalisationConfigSection localisationConfig = GetLocalisationConfig(this.sectionName);
            return CreateLocalisedResourceProvider(localisationConfig);
        }

        private static PrefixedLocalisedResourceProvider CreateLocalisedResourceProvider(LocalisationConfigSection localisationConfig)
        {
            if (localisationConfig == null)
            {
                throw new ArgumentNullException("localisationConfig");
            }

            Tracer.WriteVerbose("Initialising localisation for localisation config SectionName: '{0}'", localisationConfig.SectionInformation.SectionName);

            PrefixedLocalisedResourceProvider resourceManager = new PrefixedLocalisedResourceProvider();

            // Resource paths in the configuration are resolved against the folder of the
            // application's configuration file, not the working directory.
            var configFileDir = Path.GetDirectoryName(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile);
            Tracer.WriteVerbose("The localisation configuration folder is '{0}'", configFileDir);
            
            foreach (LocalisedResxConfig resxConfigElement in localisationConfig.ResxConfigCollection)
            {
                var rmConfigPath = Path.Combine(configFileDir, resxConfigElement.ResourcePath);

                // The last path segment becomes the resource base name, e.g. "Strings\Errors"
                // gives base "Errors" in folder Strings, so Errors.resx and Errors.fr.resx are
                // loaded.
                var resFile = Path.GetFileName(rmConfigPath);
                var resXFolder = Path.GetDirectoryName(rmConfigPath);
                // FullName resolves segments such as "..", so the check below compares the real
                // folder; with config in C:\app, "..\x\Errors" resolves to C:\x and is rejected.
                resXFolder = new DirectoryInfo(resXFolder).FullName;

                Tracer.WriteVerbose("Processing resource path '{0}' normalised to '{1}'", rmConfigPath, resXFolder);

                // Every resource folder must sit under the configuration folder; one bad entry
                // aborts building the whole provider rather than being skipped.
                if (!resXFolder.StartsWith(configFileDir))
                {
                    Tracer.WriteError("The resource path '{0}' does not start with the expected base folder '{1}'", rmConfigPath, configFileDir);
                    throw new Exception(string.Format(Properties.Resources.InvalidResourceFilenameFormat, resxConfigElement.ResourcePath));
                }

                Tracer.WriteVerbose("Adding resource set from folder '{0}' with base prefix '{1}'", resXFolder, resFile);
                // AddResourceSet throws on a repeated prefix, so two entries sharing a prefix fail
                // construction here.
                resourceManager.AddResourceSet(resxConfigElement.Prefix, new ResXFileResourceManager(resFile, resXFolder));
            }

            return resourceManager;
        }

        private static LocalisationConfigSection GetLocalisationConfig(string sectionName)
        {
            // A missing section or one of another type ends in ConfigurationErrorsException, never
            // a null provider.
            var config = ConfigurationUtil.GetSection(sectionName);
            var section = config as LocalisationConfigSection;
            if (section == null)
            {
                throw new ConfigurationErrorsException(string.Format(Properties.Resources.ConfigurationSectionWrongTypeFormat, typeof(LocalisationConfigSection).FullName));
            }

            return section;
        }
    }
}
