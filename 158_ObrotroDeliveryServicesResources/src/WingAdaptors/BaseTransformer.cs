using System;
using System.Linq;
using com.obrotro.wing.core;

namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    /// <summary>
    /// Base class for transformers that pass the resources found by a wrapped provider through a per-resource
    /// transform and filter step.
    /// </summary>
    public abstract class BaseTransformer : ITransformer, IProvider, IDisposable
    {
        private IProvider provider;

        protected BaseTransformer(IProvider provider)
        {
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            this.provider = provider;
        }

        /// <summary>
        /// Transforms the resource; returns false when the resource is to be left out of the result.
        /// </summary>
        protected abstract bool TransformAndFilterResource(Resource resource);

        /// <summary>
        /// Resources dropped by the filter are removed while the source status is passed on
        /// unchanged.
        /// </summary>
        public virtual QueryResult findResources(Query query, Context env)
        {
            QueryResult sourceResult = provider.findResources(query, env);
            return new QueryResult(TransformAndFilterResources(sourceResult.Resources.ToArray()), sourceResult.Status);
        }

        protected Resource[] TransformAndFilterResources(Resource[] resources)
        {
            // The transform runs for its side effects on each resource as well as to filter, so
            // every resource is visited once in order.
            return resources.Where(TransformAndFilterResource).ToArray();
        }

        public IProvider Source
        {
            get
            {
                return provider;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                provider = value;
            }
        }

        public virtual void Dispose()
        {
        }
    }
}
