/*
 * Turns framework properties, feature classes and feature instances into the list forms the
 * file-based data objects hold, then checks that those lists refer to each other consistently. The
 * three Get methods each build a new list, and return an empty one rather than null for null or
 * empty input. ValidateFeatures is the entry point for checking: it runs the class checks first,
 * then checks the instances against those classes, and wraps any failure from either in a
 * FeaturesDTOException. GetRootInstanceId serves the instance checks by finding the top of an
 * instance's Parent chain, which decides whether a dependency counts as direct or indirect.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Framework.Feature;
using System.Linq;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.FileBased.Exceptions;
using Obrotro.DeliveryServices.Framework.FileBased.Properties;

using Obrotro.DeliveryServices.Framework.FileBased.Helpers;

namespace Obrotro.DeliveryServices.Framework.FileBased.DataObjects
{
    /// <summary>
    /// This is a helper class for converting between Features and Feature DTOs.
    /// </summary>
    public class FrameworkDTOHelper
    {
        /// <summary>
        /// Converts the framework properties to Framework Property DTOs.
        /// </summary>
        /// <param name="properties">The properties to convert.</param>
        /// <returns>The converted properties as Framework Property DTOs.</returns>
        public static List<FrameworkPropertyDTO> GetFrameworkProperties(IDictionary<string, string> properties)
        {
            // Null and empty dictionaries both fall through to an empty list, so callers never
            // receive null.
            if (properties != null && properties.Count > 0)
            {
                // Capacity equals the dictionary count, and each key/value pair becomes one DTO,
                // in the dictionary's enumeration order.
                var list = new List<FrameworkPropertyDTO>(properties.Count);
                list.AddRange(properties.Select(property => new FrameworkPropertyDTO { Name = property.Key, Value = property.Value }));
                return list;
            }

            return new List<FrameworkPropertyDTO>();
        }

        /// <summary>
        /// Copies the Feature Classes.
        /// </summary>
        /// <param name="classes">The Feature Classes to convert.</param>
        /// <returns>The copied Feature Classes.</returns>
        public static List<FeatureClass> GetFeatureClasses(ICollection<FeatureClass> classes)
        {
            // As with properties, null or empty input gives an empty list rather than null.
            if (classes != null && classes.Count > 0)
            {
                var list = new List<FeatureClass>(classes.Count);
                // Each class is rebuilt member by member into a new FeatureClass, with each value
                // assigned as it stands; a member not listed in this initializer keeps whatever
                // the FeatureClass constructor gives it in the result.
                list.AddRange(classes.Select(featureClass => new FeatureClass
                    {
                        ActiveDirectoryGroups = featureClass.ActiveDirectoryGroups,
                        ClassDependencies = featureClass.ClassDependencies,
                        DescriptionKey = featureClass.DescriptionKey,
                        DirectoryPath = featureClass.DirectoryPath,
                        GacLibraries = featureClass.GacLibraries,
                        InstallUtilLibraries = featureClass.InstallUtilLibraries,
                        InstanceFactoryAssemblyPath = featureClass.InstanceFactoryAssemblyPath,
                        InstanceFactoryType = featureClass.InstanceFactoryType,
                        LocalisationPath = featureClass.LocalisationPath,
                        Multiplicity = featureClass.Multiplicity,
                        Name = featureClass.Name,
                        PackageFilename = featureClass.PackageFilename,
                        ParentType = featureClass.ParentType,
                        Properties = featureClass.Properties,
                        PowerShellAddCmdlet = featureClass.PowerShellAddCmdlet,
                        PowerShellSnapin = featureClass.PowerShellSnapin,
                        Version = featureClass.Version,
                        RegisterLibraries = featureClass.RegisterLibraries,
                        TemplateFiles = featureClass.TemplateFiles,
                        TitleKey = featureClass.TitleKey,
                        Type = featureClass.Type,
                        TransformationDefinitions = featureClass.TransformationDefinitions
                    }));

                return list;
            }

            return new List<FeatureClass>();
        }

        /// <summary>
        /// Converts the Feature Instances to Feature Instance DTOs.
        /// </summary>
        /// <param name="instances">The Feature Instances to convert.</param>
        /// <returns>The converted Features Instances as Feature Instance DTOs.</returns>
        public static List<FeatureInstanceDTO> GetFeatureInstances(ICollection<IFeatureInstance> instances)
        {
            // Null or empty input returns an empty list.
            if (instances != null && instances.Count > 0)
            {
                // Capacity is the input count, but null entries are skipped below, so the result
                // can be shorter: three instances with one null give a list of two.
                var list = new List<FeatureInstanceDTO>(instances.Count);
                foreach (IFeatureInstance instance in instances)
                {
                    if (instance != null)
                    {
                        List<FeatureInstanceDataDTO> data;

                        // Each of the three dictionaries is flattened into name/value DTOs the
                        // same way; a null dictionary becomes an empty list, so the DTO never
                        // carries a null data list.
                        if (instance.Data != null)
                        {
                            data = new List<FeatureInstanceDataDTO>(instance.Data.Count);
                            data.AddRange(instance.Data.Select(item => new FeatureInstanceDataDTO { Name = item.Key, Value = item.Value }));
                        }
                        else
                        {
                            data = new List<FeatureInstanceDataDTO>();
                        }

                        List<FeatureInstanceDataDTO> readOnlyData;
                        if (instance.ReadOnlyData != null)
                        {
                            readOnlyData = new List<FeatureInstanceDataDTO>(instance.ReadOnlyData.Count);
                            readOnlyData.AddRange(instance.ReadOnlyData.Select(item => new FeatureInstanceDataDTO { Name = item.Key, Value = item.Value }));
                        }
                        else
                        {
                            readOnlyData = new List<FeatureInstanceDataDTO>();
                        }

                        List<FeatureInstanceDataDTO> parameterData;
                        if (instance.ParameterData != null)
                        {
                            parameterData = new List<FeatureInstanceDataDTO>(instance.ParameterData.Count);
                            parameterData.AddRange(instance.ParameterData.Select(item => new FeatureInstanceDataDTO { Name = item.Key, Value = item.Value }));
                        }
                        else
                        {
                            parameterData = new List<FeatureInstanceDataDTO>();
                        }

                        // AdditionalDependencies is always a new list, filled from the instance's
                        // dependencies or left empty when they are null; ValidateFeatureInstances
                        // later enumerates it without a null check.
                        list.Add(new FeatureInstanceDTO
                        {
                            AdditionalDependencies = instance.AdditionalInstanceDependencies != null ? new List<FeatureDependency>(instance.AdditionalInstanceDependencies) : new List<FeatureDependency>(),
                            ClassType = instance.ClassType,
                            Data = data,
                            ReadOnlyData = readOnlyData,
                            ParameterData = parameterData,
                            Deployed = instance.IsDeployed,
                            Id = instance.Id,
                            Parent = instance.ParentInstance
                        });
                    }
                }

                return list;
            }

            return new List<FeatureInstanceDTO>();
        }

        /// <summary>
        /// Check that the Features all link up appropriately
        /// </summary>
        /// <param name="properties">Framework properties to check</param>
        /// <param name="classes">Feature Classes to check.</param>
        /// <param name="instances">Feature Instances to check.</param>
        public static void ValidateFeatures(List<FrameworkPropertyDTO> properties, List<FeatureClass> classes, List<FeatureInstanceDTO> instances)
        {
            // Every exception from either check, including the argument exceptions and the plain
            // Exception thrown for bad instances, is rethrown as one FeaturesDTOException carrying
            // the read-error resource, with the cause as inner exception.
            try
            {
                // When classes is null neither check runs, so the instances pass without being
                // validated.
                if (classes != null)
                {
                    // Classes are checked before instances because the instance check looks up
                    // each instance's ClassType in this list.
                    ValidateFeatureClasses(classes);
                    ValidateFeatureInstances(classes, instances);
                }
            }
            catch (Exception ex)
            {
                throw new FeaturesDTOException(Resources.FeatureDTOReadError, ex);
            }
        }

        /// <summary>
        /// Check that the Features classes all link up appropriately
        /// </summary>
        /// <param name="featureClasses">Feature Classes to check.</param>
        private static void ValidateFeatureClasses(List<FeatureClass> featureClasses)
        {
            if (featureClasses != null && featureClasses.Count > 0)
            {
                foreach (FeatureClass featureClass in featureClasses)
                {
                    // Classes are checked in list order and the first broken rule throws, so later
                    // classes are not examined.
                    if (featureClass.Type == Guid.Empty)
                    {
                        // The argument exceptions name the failing field, such as
                        // "FeatureClass.Type"; callers see them only as the inner exception of the
                        // wrapper built in ValidateFeatures.
                        throw new ArgumentOutOfRangeException("FeatureClass.Type");
                    }

                    if (string.IsNullOrEmpty(featureClass.Name))
                    {
                        throw new ArgumentNullException("FeatureClass.Name");
                    }

                    if (string.IsNullOrEmpty(featureClass.DirectoryPath))
                    {
                        throw new ArgumentNullException("FeatureClass.DirectoryPath");
                    }

                    if (string.IsNullOrEmpty(featureClass.InstanceFactoryType))
                    {
                        throw new ArgumentNullException("FeatureClass.InstanceFactoryType");
                    }

                    // A non-empty ParentType must match the Type of exactly one class in the list;
                    // zero matches, or a Type shared by two classes, both throw
                    // ParentNotFoundException.
                    if (featureClass.ParentType != Guid.Empty)
                    {
                        IEnumerable<FeatureClass> found = featureClasses.Where(testFeatureClass => testFeatureClass.Type == featureClass.ParentType);
                        if (found.Count() != 1)
                        {
                            throw new ParentNotFoundException { ParentId = featureClass.ParentType };
                        }
                    }

                    // Each class dependency needs a non-empty DependentId that matches exactly one
                    // class Type, so two classes sharing a Type also fail here.
                    foreach (FeatureDependency dependency in featureClass.ClassDependencies)
                    {
                        if (dependency.DependentId == Guid.Empty)
                        {
                            throw new ArgumentOutOfRangeException("Dependency.DependentId");
                        }

                        IEnumerable<FeatureClass> found = featureClasses.Where(fc => fc.Type == dependency.DependentId);
                        if (found.Count() != 1)
                        {
                            throw new ClassDependencyNotFoundException { FeatureGuid = dependency.DependentId };
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Check that the Features instances all link up appropriately
        /// </summary>
        /// <param name="featureClasses">Feature Classes to check.</param>
        /// <param name="featureInstances">Feature Instances to check.</param>
        private static void ValidateFeatureInstances(List<FeatureClass> featureClasses, List<FeatureInstanceDTO> featureInstances)
        {
            if (featureInstances != null && featureInstances.Count > 0)
            {
                foreach (FeatureInstanceDTO featureInstance in featureInstances)
                {
                    // Instances are checked in list order and the first broken rule throws.
                    if (featureInstance.Id == Guid.Empty)
                    {
                        throw new ArgumentOutOfRangeException("Id");
                    }

                    // FirstOrDefault only requires that some class has the instance's ClassType;
                    // unlike the class checks, a Type shared by several classes is accepted here.
                    FeatureClass featureClass = featureClasses.FirstOrDefault(fc => fc.Type == featureInstance.ClassType);
                    if (featureClass == null)
                    {
                        // Failures here use a plain Exception with a localised message built from
                        // the instance, rather than a typed exception.
                        throw new Exception(FileBasedControllerLocaliser.BadClassTypeInInstance(featureInstance));
                    }

                    // Only the existence of the direct parent is checked here; the parent's own
                    // parent is checked when the loop reaches that instance.
                    if (featureInstance.Parent != Guid.Empty)
                    {
                        FeatureInstanceDTO parentInstance = featureInstances.FirstOrDefault(fi => fi.Id == featureInstance.Parent);
                        if (parentInstance == null)
                        {
                            throw new Exception(FileBasedControllerLocaliser.MissingParentInInstance(featureInstance));
                        }
                    }

                    foreach (FeatureDependency localDependency in featureInstance.AdditionalDependencies)
                    {
                        if (localDependency.DependentId == Guid.Empty)
                        {
                            throw new ArgumentOutOfRangeException("Dependency.DependentId");
                        }

                        // A top-level instance is its own root. Guid.Empty means the chain broke
                        // or ran too long, and it is reported as a dependency failure; because
                        // ancestors later in the list have not yet had their parents checked, a
                        // missing grandparent can surface here rather than as a missing-parent
                        // error.
                        Guid rootParentInstanceId = GetRootInstanceId(featureInstances, featureInstance);
                        if (rootParentInstanceId == Guid.Empty)
                        {
                            throw new FeatureInstanceDependencyNotFoundException(featureInstance.ClassType, new List<Guid> { localDependency.DependentId });
                        }

                        IEnumerable<FeatureInstanceDTO> dependsFeatureInstances;

                        // A direct dependency must be an instance in the same tree as this one, an
                        // indirect one must sit in a different tree. Example: instance A under
                        // root R depends on D; if D's root is also R only IsDirect = true passes,
                        // and if D's root is S only IsDirect = false passes.
                        if (localDependency.IsDirect)
                        {
                            dependsFeatureInstances = featureInstances.Where(fi => fi.Id == localDependency.DependentId).Where(dfi => GetRootInstanceId(featureInstances, dfi) == rootParentInstanceId).ToList();
                        }
                        else
                        {
                            dependsFeatureInstances = featureInstances.Where(fi => fi.Id == localDependency.DependentId).Where(idfi => GetRootInstanceId(featureInstances, idfi) != rootParentInstanceId).ToList();
                        }

                        // Exactly one instance must qualify; no match, or two instances sharing
                        // the DependentId that both qualify, throws.
                        if (dependsFeatureInstances.Count() != 1)
                        {
                            throw new FeatureInstanceDependencyNotFoundException(featureInstance.ClassType, new List<Guid> { localDependency.DependentId });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Helper function for validation of a feature instances dependencies.
        /// </summary>
        /// <param name="featureInstances">The feature instances that contain the instance</param>
        /// <param name="featureInstance">The instance to find the root parent of</param>
        /// <returns>The Guid.Empty or the id of the root parent instance</returns>
        private static Guid GetRootInstanceId(List<FeatureInstanceDTO> featureInstances, FeatureInstanceDTO featureInstance)
        {
            // The walk is limited to one step per instance in the list, so a cycle in Parent
            // links, such as A→B→A, ends with Guid.Empty. Validation checks only that parents
            // exist, not that they form a tree.
            FeatureInstanceDTO currentInstance = featureInstance;
            int steps = 0;

            // A top-level instance has an empty Parent, so the loop is skipped and its own Id is
            // returned.
            while (currentInstance.Parent != Guid.Empty)
            {
                // Example: with four instances the walk may take four steps; a fifth step can only
                // happen if the chain revisits an instance, and Guid.Empty is returned.
                if (++steps > featureInstances.Count)
                {
                    return Guid.Empty;
                }

                Guid parentGuid = currentInstance.Parent;
                currentInstance = featureInstances.FirstOrDefault(fi => fi.Id == parentGuid);
                if (currentInstance == null)
                {
                    // A Parent that names no instance in the list also yields Guid.Empty, which
                    // callers treat as having no root.
                    return Guid.Empty;
                }
            }

            // Here currentInstance is the first ancestor, or the instance itself, whose Parent is
            // empty.
            return currentInstance.Id;
        }
    }
}
