namespace Obrotro.DeliveryServices.ResourcesCommon.Wing.WingAdaptors
{
    using System;
    using com.obrotro.wing.core;

    /// <summary>
    /// Cache for detail information of individual resources returning a single value.
    /// </summary>
    /// <typeparam name="TValue">Type to return as the detail information.</typeparam>
    public interface IResourceDetailsCache<TValue>
    {
        /// <summary>
        /// Gets or creates a detail.
        /// </summary>
        /// <param name="resource">The resource to look up detail of.</param>
        /// <param name="valueCreator">The function to create a new detail.</param>
        /// <returns>The detail of the resource.</returns>
        TValue GetOrCreateDetail(Resource resource, Func<Resource, TValue> valueCreator);
    }
}
