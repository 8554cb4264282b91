namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    using System;
    using com.obrotro.wing.core;
    using Obrotro.DeliveryServices.CoreUtilities;

    /// <summary>
    /// Keeps a detail worked out for a resource, by resource id, so that it is worked out once.
    /// </summary>
    public class ResourceDetailsCache<TValue> : IResourceDetailsCache<TValue> where TValue : class
    {
        private readonly ConcurrentCache<string, TValue> details = new ConcurrentCache<string, TValue>();

        public TValue GetOrCreateDetail(Resource resource, Func<Resource, TValue> valueCreator)
        {
            var id = resource.GetId();
            if (string.IsNullOrEmpty(id))
            {
                return valueCreator(resource);
            }
            return details.GetOrCreate(id, key => valueCreator(resource));
        }
    }
}
