using System;
using System.Collections.Generic;
using com.obrotro.wing.config;
using com.obrotro.wing.core.mpssource;
using Obrotro.DeliveryServices.CoreUtilities;

namespace com.obrotro.wing.core.mpssourceimpl
{
    /// <summary>
    /// Factory for farm sources; one source instance is shared per farm config for the whole
    /// process, held in a static cache.
    /// </summary>
    public sealed class MPSSourceImplFactory : MPSSourceFactory, ISourceFactory
    {
        const String ParamMpsFarmConfig = "MPSFarmConfig";

        static readonly SetOnceCache<MPSFarmConfig, MPSSourceImpl> sourceCache = new SetOnceCache<MPSFarmConfig, MPSSourceImpl>();

        /**
         * Create an MPSSource using specified environment, farm, and parameters
         * 
         * @param staticEnv environment containing logging/hosting services
         * @param farmConfig MPS Farm configuration
         * @param configuration Wing configuration
         * @param parameters additional parameters used to instantiate the source
         * @return source as described by parameters, environment, farm
         */
        public ISource createMPSSource(StaticEnvironmentAdaptor staticEnv, MPSFarmConfig farmConfig,
            Configuration configuration, Dictionary<String, Object> parameters)
        {
            // A missing or unrecognised "AppCacheType" parameter falls back to CacheType.SESSION
            // rather than failing.
            var appCacheType =
                CacheType.fromString(parameters.GetOrDefault("AppCacheType") as string) ??
                CacheType.SESSION;

            // Key the cache on the farm config by reference identity.  There should never be
            // more than one instance of a given farm config created, and to do so would
            // be considered error or misconfiguration (results in the entire farm being repolled).
            return sourceCache.GetOrCreate(farmConfig, fc => new MPSSourceImpl(fc, configuration.GlobalConfig, staticEnv, appCacheType));
        }

        #region ISourceFactory members
        public ISource CreateSource(StaticEnvironmentAdaptor staticEnv, Configuration configuration, Dictionary<String, Object> parameters)
        {
            // Throws InvalidCastException if the parameter holds something other than an
            // MPSFarmConfig; a missing entry yields null.
            var mpsFarmConfig = (MPSFarmConfig)parameters.GetOrDefault(ParamMpsFarmConfig);
            return createMPSSource(staticEnv, mpsFarmConfig, configuration, parameters);
        }
        
        #endregion ISourceFactory members
    }
}
