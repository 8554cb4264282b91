using System;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    using Configuration = com.obrotro.wing.config.Configuration;

    /// <summary>
    /// A factory for the Image Data transform.
    /// </summary>
    public class ImageThumbprintTransformerFactory : ITransformerFactory
    {
        /// <summary>
        /// Constructs an image data transform.
        /// </summary>
        public ITransformer CreateTransformer(StaticEnvironmentAdaptor staticEnv, IProvider source,
            Configuration configuration, System.Collections.Generic.Dictionary<string, Object> parameters)
        {
            // Staticenv, configuration and parameters are ignored; each call builds a transformer
            // with its own new cache.
            return new ImageThumbprintTransformer(source);
        }
    }
}
