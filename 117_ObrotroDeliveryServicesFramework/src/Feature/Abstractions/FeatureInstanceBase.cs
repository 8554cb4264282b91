using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Deployment.Interfaces;
using Obrotro.DeliveryServices.Framework.Interfaces;
using System.ComponentModel;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.Framework.Feature.Abstractions
{
    /// <summary>
    /// A basic implementation of the <see cref="IFeatureInstance"/> interface that can be used as the basis for custom FeatureInstances
    /// </summary>
    public class FeatureInstanceBase : IFeatureInstance, IFeatureInstanceUpdate
    {
        /// <summary>
        /// Constructs a basic feature class instance
        /// </summary>
        /// <param name="id">The id of this instance</param>
        /// <param name="classType">The id of the class</param>
        /// <param name="parent">The unique id of the parent, or guid.empty if this is a top level instance</param>
        /// <param name="data">The dictionary of properties under which this instance was deployed</param>
        /// <param name="isDeployed">Whether this instance is deplyed or not</param>
        /// <param name="additionalDependencies">Any addition dependencies that this feature instance depend on</param>
        public FeatureInstanceBase(Guid id, Guid classType, Guid parent, InstanceProperties data, bool isDeployed, IList<FeatureDependency> additionalDependencies)
        {
            // Id and class id must be real Guids; the parent may be Guid.Empty, which marks a
            // top-level instance.
            if (id == Guid.Empty)
            {
                throw new ArgumentException("id");
            }

            if (classType == Guid.Empty)
            {
                throw new ArgumentException("classType");
            }

            Id = id;
            ClassType = classType;
            ParentInstance = parent;
            // A null property bag is treated as empty, so every dictionary below is non-null
            // afterwards.
            if (data == null)
            {
                data = new InstanceProperties();
            }

            // Data is a copy, so later writes to this instance do not reach the caller's
            // InstanceProperties.
            Data = data.InstanceData == null
                       ? new Dictionary<string, string>()
                       : new Dictionary<string, string>(data.InstanceData);

            // ReadOnlyData and ParameterData wrap the same source data and cannot be changed
            // through this instance.
            ReadOnlyData = data.ReadOnlyData == null
                               ? new ReadOnlyDictionary<string, string>()
                               : new ReadOnlyDictionary<string, string>(data.ReadOnlyData);

            ParameterData = data.ParameterData == null
                                ? new ReadOnlyDictionary<string, string>()
                                : new ReadOnlyDictionary<string, string>(data.ParameterData);

            IsDeployed = isDeployed;
            // A null dependency list becomes an empty list, so AdditionalInstanceDependencies is
            // never null.
            AdditionalInstanceDependencies = additionalDependencies ?? new List<FeatureDependency>();
        }

        #region Instance Properties

        /// <summary>
        /// The unique id of this instance
        /// </summary>
        /// <seealso cref="IFeatureInstance.Id"/>
        public Guid Id { get; private set; }

        /// <summary>
        /// The unique id of the class it belongs to
        /// </summary>
        /// <seealso cref="IFeatureInstance.ClassType"/>
        public Guid ClassType { get; private set; }

        /// <summary>
        /// The unqiue id of the top level instance
        /// </summary>
        /// <seealso cref="IFeatureInstance.RootInstance"/>
        public Guid RootInstance => GetRootParentInstance().Id;

        /// <summary>
        /// The framework controller for this instance's FrameworkController.
        /// </summary>
        public IFrameworkController FrameworkController { get; set; }

        /// <summary>
        /// The unique id of the direct parent of this instance, if there are any.
        /// </summary>
        public Guid ParentInstance { get; private set; }

        /// <summary>
        /// The unqiue id of the deployed tenant instance, if there is one.
        /// </summary>
        /// <seealso cref="IFeatureInstance.TenantId"/>
        public Guid TenantId => new Guid(ReadOnlyData["Tenant"]);

        #endregion

        #region Properties Dictionary

        /// <summary>
        /// The dictionary containing the data associated with this instance
        /// </summary>
        /// <remarks>
        /// A read/write dictionary
        /// </remarks>
        /// <seealso cref="IFeatureInstance.Data"/>
        public Dictionary<string, string> Data { get; private set; }

        /// <summary>
        /// The dictionary containing the data associated with this instance as being readonly
        /// </summary>
        /// <remarks>
        /// This dictionary exposes the readonly variant of the data associated with this instance
        /// </remarks>
        /// <seealso cref="IFeatureInstance.ReadOnlyData"/>
        public ReadOnlyDictionary<string, string> ReadOnlyData { get; private set; }

        /// <summary>
        /// The parameter data associated with this instance
        /// </summary>
        /// <seealso cref="IFeatureInstance.ParameterData"/>
        public ReadOnlyDictionary<string, string> ParameterData { get; private set; }

        #endregion       

        /// <summary>
        /// A collection of any addition dependencies that this feature instance has that aren't in the manifest.
        /// </summary>
        /// <remarks>
        /// It is not assumed that a particular property of instance has a value when establishing a new instance,
        /// as such, the framework should not assume the presence of a methodology of runtime dependency checking,
        /// and should allow for a method to strictly check instance data
        /// </remarks>
        public IList<FeatureDependency> AdditionalInstanceDependencies { get; protected set; }

        /// <summary>
        /// Whether or not this instance has been deployed.
        /// </summary>
        /// <remarks>
        /// This property will be set to true when an appropriate call to <see cref="IFeatureInstance.Deploy"/> on the
        /// child and in the case of a sub instance any parents instances has been made.
        /// </remarks>
        public bool IsDeployed { get; protected set; }

        /// <summary>
        /// Determines the action this instance will perform when the Pre Deploy method is called by a deployer
        /// </summary>
        /// <remarks>
        /// The default action for a <see cref="FeatureInstanceBase"/> is to do nothing. In order to customise this
        /// behaviour it is recommended to override this function if this instance is to be upgraded, in the default
        /// implementation this method does nothing.
        /// </remarks>
        /// <param name="upgradingFrom">The current installed version of this resource</param>
        /// <param name="upgradingTo">The version of this resource that is requesting deployment</param>
        /// <param name="properties">The properties that were available when the pre deploy method was called</param>
        public virtual void PreDeployUpdate(Version upgradingFrom, Version upgradingTo, Dictionary<string, object> properties)
        {
            // Do nothing.
        }

        /// <summary>
        /// Determines the action this instance will perform when the Post Deploy method is called by a deployer
        /// </summary>
        /// <remarks>
        /// The default action for a <see cref="FeatureInstanceBase"/> is to do nothing. In order to customise this
        /// behaviour it is recommended to override this function if this instance is to be upgraded, in the default
        /// implementation this method does nothing.
        /// </remarks>
        /// <param name="upgradingFrom">The current installed version of this resource</param>
        /// <param name="upgradingTo">The version of this resource that is requesting deployment</param>
        /// <param name="properties">The properties that were avaliable when the post deploy method was called</param>
        public virtual void PostDeployUpdate(Version upgradingFrom, Version upgradingTo, Dictionary<string, object> properties)
        {
            // Do nothing.
        }

        /// <summary>
        /// Determines the action this instance will perform when it is to restore the configuration on itself or
        /// any of its ancestor instances after a failed post deploy
        /// </summary>        
        /// <param name="upgradingFrom">The current installed version of this resource</param>
        /// <param name="upgradingTo">The version of this resource that is requesting deployment</param>
        /// <param name="properties">The properties that were avaliable when the post deploy method was called</param>
        public virtual void PostDeployUpdateConfigurationRestore(Version upgradingFrom, Version upgradingTo, Dictionary<string, object> properties)
        {
            // Do nothing.
        }

        /// <summary>
        /// Deploys a child instance for this class based upon the specified properties
        /// </summary>
        /// <param name="parent">An instance of a parent instance</param>
        /// <param name="data">Props</param>
        public virtual void Deploy(IFeatureInstance parent, InstanceProperties data)
        {
            // The base class has no deployment behaviour; derived classes that can be deployed
            // must override this.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Removes a child instance for this class based upon the specified properties
        /// </summary>
        public virtual void Retract()
        {
            // Retraction is also unsupported unless a derived class overrides it.
            throw new NotSupportedException();
        }

        /// <summary>
        /// The backup path for instances on installation failure
        /// </summary>
        [Localizable(false)]
        public virtual string GetInstanceBackupPath(string version)
        {
            // The path is built by concatenation after the common application data folder, so it
            // has no trailing separator; version and Id fill the two placeholders.
            var backupLocation = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Obrotro\Receiver Storefront Install\Backup\{0}\FeatureInstance\{1}";
            // The version string is used as given, so two calls with different version strings for
            // the same instance get separate backup folders.
            return string.Format(backupLocation, version,  Id);
        }

        /// <summary>
        /// Get the root parent instance by walking up the heirarchy of instances. It stops when it reaches an instance with a parent of Guid.Empty.
        /// </summary>
        /// <returns></returns>
        private IFeatureInstance GetRootParentInstance()
        {
            // The walk needs FrameworkController set whenever ParentInstance is not empty; it does
            // not guard against a parent loop.
            var param = ParentInstance;
            IFeatureInstance root = this;
            while (param != Guid.Empty)
            {
                // Each step looks up the parent through the controller, so a chain of three levels
                // costs two lookups.
                root = FrameworkController.GetInstance(param);
                param = root.ParentInstance;
            }
            return root;
        }

        /// <summary>
        /// Gets the <see cref="FeatureClass"/> this instance is associated with.
        /// </summary>
        public FeatureClass FeatureClass => FrameworkController.GetClass(ClassType);
    }
}
