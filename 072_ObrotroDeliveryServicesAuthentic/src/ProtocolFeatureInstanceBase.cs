using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;

namespace Obrotro.DeliveryServices.Authentication.Services.Framework.Admin
{
    /// <summary>
    /// Exposes FeatureInstance class from Framework so that the cmdlets can convert them
    /// from db format to object.
    /// </summary>
    public class ProtocolFeatureInstanceBase : WebFeatureInstance
    {
        /// <summary>
        /// Constructor which exposes the FeatureInstance constructor from Framework.
        /// </summary>
        /// <param name="id">ID of a new feature instance to create.</param>
        /// <param name="classType">Class type of the feature instrance to create.</param>
        /// <param name="parent">Class type of the parent instance, or NULL Guid if there is no
        /// parent.</param>
        /// <param name="data">Data to be deserialized onto the implementor.</param>
        /// <param name="isDeployed">A value indicating whether this feature instance is currently
        /// deployed.</param>
        /// <param name="additionalDependencies">Additional dependencies of the feature instance.</param>
        public ProtocolFeatureInstanceBase(Guid id, Guid classType, Guid parent, 
            InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
            : base(id, classType, parent, data, isDeployed, additionalDependencies) { }
    }
}
