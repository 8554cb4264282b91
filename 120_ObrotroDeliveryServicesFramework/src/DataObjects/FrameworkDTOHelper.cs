/*
 * Converts the framework's in-memory properties, classes and instances into serializable lists,
 * and checks deserialized lists for consistency before they are loaded. The Get methods always
 * return a list, empty for null or empty input, so callers never have to handle null.
 * ValidateFeatures checks each class's required fields and its parent and class-dependency
 * references. It then checks each instance's class, its parent and its additional dependencies.
 * For dependencies it uses GetRootInstanceId to compare which instance tree the two instances
 * belong to. Any failure during validation is rethrown as one FeaturesDTOException, with the first
 * problem found as its inner exception.
 */
namespace Obrotro.DeliveryServices.Framework.FileBased.DataObjects
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.FileBased.Exceptions;
    using Obrotro.DeliveryServices.Framework.FileBased.Helpers;
    using Obrotro.DeliveryServices.Framework.FileBased.Properties;

    public class FrameworkDTOHelper
    {
        // Generate Methods
        public static List<FrameworkPropertyDTO> GetFrameworkProperties(IDictionary<string, string> properties)
        {
            if (properties != null && properties.Count > 0)
            {
                var frameworkProperties = new List<FrameworkPropertyDTO>(properties.Count);

                frameworkProperties.AddRange(properties.Select(property => new FrameworkPropertyDTO { Name = property.Key, Value = property.Value }));

                return frameworkProperties;
            }

            return new List<FrameworkPropertyDTO>();
        }

        public static List<FeatureClass> GetFeatureClasses(ICollection<FeatureClass> classes)
        {
            if (classes != null && classes.Count > 0)
            {
                var featureClasses = new List<FeatureClass>(classes.Count);

                // The copy carries only the properties listed here. Anything else on the source
                // class, such as the FrameworkController that PopulateData sets, is not part of
                // the new object.
                featureClasses.AddRange(classes.Select(featureClass => new FeatureClass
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

                return featureClasses;
            }

            return new List<FeatureClass>();
        }

        public static List<FeatureInstanceDTO> GetFeatureInstances(ICollection<IFeatureInstance> instances)
        {
            if (instances != null && instances.Count > 0)
            {
                var featureInstances = new List<FeatureInstanceDTO>(instances.Count);

                foreach (var item in instances)
                {
                    // Null instances are skipped, so the result can be shorter than the input.
                    if (item != null)
                    {
                        List<FeatureInstanceDataDTO> data;
                        // A null Data, ReadOnlyData or ParameterData map becomes an empty list, so
                        // every produced DTO has three non-null lists.
                        if (item.Data != null)
                        {
                            data = new List<FeatureInstanceDataDTO>(item.Data.Count);
                            data.AddRange(item.Data.Select(dataItem => new FeatureInstanceDataDTO { Name = dataItem.Key, Value = dataItem.Value }));
                        }
                        else
                        {
                            data = new List<FeatureInstanceDataDTO>();
                        }

                        List<FeatureInstanceDataDTO> readOnlyData;
                        if (item.ReadOnlyData != null)
                        {
                            readOnlyData = new List<FeatureInstanceDataDTO>(item.ReadOnlyData.Count);
                            readOnlyData.AddRange(item.ReadOnlyData.Select(readOnlyItem => new FeatureInstanceDataDTO { Name = readOnlyItem.Key, Value = readOnlyItem.Value }));
                        }
                        else
                        {
                            readOnlyData = new List<FeatureInstanceDataDTO>();
                        }


                        List<FeatureInstanceDataDTO> parameterData;
                        if (item.ParameterData != null)
                        {
                            parameterData = new List<FeatureInstanceDataDTO>(item.ParameterData.Count);
                            parameterData.AddRange(item.ParameterData.Select(paramItem => new FeatureInstanceDataDTO { Name = paramItem.Key, Value = paramItem.Value }));
                        }
                        else
                        {
                            parameterData = new List<FeatureInstanceDataDTO>();
                        }                        
                        
                        // AdditionalDependencies is a new list holding the instance's dependency
                        // objects, or an empty list when there are none.
                        featureInstances.Add(new FeatureInstanceDTO
                                                 {
                                                     AdditionalDependencies = item.AdditionalInstanceDependencies != null ? new List<FeatureDependency>(item.AdditionalInstanceDependencies) : new List<FeatureDependency>(),
                                                     ClassType = item.ClassType,
                                                     Data = data,
                                                     ReadOnlyData = readOnlyData,
                                                     ParameterData = parameterData,
                                                     Deployed = item.IsDeployed,
                                                     Id = item.Id,
                                                     Parent = item.ParentInstance
                                                 });
                    }
                }

                return featureInstances;
            }

            return new List<FeatureInstanceDTO>();
        }

        // validation methods
        public static void ValidateFeatures(List<FrameworkPropertyDTO> properties, List<FeatureClass> classes, List<FeatureInstanceDTO> instances)
        {
            // Nothing is checked when classes is null, and instances are then not checked either.
            // The properties argument is not examined.
            try
            {
                if (classes != null)
                {
                    ValidateFeatureClasses(classes);
                    ValidateFeatureInstances(classes, instances);
                }
            }
            catch (Exception e)
            {
                // Every failure, whatever its type, comes out as FeaturesDTOException with the
                // original kept as the inner exception.
                throw new FeaturesDTOException(Resources.FeatureDTOReadError, e);
            }
        }

        private static void ValidateFeatureClasses(List<FeatureClass> featureClasses)
        {
            if (featureClasses != null && featureClasses.Count > 0)
            {
                foreach (FeatureClass curFeatureClass in featureClasses)
                {
                    // Each class needs a non-empty Type, a Name, a DirectoryPath and an
                    // InstanceFactoryType. The first missing field found throws.
                    if (curFeatureClass.Type == Guid.Empty)
                    {
                        throw new ArgumentOutOfRangeException("FeatureClass.Type");
                    }

                    if (string.IsNullOrEmpty(curFeatureClass.Name))
                    {
                        throw new ArgumentNullException("FeatureClass.Name");
                    }

                    if (string.IsNullOrEmpty(curFeatureClass.DirectoryPath))
                    {
                        throw new ArgumentNullException("FeatureClass.DirectoryPath");
                    }

                    if (string.IsNullOrEmpty(curFeatureClass.InstanceFactoryType))
                    {
                        throw new ArgumentNullException("FeatureClass.InstanceFactoryType");
                    }

                    if (curFeatureClass.ParentType != Guid.Empty)
                    {
                        var curFeatureClass1 = curFeatureClass;

                        var findParent = featureClasses.Where(testFeatureClass => testFeatureClass.Type == curFeatureClass1.ParentType);

                        // The parent must match exactly one class in the same list, so a missing
                        // parent or two classes sharing the parent's Type both fail.
                        if (findParent.Count() != 1)
                        {
                            throw new ParentNotFoundException { ParentId = curFeatureClass.ParentType };
                        }
                    }

                    // Each class dependency must name a non-empty Type that matches exactly one
                    // class in the list, using the same rule as the parent check.
                    foreach (var dependency in curFeatureClass.ClassDependencies)
                    {
                        if (dependency.DependentId == Guid.Empty)
                        {
                            throw new ArgumentOutOfRangeException("Dependency.DependentId");
                        }

                        var featureClassDependency = dependency;
                        var findDependenctFeatureClass = featureClasses.Where(fc => fc.Type == featureClassDependency.DependentId);
                        if (findDependenctFeatureClass.Count() != 1)
                        {
                            throw new ClassDependencyNotFoundException { FeatureGuid = dependency.DependentId };
                        }
                    }
                }
            }
        }

        private static void ValidateFeatureInstances(List<FeatureClass> featureClasses, List<FeatureInstanceDTO> featureInstances)
        {
            if (featureInstances != null && featureInstances.Count > 0)
            {
                foreach (var curFeatureInstance in featureInstances)
                {
                    // Each instance needs a non-empty Id and a ClassType found among the validated
                    // classes. FirstOrDefault takes the first class with that Type.
                    if (curFeatureInstance.Id == Guid.Empty)
                    {
                        throw new ArgumentOutOfRangeException("Id");
                    }

                    var featureInstance1 = curFeatureInstance;
                    FeatureClass featureClass = featureClasses.FirstOrDefault(fc => fc.Type == featureInstance1.ClassType);
                    if (featureClass == null)
                    {
                        throw new Exception(FileBasedControllerLocaliser.BadClassTypeInInstance(curFeatureInstance));
                    }

                    // Only the immediate parent is checked here. The rest of the chain is only
                    // walked when the instance has additional dependencies.
                    if (curFeatureInstance.Parent != Guid.Empty)
                    {
                        FeatureInstanceDTO parent = featureInstances.FirstOrDefault(fi => fi.Id == featureInstance1.Parent);
                        if (parent == null)
                        {
                            throw new Exception(FileBasedControllerLocaliser.MissingParentInInstance(curFeatureInstance));
                        }
                    }


                    foreach (var dependency in curFeatureInstance.AdditionalDependencies)
                    {
                        var curLocalDependency = dependency;
                        if (dependency.DependentId == Guid.Empty)
                        {
                            throw new ArgumentOutOfRangeException("Dependency.DependentId");
                        }

                        // See if this additional dependency exists.
                        var rootParentInstanceId = GetRootInstanceId(featureInstances, curFeatureInstance);
                        // The dependent instance's tree is compared with this instance's tree, so
                        // an instance whose chain of parents is broken or looping cannot have
                        // additional dependencies.
                        if (rootParentInstanceId == Guid.Empty)
                        {
                            throw new FeatureInstanceDependencyNotFoundException(curFeatureInstance.ClassType, new List<Guid> {dependency.DependentId});
                        }

                        System.Collections.Generic.List<FeatureInstanceDTO> findDependenctFeatureInstances;

                        // A direct dependency must point at an instance in the same tree, and an
                        // indirect one at an instance in a different tree. For example, A under
                        // root R1 depending directly on B passes only if B's root is also R1.
                        // Depending indirectly on C passes only if C's root is not R1.
                        if (dependency.IsDirect)
                        {
                            findDependenctFeatureInstances = featureInstances.Where(fi => fi.Id == curLocalDependency.DependentId)
                                .Where((dfi) => GetRootInstanceId(featureInstances, dfi) == rootParentInstanceId).ToList();
                        }
                        else
                        {
                            findDependenctFeatureInstances = featureInstances.Where(fi => fi.Id == curLocalDependency.DependentId)
                                .Where((idfi) => GetRootInstanceId(featureInstances, idfi) != rootParentInstanceId).ToList();
                        }

                        // Exactly one instance must match. No instance with that Id, an instance
                        // in the wrong tree, or two instances sharing the Id in the required tree
                        // all throw.
                        if (findDependenctFeatureInstances.Count() != 1)
                        {
                            throw new FeatureInstanceDependencyNotFoundException(curFeatureInstance.ClassType, new List<Guid> {dependency.DependentId});
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the root instance id for the value passed in.
        /// Returns Guid.empty if no root is found.
        /// </summary>
        /// <param name="featureInstances"></param>
        /// <param name="featureInstance"></param>
        /// <returns></returns>
        private static Guid GetRootInstanceId(List<FeatureInstanceDTO> featureInstances, FeatureInstanceDTO featureInstance)
        {
            // For example, C with parent B, B with parent A, and A with no parent returns A's Id
            // after two steps. An instance without a parent returns its own Id.
            var fi = featureInstance;
            var steps = 0;

            // Walks up the Parent links to the top, at most one step per instance in the list,
            // so a cycle in the links ends with Guid.Empty.
            while (fi.Parent != Guid.Empty)
            {
                // With three instances in the list the limit is three steps. For example, A and B
                // as each other's parent, with two instances, go past the limit on the third step
                // and return Guid.Empty.
                if (++steps > featureInstances.Count)
                {
                    return Guid.Empty;
                }

                var parentGuid = fi.Parent;
                fi = featureInstances.FirstOrDefault(dr => dr.Id == parentGuid);
                // A parent Id that matches no instance in the list also returns Guid.Empty, the
                // same result as a cycle.
                if (fi == null)
                {
                    return Guid.Empty;
                }
            }

            return fi.Id;
        }
    }
}
