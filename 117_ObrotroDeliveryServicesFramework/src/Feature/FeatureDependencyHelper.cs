using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;

using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;

namespace Obrotro.DeliveryServices.Framework.Feature
{
    /// <summary>
    /// This static class provides methods that help with the setting and checking of feature dependencies.
    /// </summary>
    public static class FeatureDependencyHelper
    {
        #region Methods

        /// <summary>
        /// Gets the order the instances should be deleted in.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <returns>Enumeration of Ids in the order the Ids should be deleted.</returns>
        public static IList<Guid> GetInstanceDeletionOrder(IFrameworkController controller)
        {
            var rootInstanceIds = controller.FindRootInstances();
            // With no roots the method returns an empty list at once, even if other instances
            // exist.
            if (rootInstanceIds.Count() == 0)
            {
                TraceLine("GetInstanceDeletionOrder: No root instances to remove");
                return new List<Guid>();
            }

            TraceLine("GetInstanceDeletionOrder: Root feature instances that will be removed:");
            foreach (Guid rootId in rootInstanceIds)
            {
                TraceLine("  {0}", rootId);
            }

            Dictionary<Guid, HashSet<FeatureDependency>> dependencies = GetInstanceDependencyMap(controller);
            // Every known instance is ordered here, not only the roots that were traced above.
            var remainingGuids = new HashSet<Guid>(controller.FeatureInstances.Select(fi => fi.Id));
            return BuildRemovalOrder(remainingGuids, dependencies);
        }

        /// <summary>
        /// Gets the class uninstall order.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <returns>The class id's for uninstall</returns>
        public static IEnumerable<Guid> GetClassUninstallOrder(IFrameworkController controller)
        {
            Dictionary<Guid, HashSet<FeatureDependency>> dependencies = GetClassDependencyMap(controller);

            var remainingGuids = new HashSet<Guid>(controller.FeatureClasses.Select(fc => fc.Type));

            return BuildRemovalOrder(remainingGuids, dependencies);
        }

        /// <summary>
        /// Gets the class uninstall order.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="classesToUninstall">The classes to uninstall.</param>
        /// <returns>The list of classes to uninstall in the order that uninstall should occur.</returns>
        public static IEnumerable<Guid> GetClassUninstallOrder(IFrameworkController controller, IEnumerable<Guid> classesToUninstall)
        {
            Dictionary<Guid, HashSet<FeatureDependency>> dependencies = GetClassDependencyMap(controller);

            var remainingGuids = new HashSet<Guid>(classesToUninstall);

            return BuildRemovalOrder(remainingGuids, dependencies);
        }

        /// <summary>
        /// Gets the class install order.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="classesToInstall">The classes to install.</param>
        /// <returns>The list of classes to install in the order that install should occur.</returns>
        public static IEnumerable<Guid> GetClassInstallOrder(IFrameworkController controller, IEnumerable<Guid> classesToInstall)
        {
            // This map is built from the package files on disk, not from the registered classes.
            // Every Guid in classesToInstall must be a package Identifier found there.
            Dictionary<Guid, HashSet<FeatureDependency>> dependencies = GetPackageDependencyMap(controller);

            var remainingGuids = new HashSet<Guid>(classesToInstall);

            IList<Guid> result = BuildRemovalOrder(remainingGuids, dependencies);

            // We need to reverse the build removal order since it is supposed to be install.
            return result.Reverse();
        }

        /// <summary>
        /// Builds the removal order.
        /// </summary>
        /// <param name="remainingGuids">The remaining guids.</param>
        /// <param name="dependencies">The dependencies.</param>
        /// <returns>The order that the Guids should be removed.</returns>
        private static IList<Guid> BuildRemovalOrder(ICollection<Guid> remainingGuids, Dictionary<Guid, HashSet<FeatureDependency>> dependencies)
        {
            IList<Guid> removalOrder = new List<Guid>();

            // The loop runs until the collection is empty, and it empties the caller's collection
            // as it goes.
            while (remainingGuids.Count > 0)
            {
                // The set is changed inside the loop, so the loop breaks right after the removal
                // and starts a fresh pass. Each pass takes out exactly one Guid that no remaining
                // item depends on. For example, with A as the parent of B, B goes first and A
                // second.
                foreach (Guid guid in remainingGuids)
                {
                    if (!HasDependencies(guid, remainingGuids, dependencies))
                    {
                        removalOrder.Add(guid);
                        remainingGuids.Remove(guid);
                        break;
                    }
                }
            }

            return removalOrder;
        }

