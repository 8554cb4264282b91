/*
 * Creates the single GenericApplicationsSource, using the configuration section named in the
 * source parameters or, failing that, the default section.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.WING.Adaptors;

namespace Obrotro.DeliveryServices.GenericApplications.Wing
{
    /// <summary>
    /// Implementation of Wing Sources Factory to create a single <see cref="GenericApplicationsSource"/> source.
    /// </summary>
    public class GenericApplicationsSourcesFactory : GenericApplicationsFactoryBase, ISourcesFactory
    {
        /// <inheritdoc />
        public Collection<ISource> BuildSources(StaticEnvironmentAdaptor env, com.obrotro.wing.config.Configuration config, Dictionary<string, object> sourceParams)
        {
            // Throws if the section is missing, unreadable or of the wrong type, so no source is
            // built.
            var configurationSection = GetGenericApplicationsConfiguration(sourceParams);
            // The source reads every configured icon in its constructor, so this call does that
            // file I/O.
            return new Collection<ISource>(new GenericApplicationsSource[] { new GenericApplicationsSource(configurationSection) });
        }
    }
}
