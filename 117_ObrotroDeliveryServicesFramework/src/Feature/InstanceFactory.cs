using System;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Feature
{
    /// <summary>
    /// Creates the feature instances of a feature class from the assembly and type that its
    /// metadata names.
    /// </summary>
    public class InstanceFactory : Factory<IFeatureInstance>
    {
        /// <summary>
        /// Creates a new, not yet deployed instance of the class under the parent (null for a top
        /// level instance), with the same constructor arguments as FeatureClass.ConstructInstance.
        /// </summary>
        public IFeatureInstance CreateNewInstance(FeatureClass featureClass, IFeatureInstance parent, InstanceProperties data, Guid id)
        {
            Guid parentId = parent == null ? Guid.Empty : parent.Id;
            return Create(new object[] { id, featureClass.Type, parentId, data, false, null });
        }
    }
}
