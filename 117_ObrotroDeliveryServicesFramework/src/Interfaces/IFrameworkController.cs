using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Data;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Tenant;
using System.Collections.ObjectModel;

namespace Obrotro.DeliveryServices.Framework.Interfaces
{
    /// <summary>
    /// Exposes a set of interfaces targetting controlling infrastructure behavior
    /// </summary>
    public interface IFrameworkController
    {
        #region Replicated Folders
        /// <summary>
        /// Sets a replicated folder
        /// </summary>
        void SetReplicatedFolder(string folderPath);

        /// <summary>
        /// Removes a replicated folder
        /// </summary>
        void RemoveReplicatedFolder(String folderPath);

        /// <summary>
        /// Gets the list of replicated folder names
        /// </summary>
        ReadOnlyCollection<String> ReplicatedFolderNames { get; }
        #endregion

        #region Tenants
        /// <summary>
        /// Returns true if multiple-tenancy has been implemented with at least one tenant
        /// </summary>
        bool IsMultipleTenancyMode { get; }

        /// <summary>
        /// Adds a tenant
        /// </summary>
        FrameworkTenant AddTenant(String tenantName);

        /// <summary>
        /// Adds a tenant, specifying tenant id
        /// </summary>
        /// <param name="tenantId">ID of the new tenant</param>
        /// <param name="tenantName">Name of the new tenant</param>
        FrameworkTenant AddTenant(Guid tenantId, String tenantName);

        /// <summary>
        /// Assigns a certificate or certificates as owned for a tenant. When checking of ownership, checks first stop at any owned feature instance level. Exception owned by ancestor means owned
        /// </summary>
        void AddTenantCertificateOwnership(Guid tenantId, String certificateThumbprint);

        /// <summary>
        /// Removes a tenant
        /// </summary>
        void RemoveTenant(Guid tenantId);

        /// <summary>
        /// Gets the default tenant of normal mode
        /// </summary>
        ReadonlyFrameworkTenant DefaultTenant { get; }
        #endregion

        #region Framework Properties

        /// <summary>
        /// Sets a framework property
        /// </summary>
        void SetFrameworkProperty(String name, String value);

        /// <summary>
        /// Removes a framework property
        /// </summary>
        void RemoveFrameworkProperty(String name);

        /// <summary>
        /// Gets a framework property
        /// </summary>
        String GetFrameworkProperty(String name);

        /// <summary>
        /// Gets the list of framework property names
        /// </summary>
        ReadOnlyCollection<String> FrameworkPropertyNames { get; }
        #endregion

        #region Feature Class

        /// <summary>
        /// Installs a new feature class from a SDK installation directory
        /// </summary>
        void InstallFeatureClassFromFile(String filePath);

        /// <summary>
        /// Un-installs a feature class
        /// </summary>
        void UninstallFeatureClass(Guid classId);

        /// <summary>
        /// Gets the list of all the feature classes installed
        /// </summary>
        ReadOnlyCollection<FeatureClass> FeatureClasses { get; }

        /// <summary>
        /// Returns the matching feature class if one is found; otherwise returns null
        /// </summary>
        FeatureClass GetClass(Guid classId);
        #endregion

        #region FeatureInstance

        /// <summary>
        /// Gets the list of all the feature instance of a specific class
        /// </summary>
        ReadOnlyCollection<IFeatureInstance> GetInstancesOfClass(Guid classId);

        /// <summary>
        /// Gets the list of all the feature instances
        /// </summary>
        ReadOnlyCollection<IFeatureInstance> FeatureInstances { get; }

        /// <summary>
        /// Gets all the tenants
        /// </summary>
        ReadOnlyCollection<ReadonlyFrameworkTenant> Tenants { get; }

        /// <summary>
        /// Assigns a certificate or certificates as owned for an instance. When checking of ownership, checks first stop at any owned feature instance level. Exception owned by ancestor means owned
        /// </summary>
        void AddInstanceCertificateOwnership(System.Guid instanceId, string certificateThumbprint);

        /// <summary>
        /// Asserts an instance owns a certificate
        /// </summary>
        void CheckInstanceCertificateOwnership(System.Guid instanceId, string certificateThumbprint);        
        