        /// <summary>
        /// Gets the instance deletion order.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="instanceIds">The instance Ids.</param>
        /// <param name="recursive">if set to <c>true</c> [recursive].</param>
        /// <returns>The order in which the instances should be deleted</returns>
        public static IList<Guid> GetInstanceDeletionOrder(IFrameworkController controller, ICollection<Guid> instanceIds, bool recursive)
        {
            Dictionary<Guid, HashSet<FeatureDependency>> dependencies = GetInstanceDependencyMap(controller);

            var allChildrenToRemove = new HashSet<Guid>();
            if (recursive)
            {
                foreach (Guid instanceId in instanceIds)
                {
                    foreach (Guid descendentId in GetDescendents(controller, instanceId))
                    {
                        allChildrenToRemove.Add(descendentId);
                    }
                }
            }

            var instancesToDelete = new HashSet<Guid>();
            foreach (Guid instanceId in instanceIds)
            {
                // This collects every instance that depends on the requested ones, directly or
                // transitively, including their children.
                AddInstanceDependencies(instanceId, instancesToDelete, dependencies);
            }

            // Descendants and requested instances removed in the same call are taken out of the
            // set. Only dependents outside the removal set block the deletion.
            instancesToDelete.ExceptWith(allChildrenToRemove);
            instancesToDelete.ExceptWith(instanceIds);

            if (instancesToDelete.Count > 0)
            {
                throw new FeatureInstanceDependenciesExistException(instancesToDelete);
            }

            // Descendants come first in the candidate list, but BuildRemovalOrder alone decides
            // the final order.
            var remaining = allChildrenToRemove.Concat(instanceIds).Distinct().ToList();
            IList<Guid> result = BuildRemovalOrder(remaining, dependencies);

            TraceChildRemovalOrder(controller, result);
            return result;
        }

        /// <summary>
        /// Gets the instance deletion order.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="instanceId">The instance Id.</param>
        /// <param name="recursive">if set to <c>true</c> [recursive].</param>
        /// <returns>The order in which the instances should be deleted</returns>
        public static IList<Guid> GetInstanceDeletionOrder(IFrameworkController controller, Guid instanceId, bool recursive)
        {
            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }

            if (Guid.Empty.Equals(instanceId))
            {
                throw new ArgumentOutOfRangeException("instanceId");
            }
            
            // Without recursion any child is an error, so the list of descendants stays empty on
            // the path that continues.
            IList<Guid> allChildrenToRemove = GetDescendents(controller, instanceId);

            if (!recursive && allChildrenToRemove.Count > 0)
            {
                throw new FeatureInstanceHasChildrenException(instanceId);
            }

            Dictionary<Guid, HashSet<FeatureDependency>> dependencies = GetInstanceDependencyMap(controller);

            var instancesToDelete = new HashSet<Guid>();
            // Even with recursion, this throws if any dependent lies outside this instance's
            // subtree.
            AddInstanceDependencies(instanceId, instancesToDelete, dependencies);

            instancesToDelete.ExceptWith(allChildrenToRemove);

            if (instancesToDelete.Count > 0)
            {
                throw new FeatureInstanceDependenciesExistException(instancesToDelete);
            }

            // The instance itself is added last, after all of its descendants, so it is never
            // removed before anything below it.
            IList<Guid> result = BuildRemovalOrder(allChildrenToRemove, dependencies);

            TraceChildRemovalOrder(controller, result);

            // The instance goes after the trace, so the logged order lists only the sub instances.
            result.Add(instanceId);
            return result;
        }

