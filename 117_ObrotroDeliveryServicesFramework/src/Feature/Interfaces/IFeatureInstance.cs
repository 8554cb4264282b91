namespace Obrotro.DeliveryServices.Framework.Feature.Interfaces
{
    #region Namespaces

    using System;
    using System.Collections.Generic;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.Feature.Data;
    using Obrotro.DeliveryServices.Framework.Interfaces;

    #endregion

    /// <summary>
    /// A Feature Instance defines configuration for a given Framework Feature.
    /// Framework Features are components that provide predefined functionality for Delivery Service
    /// Instances to utilize.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Feature instances are configured with artifacts/items that a feature desires. Each feature
    /// instance is created with a reference to its parent instance that it belongs to.
    /// </para>
    /// <para>
    /// Features are <see cref="IFrameworkController">Feature Controllers</see> that act upon
    /// a Feature Instance.
    /// </para>
    /// </remarks>
    public interface IFeatureInstance 
    {

        /// <summary>
        /// The Feature Instance Guid that uniquely identifies this instance.
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Feature Instances must identify the Feature Type they are to be used with.
        /// The Class Type is not persisted in the Feature Interface and must be defined
        /// by implementing the Feature Type interface.
        /// </summary>
        Guid ClassType { get; }

        /// <summary>
        /// Feature class of this instance.
        /// </summary>
        FeatureClass FeatureClass { get; }
        /// <summary>
        /// Get the Parent Instance of this instance.
        /// The Parent Instance ID does not have to be a Feature Instance.
        /// It can alternatively be an instance of (Feature Site) to denote
        /// that it is the top most instance for these configuration items.
        /// </summary>
        Guid ParentInstance { get; }

        /// <summary>
        /// To get the root instance that stands for the top most instance of this instance.
        /// </summary>
        Guid RootInstance { get; }

        /// <summary>
        /// The Feature Controller assigned to this instance
        /// </summary>
        IFrameworkController FrameworkController { get; set; }

        /// <summary>
        /// A convenience method for accessing the Tenant Id assigned to this feature instance
        /// allows for asking for the Tenant Id to be assigned lower in the chain efficiently
        /// instead of figuring it out at runtime.
        /// </summary>
        /// <see cref="Guids.SiteId"/>
        Guid TenantId { get; }

        /// <summary>
        /// Map of Instance parameter data.
        /// </summary>
        Dictionary<string, string> Data { get; }

        /// <summary>
        /// Read only wrapper over <see cref="Data"/>
        /// </summary>
        ReadOnlyDictionary<string, string> ReadOnlyData { get; }

        /// <summary>
        /// Map of instance paramter data from the XML sourced directly from the control panel.
        /// </summary>
        /// <remarks>
        /// Any value set in this field takes precedence over <see cref="Data"/>
        /// </remarks>
        ReadOnlyDictionary<string, string> ParameterData { get; }


        /// <summary>
        /// Dependencies on other feature instances, added to the ones the feature type declares.
        /// </summary>
        IList<FeatureDependency> AdditionalInstanceDependencies { get; }


        /// <summary>
        /// Determines if this instance is currently deployed. Retrieved from configuration storage.
        /// </summary>
        bool IsDeployed { get; }

        /// <summary>
        /// Provides the implementing Feature Instance the chance to perform Data Storage configuration as well as
        /// a possible method for carrying out the workload of deployment if that is more efficient than carrying
        /// it out in the Feature Controller's deploy method.
        /// </summary>
        /// <param name="parent">The Parent Instance this new deployment is created under</param>
        /// <param name="data">Additional parameters that may be used to configure a deployment</param>
        void Deploy(IFeatureInstance parent, Data.InstanceProperties data);

        /// <summary>
        /// Provides the implementing Feature Instance the chance to perform Data Storage retraction as well as 
        /// a possible method for carrying out the workload of retraction if that is more efficient than carrying
        /// it out in the Feature Controller's undeploy method.
        /// </summary>
        void Retract();

        /// <summary>
        /// Gets the path to where the instance data is backed up to
        /// </summary>
        /// <param name="version">Instance data version to backup/restore</param>
        /// <returns></returns>
        string GetInstanceBackupPath(string version);
    }
}
