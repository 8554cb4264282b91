using System;
using com.obrotro.wing;
using com.obrotro.wing.config;
using com.obrotro.wing.core;
using Obrotro.DeliveryServices.WING.Adaptors;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// A class to transform an incoming Wing resource adding a hash of its icon data.
    /// </summary>
    public class ImageThumbprintTransformer : BaseTransformer
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="provider">Data provider.</param>
        public ImageThumbprintTransformer(IProvider provider)
            : this(provider, new ResourceDetailsCache<string>())
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="provider">Data provider.</param>
        /// <param name="fullIconHashCache">Cache to use.</param>
        public ImageThumbprintTransformer(IProvider provider, IResourceDetailsCache<string> fullIconHashCache) : base(provider)
        {
            if (fullIconHashCache == null)
            {
                throw new ArgumentNullException("fullIconHashCache");
            }

            this.fullIconHashGenerator = new FullIconHashGenerator();
            this.fullIconHashCache = fullIconHashCache;
        }

        /// <summary>
        /// Every resource passes the filter; this only adds data.
        /// </summary>
        protected override bool TransformAndFilterResource(Resource resource)
        {
            {
                // An existing hash on the resource is reused and never regenerated.
                var fullIconHash = resource.GetFullIconHash();
                if (string.IsNullOrEmpty(fullIconHash))
                {
                    // Try to get it from cache
                    fullIconHash = this.fullIconHashCache.GetOrCreateDetail(resource, this.fullIconHashGenerator.GenerateFullIconHash);

                    // If we got one, put it in the resource
                    if (!string.IsNullOrEmpty(fullIconHash))
                    {
                        resource.SetFullIconHash(fullIconHash);
                    }
                }

                // The thumbprint is set only when a hash exists, so resources without icons keep
                // no thumbprint.
                if (!string.IsNullOrEmpty(fullIconHash))
                {
                    resource.SetImageThumbprint(fullIconHash);
                }
            }

            return true;
        }

        private readonly FullIconHashGenerator fullIconHashGenerator;
        private readonly IResourceDetailsCache<string> fullIconHashCache;
    }
}