        /// <summary>
        /// Determines whether the specified Guid has any dependencies.
        /// </summary>
        /// <param name="guid">The Guid.</param>
        /// <param name="remainingGuids">The remaining guids.</param>
        /// <param name="dependencies">The dependencies.</param>
        /// <returns>
        /// True if the Guid has dependencies.
        /// </returns>
        private static bool HasDependencies(Guid guid, ICollection<Guid> remainingGuids, IDictionary<Guid, HashSet<FeatureDependency>> dependencies)
        {
            // A key's set lists the items that depend on it, so this is true while any of its
            // dependents is still waiting to be removed. Every Guid passed in must be a key in the
            // map, or the lookup throws.
            return dependencies[guid].Any(dependent => remainingGuids.Contains(dependent.DependentId));
        }

        /// <summary>
        /// Gets a mapping of Instance Ids to a list of their dependencies
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <returns>A dictionary with Instance Ids as keys, and each value being an array of dependencies.</returns>
        private static Dictionary<Guid, HashSet<FeatureDependency>> GetInstanceDependencyMap(IFrameworkController controller)
        {
            // Every instance starts with an empty set, so each instance has a key even when
            // nothing depends on it.
            Dictionary<Guid, HashSet<FeatureDependency>> result =
                controller.FeatureInstances.ToDictionary(fi => fi.Id, fi => new HashSet<FeatureDependency>());

            foreach (IFeatureInstance fi in controller.FeatureInstances)
            {
                // An empty ParentInstance marks a root instance, which has no parent link to
                // record.
                if (!Guid.Empty.Equals(fi.ParentInstance))
                {
                    if (!result.ContainsKey(fi.ParentInstance))
                    {
                        // The warning is written before the indexer runs, so the trace shows which
                        // parent id could not be found.
                        System.Diagnostics.Trace.WriteLine(
                            String.Format(CultureInfo.CurrentCulture, "WARNING: The parent of Feature {0} with Id {1} does not exist in FeatureInstances", fi.Id, fi.ParentInstance));
                    }
                    
                    // The parent is the key and the child is stored as its dependent, so the child
                    // has to be removed before the parent.
                    result[fi.ParentInstance].Add(new FeatureDependency { DependentId = fi.Id, IsDirect = true });
                }

                if (fi.AdditionalInstanceDependencies != null)
                {
                    foreach (FeatureDependency dependsOnId in fi.AdditionalInstanceDependencies)
                    {
                        if (!result.ContainsKey(dependsOnId.DependentId))
                        {
                            System.Diagnostics.Trace.WriteLine(
                            String.Format(CultureInfo.CurrentCulture, "WARNING: The dependency {0} does not exist in dependencies", dependsOnId.DependentId));
                        }
                        
                        // The link is stored the other way round: the instance that is depended
                        // upon is the key, and this instance becomes its dependent. Instance links
                        // are always marked direct here, whatever the source said.
                        result[dependsOnId.DependentId].Add(new FeatureDependency { DependentId = fi.Id, IsDirect = true });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets a mapping of Class Ids to a list of their dependencies
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <returns>A dictionary with Class Ids as keys, and each value being an array of dependencies.</returns>
        private static Dictionary<Guid, HashSet<FeatureDependency>> GetClassDependencyMap(IFrameworkController controller)
        {
            Dictionary<Guid, HashSet<FeatureDependency>> result =
                controller.FeatureClasses.ToDictionary(fc => fc.Type, fc => new HashSet<FeatureDependency>());

            foreach (FeatureClass fc in controller.FeatureClasses)
            {
                if (!Guid.Empty.Equals(fc.ParentType))
                {
                    // ParentType must be a registered class Type, or the indexer throws.
                    result[fc.ParentType].Add(new FeatureDependency {DependentId = fc.Type, IsDirect = true});
                }

                if (fc.ClassDependencies != null)
                {
                    foreach (FeatureDependency dependsOnId in fc.ClassDependencies)
                    {
                        // Unlike instance links, class links keep the IsDirect flag from the
                        // source dependency.
                        result[dependsOnId.DependentId].Add(new FeatureDependency { DependentId = fc.Type, IsDirect = dependsOnId.IsDirect });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the package infos.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <returns>The list of package infos</returns>
        private static IEnumerable<Framework.Install.ZipPackage.PackageInfo> GetPackageInfos(IFrameworkController controller)
        {
            DSRegistry registry = DSRegistry.GetRegistry();
            DSPath path = registry.Path;
            var info = new System.IO.DirectoryInfo(path.PackagesPath);

            // Only *.zip files in the packages folder are read. The list is built eagerly, so the
            // caller can go over it twice without reading the folder again.
            return info.GetFiles("*.zip").Select(zipFile => Framework.Install.ZipPackage.PackageInfo.BuildPackageInfo(zipFile, controller)).ToList();
        }

        /// <summary>
        /// Gets a mapping of package Ids to a list of their dependencies
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <returns>
        /// A dictionary with package Ids as keys, and each value being an array of dependencies.
        /// </returns>
        private static Dictionary<Guid, HashSet<FeatureDependency>> GetPackageDependencyMap(IFrameworkController controller)
        {
            var packageInfos = GetPackageInfos(controller);
            // Identifiers must be unique across the packages, because ToDictionary throws on a
            // duplicate key.
            Dictionary<Guid, HashSet<FeatureDependency>> result = packageInfos.ToDictionary(pkg => pkg.Identifier, _ => new HashSet<FeatureDependency>());

            foreach (var packageInfo in packageInfos)
            {
                var emptyGuid = Guid.Empty;
                if (!emptyGuid.Equals(packageInfo.ParentIdentifier))
                {
                    // A parent package must also be present in the folder, or the lookup throws.
                    result[packageInfo.ParentIdentifier].Add(new FeatureDependency { DependentId = packageInfo.Identifier, IsDirect = true });
                }

                if (packageInfo.Dependencies != null) 
                {
                    foreach (FeatureDependency dependency in packageInfo.Dependencies)
                    {
                        result[dependency.DependentId].Add(new FeatureDependency { DependentId = packageInfo.Identifier, IsDirect = dependency.IsDirect });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Traces the child removal order.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="allChildrenToRemove">All children to remove.</param>
        private static void TraceChildRemovalOrder(IFrameworkController controller, IEnumerable<Guid> allChildrenToRemove)
        {
            var sb = new StringBuilder();

            sb.AppendLine("Sub instance feature removal order:");
            foreach (Guid childId in allChildrenToRemove)
            {
                // Every id must resolve to an instance and a class, since no null check is made
                // before the name is read.
                IFeatureInstance child = controller.GetInstance(childId);
                FeatureClass childClass = controller.GetClass(child.ClassType);
                sb.AppendLine("Class Name " + childClass.Name + " Instance Id (" + childId + ")");
            }

            sb.AppendLine("Sub instance feature removal order ends.");

            TraceLine(sb.ToString());
        }

        /// <summary>
        /// Verifies the feature class for add.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="featureClass">The feature class.</param>
        public static void VerifyFeatureClassDependencies(IFrameworkController controller, FeatureClass featureClass)
        {
            if (featureClass == null)
            {
                throw new ArgumentNullException("featureClass");
            }

            if (controller == null)
            {
                throw new ArgumentNullException("controller");
            }
            
            TraceLine("VerifyFeatureClassForAdd: Checking the feature class dependencies");
            // A null ClassDependencies value is treated as an empty list by GetMissingClasses.
            IList<Guid> missingFeatureClasses = GetMissingClasses(controller, featureClass.ClassDependencies);
            if (missingFeatureClasses.Count > 0)
            {
                throw new ClassDependencyNotFoundException(featureClass.Type, missingFeatureClasses);
            }
            
            TraceLine("VerifyFeatureClassForAdd: The feature class dependencies exist");

        }

        /// <summary>
        /// Gets the missing classes.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="classDependencies">The class dependencies.</param>
        /// <returns>The classes that are missing.</returns>
        public static IList<Guid> GetMissingClasses(IFrameworkController controller, IEnumerable<FeatureDependency> classDependencies)
        {
            // A null dependency list gives an empty result. A class counts as missing when
            // GetClass returns null for its id.
            return (from dependent in (classDependencies ?? new List<FeatureDependency>()) where controller.GetClass(dependent.DependentId) == null select dependent.DependentId).ToList();
        }

        /// <summary>
        /// Gets the missing instance dependencies.
        /// </summary>
        /// <param name="featureClass">The feature class.</param>
        /// <param name="parent">The parent instance.</param>
        /// <returns>The missing instance dependencies that are required for setup.</returns>
        public static IList<Guid> GetMissingInstanceDependencies(FeatureClass featureClass, IFeatureInstance parent)
        {
            TraceLine("FeatureControllerBase::GetMissingInstanceDependencies: Checking for missing instance dependencies");

            if (featureClass == null)
            {
                throw new ArgumentNullException("featureClass");
            }

            IFrameworkController controller = featureClass.FrameworkController;

            if (controller == null)
            {
                throw new ArgumentNullException("featureClass.FrameworkController");
            }
           
            if (parent == null)
            {
                TraceLine("FeatureControllerBase::GetMissingInstanceDependencies: Is a root level feature");
                // A null parent is only allowed for a class with no ParentType. Otherwise this is
                // reported as a missing parent.
                if (featureClass.ParentType != Guid.Empty)
                {
                    throw new ArgumentNullException("parent");
                }

                // Root level classes may only have indirect dependencies, because a direct one
                // needs a shared root to look under.
                if (featureClass.ClassDependencies.Any(d => d.IsDirect))
                {
                    TraceLine("FeatureControllerBase::GetMissingInstanceDependencies: There were illegal direct dependencies in a root level feature");
                    throw new InvalidRootDependencyException {ClassName = featureClass.Name};
                }
            }
            
            // Direct dependencies are searched under the root of the parent's tree, not under the
            // parent itself.
            IFeatureInstance rootParentInstance = parent == null ? null : controller.GetInstance(parent.RootInstance);
            
            var missing = new List<Guid>();
            foreach (var fd in featureClass.ClassDependencies)
            {
                if (fd.IsDirect)
                {
                    TraceLine("FeatureControllerBase::GetMissingInstanceDependencies: Checking direct dependency on {0}", fd.DependentId);
                    
                    ReadOnlyCollection<IFeatureInstance> matchedInstances =
                        controller.GetDescendentInstancesOfClass(rootParentInstance, fd.DependentId);
                    if (matchedInstances.Count == 0)
                    {
                        TraceLine("FeatureControllerBase::GetMissingInstanceDependencies: Direct dependency for class {0} missing instance of class {1}",
                                  featureClass.Type, fd.DependentId);
                        missing.Add(fd.DependentId);
                    }
                }
                else
                {
                    TraceLine("FeatureControllerBase::GetMissingInstanceDependencies: Checking indirect dependency on {0}", fd.DependentId);
                    
                    ReadOnlyCollection<IFeatureInstance> matchedInstances =
                        controller.GetInstancesOfClass(fd.DependentId);
                    // An indirect dependency is missing when no instance of the class exists at
                    // all. When there is a root parent, it is also missing if every instance found
                    // shares that same root, since it has to come from a different tree.
                    bool missingIndirectDependency = matchedInstances.Count == 0 ||
                                                     ((rootParentInstance != null) &&
                                                      !matchedInstances.Any(
                                                          d => d.RootInstance != rootParentInstance.Id));

                    if (missingIndirectDependency)
                    {
                        TraceLine("FeatureControllerBase::GetMissingInstanceDependencies: Indirect dependency for class {0} missing instance of class {1}",
                                  featureClass.Type, fd.DependentId);
                        missing.Add(fd.DependentId);
                    }
                }
            }
            
            return missing;
        }

        /// <summary>
        /// Gets all the directly dependent classes.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="classId">The class identifier.</param>
        /// <returns>A list of feature classes that are directly dependent upon the class specified through classId.</returns>
        public static IList<FeatureClass> GetDirectClassDependents(IFrameworkController controller, Guid classId)
        {
            if (classId == Guid.Empty)
            {
                throw new ArgumentOutOfRangeException("classId");
            }
            
            // Both explicit class dependencies and child classes through ParentType count as
            // direct dependents.
            return controller.FeatureClasses.Where(featureClass => IsClassDirectlyDependentUpon(featureClass, classId)).ToList();
        }

        /// <summary>
        /// Determines whether this featureClass is directly dependent upon the class with the specified <paramref name="classId"/>.
        /// </summary>
        /// <param name="potentialDependent">The featureClass to check.</param>
        /// <param name="classId">The class identifier to check on.</param>
        /// <returns>
        ///   <c>true</c> if this featureClass is directly dependent upon the class with the specified <paramref name="classId"/>; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsClassDirectlyDependentUpon(FeatureClass potentialDependent, Guid classId)
        {
            // This matches on any dependency, direct or indirect, so the method name covers more
            // than the IsDirect flag.
            if (potentialDependent.ClassDependencies.Any(d => d.DependentId == classId))
            {
                return true;
            }

            return potentialDependent.ParentType.Equals(classId);
        }

        /// <summary>
        /// Gets all descendents of the specified feature instance.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="instanceId">The instance identifier.</param>
        /// <returns>A List</returns>
        private static IList<Guid> GetDescendents(IFrameworkController controller, Guid instanceId)
        {
            // GetDescendents and GetChildren reject the empty Guid, because it marks "no parent"
            // and would match every root.
            if (instanceId == Guid.Empty)
            {
                throw new ArgumentNullException("instanceId");
            }

            var descendents = new List<Guid>();
            foreach (var childId in GetChildren(controller, instanceId))
            {
                descendents.Add(childId);
                // The result is in depth first order, with each child followed by its own
                // descendants. It assumes that parent links never form a loop.
                descendents.AddRange(GetDescendents(controller, childId));
            }

            return descendents;
        }

        /// <summary>
        /// Gets the children.
        /// </summary>
        /// <param name="controller">The controller.</param>
        /// <param name="instanceId">The instance identifier.</param>
        /// <returns>A list of children.</returns>
        private static IList<Guid> GetChildren(IFrameworkController controller, Guid instanceId)
        {
            if (instanceId == Guid.Empty)
            {
                throw new ArgumentNullException("instanceId");
            }

            return
                controller.FeatureInstances.Where(
                    instance => instance.ParentInstance.Equals(instanceId)).Select(child => child.Id).
                    ToList();
        }

        /// <summary>
        /// Get a list of class dependencies based on the features class and its parent class.
        /// </summary>
        /// <param name="featureClass">The feature class to process.</param>
        /// <returns>The List of class dependencies.</returns>
        public static IList<FeatureDependency> GetDependencies(FeatureClass featureClass)
        {
            var dependencies = new List<FeatureDependency>();
            if (featureClass.ClassDependencies != null)
            {
                // The list is copied, so adding the parent entry below does not change
                // featureClass.ClassDependencies.
                dependencies = new List<FeatureDependency>(featureClass.ClassDependencies);
            }

            if (!featureClass.ParentType.Equals(Guid.Empty))
            {
                // The parent is always added as a direct dependency, after the explicit ones.
                dependencies.Add(new FeatureDependency
                                     {
                                         DependentId = featureClass.ParentType,
                                         IsDirect = true
                                     });
            }

            return dependencies;
        }

        /// <summary>
        /// Get a list of instance dependencies based on the features instance and its parent instance.
        /// </summary>
        /// <param name="featureInstance">The feature instance to process.</param>
        /// <returns>The List of instance dependencies</returns>
        public static IList<FeatureDependency> GetDependencies(IFeatureInstance featureInstance)
        {
            var dependencies = new List<FeatureDependency>();
            if (featureInstance.AdditionalInstanceDependencies != null)
            {
                // The list is copied, so the instance's own collection is not changed.
                dependencies = new List<FeatureDependency>(featureInstance.AdditionalInstanceDependencies);
            }

            if (!featureInstance.ParentInstance.Equals(Guid.Empty))
            {
                dependencies.Add(new FeatureDependency
                                     {
                                         DependentId = featureInstance.ParentInstance,
                                         IsDirect = true
                                     });
            }

            return dependencies;
        }

        /// <summary>
        /// Adds the instance dependencies.
        /// </summary>
        /// <param name="current">The current instance identifier.</param>
        /// <param name="knownDependencies">The known dependencies.</param>
        /// <param name="directDependencies">The direct dependencies.</param>
        private static void AddInstanceDependencies(Guid current, HashSet<Guid> knownDependencies, IDictionary<Guid, HashSet<FeatureDependency>> directDependencies)
        {
            // current must be a key in the map, so every id reached must be a known instance.
            foreach (FeatureDependency dependencyId in directDependencies[current])
            {
                FeatureDependency dependent = dependencyId;
                // Each id is recorded before the recursive call, so an id reached along several
                // paths is expanded only once.
                if (!knownDependencies.Any(dep => dep == dependent.DependentId))
                {
                    knownDependencies.Add(dependencyId.DependentId);
                    AddInstanceDependencies(dependencyId.DependentId, knownDependencies, directDependencies);
                }
            }
        }

        /// <summary>
        /// Builds the additional instance dependencies.
        /// </summary>
        /// <param name="instance">The instance.</param>
        /// <exception cref="System.ArgumentNullException">When the instance is null.</exception>
        public static void BuildAdditionalInstanceDependencies(IFeatureInstance instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            IFrameworkController controller = instance.FrameworkController;

            if (controller == null)
            {
                throw new ArgumentNullException("instance.FrameworkController");
            }

            // Wipe out any existing dependency settings that were set
            instance.AdditionalInstanceDependencies.Clear();

            // The root instance anchors the search: direct dependencies are looked for inside its
            // tree, and indirect ones outside it.
            Guid rootParentInstanceId = instance.RootInstance;

            IFeatureInstance rootInstance = controller.GetInstance(rootParentInstanceId);

            TraceLine("FeatureInstanceBase::BuildAdditionalInstanceDependencies: Root instance for {0} is {1}", instance.Id, rootParentInstanceId);

            // Find matching class
            FeatureClass featureClass = controller.GetClass(instance.ClassType);

            // This assumes ClassDependencies is not null; GetMissingInstanceDependencies applies
            // the same rules for checking before setup.
            foreach (FeatureDependency fd in featureClass.ClassDependencies)
            {
                IFeatureInstance instanceToAdd;
                if (fd.IsDirect)
                {
                    // When several instances match, the first one returned is used.
                    instanceToAdd = controller.GetDescendentInstancesOfClass(rootInstance, fd.DependentId).FirstOrDefault();
                    if (instanceToAdd == null)
                    {
                        TraceLine("FeatureInstanceBase::BuildAdditionalInstanceDependencies: Cannot build direct dependency for class {0}, missing instance of class {1}",
                                  instance.ClassType, fd.DependentId);
                        // The method stops at the first unmet dependency. Any links already added
                        // before it stay in AdditionalInstanceDependencies.
                        throw new FeatureInstanceDependencyNotFoundException(instance.ClassType, new List<Guid> {fd.DependentId});
                    }
                }
                else
                {
                    // An indirect dependency has to come from a different root tree than this
                    // instance, matching the check in GetMissingInstanceDependencies.
                    instanceToAdd = controller.GetInstancesOfClass(fd.DependentId).Where(d => d.RootInstance != rootParentInstanceId).FirstOrDefault();
                    if (instanceToAdd == null)
                    {
                        TraceLine("FeatureInstanceBase::BuildAdditionalInstanceDependencies: Cannot build indirect dependency for class {0}, missing instance of class {1}",
                                  instance.ClassType, fd.DependentId);
                        throw new FeatureInstanceDependencyNotFoundException(instance.ClassType, new List<Guid> { fd.DependentId });
                    }
                }

                TraceLine("FeatureInstanceBase:BuildAdditionalInstanceDependencies: Adding {0} dependency {1}", (fd.IsDirect ? "direct" : "indirect"), instanceToAdd.Id);


                // The flag is copied from the class dependency, so the stored instance link keeps
                // the direct or indirect kind.
                instance.AdditionalInstanceDependencies.Add(new FeatureDependency { DependentId = instanceToAdd.Id, IsDirect = fd.IsDirect });
            }
        }

        /// <summary>
        /// Traces the line.
        /// </summary>
        /// <param name="formatter">The formatter.</param>
        /// <param name="args">The args.</param>
        private static void TraceLine([System.ComponentModel.Localizable(false)] string formatter, params object[] args)
        {
            // args may be empty, in which case the formatter is still run through String.Format,
            // so literal braces in a message have to be escaped.
            System.Diagnostics.Trace.WriteLine(String.Format(CultureInfo.CurrentCulture, formatter, args));
        }
        #endregion
    }
}
