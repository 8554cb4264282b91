using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.GenericApplications.Wing
{
    /// <summary>
    /// Generate a transform that changes the client type of resources containing valid marker keywords.
    /// </summary>
    public class GenericApplicationsTransformerFactory : GenericApplicationsFactoryBase, ITransformerFactory
    {
        /// <inheritdoc />
        public ITransformer CreateTransformer(StaticEnvironmentAdaptor staticEnv, IProvider source, com.obrotro.wing.config.Configuration wingConfiguration, Dictionary<string, object> transformerParameters)
        {
            // Uses the configured section name from the parameters, otherwise the default.
            var configuration = GetGenericApplicationsConfiguration(transformerParameters);
            // The transformer wraps the given source; a null configuration throws here.
            return new GenericApplicationsTransformer(source, configuration);
        }
    }
}
