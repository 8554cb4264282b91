using System;
using Obrotro.DeliveryServices.Framework.Feature.Abstractions;
using Obrotro.DeliveryServices.Framework.Deployment.Steps;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Deployment;

namespace Obrotro.DeliveryServices.Features.ClusterManagementFeature.Installer
{
    /// <summary>
    /// Defines a Feature Instance for the ClusterManagement feature. This must always be subclassed for each Feature 
    /// that will be created as part of the Feature final Windows Installer (MSI). 
    /// </summary>
    public class ClusterManagementFeatureInstance
        : BasicFeatureInstanceBase<Deployer>
    {
        #region Public Constants

        /// <summary>
        /// The unique identifier of the ClusterManagement Feature Instance.
        /// </summary>
        public const string ClusterManagementFeatureFeatureClassId = "4A9F261E-DB72-4980-A8CA-09E81927A766";

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterManagementFeatureInstance"/> class.
        /// </summary>
        /// <param name="instanceId">The unique identifier of the Feature Instance.</param>
        /// <param name="classId">The unique identifier of the Feature.</param>
        /// <param name="parentInstanceId">The Feature Instance that will be parenting this instance.</param>
        /// <param name="data">The Feature Configuration (set to null if not required).</param>
        /// <param name="deployed">True if the Instance has been deployed, false if it is only configured.</param>
		/// <param name="additionalDependencies">Any additional dependencies to other Feature Instances or resources. Set to null if not required.</param>
        public ClusterManagementFeatureInstance
            (
                Guid instanceId,
                Guid classId,
                Guid parentInstanceId,
                InstanceProperties data,
                bool deployed,
                IList<FeatureDependency> additionalDependencies
            )
            : base(instanceId, classId, parentInstanceId, data, deployed, additionalDependencies)
        {
        }

        #endregion
    }
}
