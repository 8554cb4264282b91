/*
 * Loads and saves a framework repository (properties, tenants, replicated folders, feature classes
 * and feature instances) kept in a single Framework.xml file in a configured directory. The
 * constructor fixes the file path. PopulateData then fills the inherited collections from
 * deserialized lists, registering classes before it builds instances, because building an instance
 * needs its class. Save checks the file's last write time against RepositoryLastWriteTime before
 * it rewrites the file through the overridable WriteDTO, which gives optimistic concurrency. Each
 * create or delete of a class or instance rewrites the whole file through Save.
 */
namespace Obrotro.DeliveryServices.Framework.FileBased.Abstractions
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using Obrotro.DeliveryServices.CoreUtilities;
    using Obrotro.DeliveryServices.Framework.Abstractions;
    using Obrotro.DeliveryServices.Framework.Feature;
    using Obrotro.DeliveryServices.Framework.Feature.Data;
    using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
    using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
    using Obrotro.DeliveryServices.Framework.FileBased.DataObjects;
    using Obrotro.DeliveryServices.Framework.FileBased.Exceptions;
    using Obrotro.DeliveryServices.Framework.FileBased.Properties;
    using Obrotro.DeliveryServices.Framework.Install;
    using Obrotro.DeliveryServices.Framework.Interfaces;
    using Obrotro.DeliveryServices.Framework.Settings;
    using Obrotro.DeliveryServices.Framework.Tenant;

    public class FileBasedFrameworkControllerBase : FrameworkControllerBase
    {
        public const string DirectoryPathKey = "DirectoryPath";

        public const string FrameworkRepositoryName = "Framework.xml";

        /// <summary>
        /// Requires registryData to hold DirectoryPathKey with a non-null string value. The three
        /// checks separate a missing dictionary or key, a null value and a value of another type,
        /// each with its own exception.
        /// </summary>
        protected FileBasedFrameworkControllerBase(IDictionary<string, object> registryData)
        {
            if (registryData == null || !registryData.ContainsKey(DirectoryPathKey))
            {
                throw new ArgumentNullException("registryData");
            }

            if (registryData[DirectoryPathKey] == null)
            {
                throw new ArgumentException("registryData[DirectoryPathKey]");
            }

            if (!(registryData[DirectoryPathKey] is string))
            {
                throw new ArgumentException(Resources.DirectoryPathParameterNameNotString);
            }

            var instanceFactoryRepositoryDir = (string)registryData[DirectoryPathKey];
            DSPath.EnsureDirectoryExists(instanceFactoryRepositoryDir);

            // The repository file always sits directly in the configured directory, for example
            // "Repo" gives "Repo" plus a separator plus "Framework.xml".
            RepositoryPath = Path.Combine(instanceFactoryRepositoryDir, FrameworkRepositoryName);
        }

        public string RepositoryPath { get; private set; }

        /// <summary>
        /// Was there an existing repository file?
        /// </summary>
        public bool RepositoryExisted { get; set; }

        /// <summary>
        /// Save compares this with the file's LastWriteTimeUtc, so it must hold a UTC time. Save
        /// also updates it after each successful write.
        /// </summary>
        public DateTime RepositoryLastWriteTime { get; set; }

        /// <summary>
        /// Replaces all loaded data with the given lists. Null or invalid entries are filtered out
        /// rather than rejected.
        /// </summary>
        public void PopulateData(List<FrameworkPropertyDTO> properties, List<FrameworkTenant> tenants, List<string> replicatedFolders, List<FeatureClass> classes, List<FeatureInstanceDTO> instances)
        {
            // Clearing first means a repeated call replaces the earlier data instead of merging
            // with it.
            Clear();

            if (properties != null)
            {
                // Properties that are null or have no name are dropped. Two properties with the
                // same name make ToDictionary throw ArgumentException.
                frameworkProperties.AddAll(properties.Where(PropertyDtoExists).ToDictionary(k => k.Name, v => v.Value));
            }

            if (tenants != null)
            {
                featureTenants.AddRange(tenants);
            }

            if (replicatedFolders != null)
            {
                // Only null or empty folder strings are removed. The folder is not checked on
                // disk.
                ReplicatedFolders.AddRange(replicatedFolders.Where(FolderExists));
            }

            // With no classes the method returns before the instance loop, so any given instances
            // are not loaded.
            if (classes == null)
            {
                return;
            }
            
            // Classes must be registered before the instance loop, because LoadInstance finds each
            // instance's class through GetClass.
            foreach (var curClass in classes.Where(FeatureClassExists))
            {
                featureClasses.Add(curClass.Type, curClass);
                curClass.FrameworkController = this;
            }

            // A null instances list is treated as empty, so the classes stay loaded.
            foreach (var curInstance in (instances ?? new List<FeatureInstanceDTO>()).Where(FeatureInstanceDtoExists))
            {
                // Data, ReadOnlyData and ParameterData are mapped separately. A null or empty
                // collection yields null from ExtractData.
                var instanceProperties = new InstanceProperties(
                    ExtractData(curInstance.Data),
                    ExtractReadOnlyData(curInstance.ReadOnlyData),
                    ExtractReadOnlyData(curInstance.ParameterData));

                var instance = LoadInstance(curInstance, instanceProperties, AdditionalDependencies(curInstance)); 

                // An override of LoadInstance may return null, and that instance is then left out
                // rather than failing the load.
                if (instance != null)
                {
                    featureInstances.Add(curInstance.Id, instance);
                    instance.FrameworkController = this;
                }
            }
        }

        /// <summary>
        /// LoadInstance is called by the Framework Controller when a Feature Instance is being 
        /// loaded from storage (e.g. a DTO).
        /// 
        /// The default implementation is to call the FeatureClass, which should create the Instance.
        /// 
        /// If, however, the file based framework controller has a special need for an Instance then
        /// an override of this method can be used, which must create the Feature Instance of the
        /// appropriate type.
        /// </summary>
        /// <param name="featureInstance"></param>
        /// <param name="properties"></param>
        /// <param name="additionalDependencies"></param>
        /// <returns>The instance loaded.</returns>
        protected virtual IFeatureInstance LoadInstance(FeatureInstanceDTO featureInstance, InstanceProperties properties, List<FeatureDependency> additionalDependencies)
        {
           FeatureClass classTypeForInstance = GetClass(featureInstance.ClassType);

            if (classTypeForInstance == null)
            {
                // Throwing here stops PopulateData partway, leaving the classes and any earlier
                // instances already loaded.
                throw new FeatureClassNotFoundException(featureInstance.ClassType);
            }

          IFeatureInstance instance = classTypeForInstance.ConstructInstance(featureInstance.Id, featureInstance.Parent, properties, featureInstance.Deployed, additionalDependencies);

            return instance;
        }

        /// <summary>
        /// The base writes nothing. Save hands over a stream it has just created or truncated, so
        /// the file's content comes entirely from an override.
        /// </summary>
        public virtual void WriteDTO(FileStream fileStream)
        {
        }

        public override void Save()
        {
            Trace.WriteLine("Attempting to Save the Framework Controller Data");

            var repositoryFileInfo = new FileInfo(RepositoryPath);

            // For example, data loaded when the file was last written at 10:00 UTC, and another
            // writer saving at 10:05, makes the file newer than the recorded time, so this save
            // throws instead of overwriting the other writer's changes.
            if (RepositoryExisted && (repositoryFileInfo.LastWriteTimeUtc > RepositoryLastWriteTime))
            {
                throw new StaleDataException( Resources.StaleFeatureData );
            }

            // FileMode.Create truncates an existing file, and FileShare.None keeps other handles
            // out while WriteDTO runs.
            using (var fs = new FileStream(RepositoryPath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                WriteDTO(fs);
            }

            ConfigurationLevel.SetModified();

            // Marking the repository as existing turns on the stale check for later saves.
            RepositoryExisted = true;
            // FileInfo caches its attributes, so without Refresh the pre-write time would be
            // stored and the next Save would see its own write as newer and throw
            // StaleDataException.
            repositoryFileInfo.Refresh();
            RepositoryLastWriteTime = repositoryFileInfo.LastWriteTimeUtc;     
            
            Trace.WriteLine("Framework Controller Data saved");
        }

        /// <summary>
        /// Every storage change, whichever object it concerns, is persisted by rewriting the whole
        /// repository. The argument itself is not used.
        /// </summary>
        protected override void DeleteFromStorage(IFeatureInstance toBeDeleted)
        {
            Save();
        }

        protected override void CreateInStorage(IFeatureInstance instance)
        {
            Save();
        }

        protected override void DeleteFromStorage(FeatureClass toBeDeleted)
        {
            Save();
        }

        protected override void CreateInStorage(FeatureClass featureClass)
        {
            Save();
        }

        private static bool FolderExists(string folder)
        {
            return !string.IsNullOrEmpty(folder);
        }

        private static bool PropertyDtoExists(FrameworkPropertyDTO property)
        {
            return property != null && !string.IsNullOrEmpty(property.Name);
        }

        private static bool FeatureInstanceDtoExists(FeatureInstanceDTO dto)
        {
            return dto != null;
        }

        private static bool FeatureClassExists(FeatureClass featureClass)
        {
            return featureClass != null;
        }

        private static bool InstanceDataDtoExists(FeatureInstanceDataDTO dataDto)
        {
            return dataDto != null && !string.IsNullOrEmpty(dataDto.Name);
        }

        /// <summary>
        /// Returns null rather than an empty dictionary when data is null or empty. Entries that
        /// are null or unnamed are skipped, and a repeated name makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        private static Dictionary<string, string> ExtractData(ICollection<FeatureInstanceDataDTO> data)
        {
            Dictionary<string, string> extractedData = null;

            if (data != null && data.Count > 0)
            {
                extractedData = new Dictionary<string, string>(data.Count);

                foreach (var curItem in data.Where(InstanceDataDtoExists))
                {
                    extractedData.Add(curItem.Name, curItem.Value);
                }
            }

            return extractedData;
        }

        private static ReadOnlyDictionary<string, string> ExtractReadOnlyData(ICollection<FeatureInstanceDataDTO> data)
        {
            // The wrapped value is whatever ExtractData returns, including null for an empty
            // collection.
            return new ReadOnlyDictionary<string, string>(ExtractData(data));
        }

        private static List<FeatureDependency> AdditionalDependencies(FeatureInstanceDTO featureInstance)
        {
            var additionalDependencies = new List<FeatureDependency>();
            if (featureInstance.AdditionalDependencies != null && featureInstance.AdditionalDependencies.Count > 0)
            {
               // Only DependentId and IsDirect are carried into the new FeatureDependency objects.
               // The result is an empty list, never null, when the DTO has none.
               additionalDependencies.AddRange(featureInstance.AdditionalDependencies.Select(dependency => new FeatureDependency { DependentId = dependency.DependentId, IsDirect = dependency.IsDirect }));
            }

            return additionalDependencies;
        }
    }
}
