using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.config;

namespace com.obrotro.wing.core.mpssource
{
    /// <summary>
    /// Represents a factory used to create instance of services.
    /// <remarks>
    /// The factory creates instance of Source.
    /// </remarks>
    /// </summary>
    public interface MPSSourceFactory
    {
        /// <summary>
        /// Create an instance of specified mps service missing any requested service.
        /// </summary>
        ISource createMPSSource(StaticEnvironmentAdaptor staticEnv, MPSFarmConfig farmConfig, Configuration configuration, Dictionary<string, object> sourceParams);
    }
}