        /// <summary>
        /// Creates an instance of a class and instantiates its initial instances
        /// </summary>
        IFeatureInstance CreateInstance(FeatureClass featureClass, IFeatureInstance parent, InstanceProperties data);

        /// <summary>
        /// Is called to create a new instance.
        /// </summary>
        /// <param name="id">Uses the id of the instance being restored</param>
        IFeatureInstance CreateInstance(FeatureClass featureClass, IFeatureInstance parent, InstanceProperties data, Guid id);

        /// <summary>
        /// Deletes a feature instance
        /// </summary>
        /// <param name="instanceId">The instance to be deleted</param>
        /// <param name="recursive">True if the deletion is meant to be recursively deleting all the descendent instances</param>
        void DeleteInstance(Guid instanceId, bool recursive);

        /// <summary>
        /// Delete all instances
        /// </summary>
        void DeleteAllInstances();

        /// <summary>
        /// Returns the instance of the description specified and null if not found
        /// </summary>
        IFeatureInstance GetInstance(String instanceName);

        /// <summary>
        /// Returns the instance of the id specified and null if not found
        /// </summary>
        IFeatureInstance GetInstance(Guid instanceId);

        /// <summary>
        /// Gets the children instances of the specified parent instance. If the specified parent instance is null, null will be returned
        /// </summary>
        /// <param name="parentInstance">Specify the parent instance</param>
        ReadOnlyCollection<IFeatureInstance> GetChildInstances(IFeatureInstance parentInstance);

        /// <summary>
        /// Returns all the descendent children instances of the specific class. If the specified parent instance is null, null will be returned
        /// </summary>
        /// <param name="parentInstance">Specify the parent instance</param>
        /// <returns>Returns a list of child instances of the specific class. If no child instance is found, an empty list will be returned</returns>
        ReadOnlyCollection<IFeatureInstance> GetChildInstancesOfClass(IFeatureInstance parentInstance, Guid classType);

        /// <summary>
        /// Returns all the descendent children instances. If the specified parent instance is null, null will be returned
        /// </summary>
        /// <param name="parentInstance">Specify the parent instance</param>
        ReadOnlyCollection<IFeatureInstance> GetDescendentInstances(IFeatureInstance parentInstance);
        
        /// <summary>
        /// Returns all the descendent children instances of the specific class. If the specified parent instance is null, null will be returned
        /// </summary>
        /// <param name="parentInstance">Specify the parent instance</param>
        /// <returns>Returns a list of child instances of the specific class. If no child instance is found, an empty list will be returned</returns>
        ReadOnlyCollection<IFeatureInstance> GetDescendentInstancesOfClass(IFeatureInstance parentInstance, Guid classType);

        /// <summary>
        /// Returns the root parent of the given instance
        /// </summary>
        IFeatureInstance GetRootParentInstance(IFeatureInstance instance);

        /// <summary>
        /// Gets the list of compatriot instances that are all Windows NT service type
        /// </summary>
        ReadOnlyCollection<IFeatureInstance> GetWindowsServiceInstances();
        
        /// <summary>
        /// Gets the list of web application instances that are all for the same application
        /// </summary>
        List<IFeatureInstance> GetWebApplicationInstances();

        /// <summary>
        /// Gets the list of all the feature classes that allow the specified instance to have child instances
        /// </summary>
        ReadOnlyCollection<FeatureClass> GetAllowedChildClasses(IFeatureInstance instance);

        /// <summary>
        /// Finds all the top most instances which do not have associated parents in the infrustructure
        /// </summary>
        IEnumerable<Guid> FindRootInstances();

        #endregion

        #region Feature Class Uninstall

        /// <summary>
        /// Returns a list of feature class installation locations which are safe to be removed
        /// </summary>
        IEnumerable<Guid> BuildFeatureClassUninstallList();

        #endregion

        #region Persistence

        /// <summary>
        /// Loads all the feature classes and instances from persistence
        /// </summary>
        void Load();

        /// <summary>
        /// Saves all the feature classes and instances for persistence
        /// </summary>
        void Save();

        #endregion
    }
}
