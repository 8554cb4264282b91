/*
 * Declares queries over framework configuration. Callers can read named properties and replicated
 * folder names, look up feature classes by Guid, and find feature instances by name, by Guid, or
 * through parent, child, descendant and root links, with optional class filters; Load takes no
 * arguments and returns nothing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.InstallController.Configuration;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.InstallController.Interfaces;

namespace Obrotro.DeliveryServices.InstallController.Interfaces
{
    public interface IFrameworkVersionController
    {
        ReadOnlyCollection<string> ReplicatedFolderNames { get; }

        string GetFrameworkProperty(string name);

        ReadOnlyCollection<string> FrameworkPropertyNames { get; }

        ReadOnlyCollection<FeatureClass> FeatureClasses { get; }

        FeatureClass GetClass(Guid classId);

        ReadOnlyCollection<IFeatureInstance> GetInstancesOfClass(Guid classId);

        ReadOnlyCollection<IFeatureInstance> FeatureInstances { get; }

        IFeatureInstance GetInstance(string instanceName);

        IFeatureInstance GetInstance(Guid instanceId);

        /// <summary>
        /// The child, descendant and root queries take an instance object, while the class and
        /// single-instance lookups take a Guid or a name.
        /// </summary>
        ReadOnlyCollection<IFeatureInstance> GetChildInstances(IFeatureInstance parentInstance);

        ReadOnlyCollection<IFeatureInstance> GetChildInstancesOfClass(IFeatureInstance parentInstance, Guid classType);

        ReadOnlyCollection<IFeatureInstance> GetDescendentInstances(IFeatureInstance parentInstance);

        ReadOnlyCollection<IFeatureInstance> GetDescendentInstancesOfClass(IFeatureInstance parentInstance, Guid classType);

        IFeatureInstance GetRootParentInstance(IFeatureInstance instance);

        ReadOnlyCollection<IFeatureInstance> GetWindowsServiceInstances();

        /// <summary>
        /// Unlike the ReadOnlyCollection and IEnumerable results elsewhere, this returns a List
        /// that the caller can modify.
        /// </summary>
        List<IFeatureInstance> GetWebApplicationInstances();

        ReadOnlyCollection<FeatureClass> GetAllowedChildClasses(IFeatureInstance instance);

        /// <summary>
        /// Yields identifiers rather than instances; GetInstance(Guid) maps each one to its
        /// instance.
        /// </summary>
        IEnumerable<Guid> FindRootInstances();

        IEnumerable<Guid> BuildFeatureClassUninstallList();

        void Load();
    }
}
