using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Web.Feature.Web;

namespace Obrotro.DeliveryServices.AGDiscover.Installer
{
    /// <summary>
    ///     AG Discover feature installation class, for IIS.
    /// </summary>
    public class AGDiscoverFeatureInstance : WebFeatureInstance
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="AGDiscoverFeatureInstance" /> class.
        /// </summary>
        /// <param name="id">The identifier for this instance.</param>
        /// <param name="classType">The class type of the instance (WebFeature in this scenario).</param>
        /// <param name="parent">The parent id.</param>
        /// <param name="data">The data.</param>
        /// <param name="isDeployed">if set to <c>true</c> [is deployed].</param>
        /// <param name="additionalDependencies">The additional dependencies.</param>
        public AGDiscoverFeatureInstance(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
            : base(id, classType, parent, data, isDeployed, additionalDependencies)
        {
        }
    }
}
