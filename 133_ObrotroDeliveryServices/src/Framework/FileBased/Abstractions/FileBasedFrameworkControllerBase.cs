using System;
using System.Collections.Generic;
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
using Obrotro.DeliveryServices.Framework.Settings;
using Obrotro.DeliveryServices.Framework.Tenant;
using FeatureDependency = Obrotro.DeliveryServices.Framework.Feature.FeatureDependency;

namespace Obrotro.DeliveryServices.Framework.FileBased.Abstractions
{
    /// <summary>
    /// Contains methods that are not specific to a particular XML format of the Framework configuration.
    /// </summary>
    public class FileBasedFrameworkControllerBase : FrameworkControllerBase
    {
        public const string DirectoryPathKey = "DirectoryPath";
        public const string FrameworkRepositoryName = "Framework.xml";

        private string repositoryPath;
        private bool repositoryExisted;
        private DateTime repositoryLastWriteTime;

        /// <summary/>
        /// <param name="registryData">
        /// Expected to contain an entry with <see cref="DirectoryPathKey"/> -> [path to the Framework
        /// configuration file].
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// If <paramref name="registryData"/> is null or does not contain the key <see cref="DirectoryPathKey"/>.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// If the value at the key <see cref="DirectoryPathKey"/> is null or is not a string.
        /// </exception>
        protected FileBasedFrameworkControllerBase(IDictionary<string, object> registryData)
        {
            // A missing key is reported as ArgumentNullException, just like a null dictionary.
            if (registryData == null || !registryData.ContainsKey(DirectoryPathKey))
            {
                throw new ArgumentNullException("registryData");
            }
            else if (registryData[DirectoryPathKey] == null)
            {
                throw new ArgumentException("registryData[DirectoryPathKey]");
            }
            else if (!(registryData[DirectoryPathKey] is string))
            {
                throw new ArgumentException(Resources.DirectoryPathParameterNameNotString);
            }
            else
            {
                string installDirectory = (string)registryData[DirectoryPathKey];

                DSPath.EnsureDirectoryExists(installDirectory);
                // The repository is a fixed file name inside the given directory, e.g. "C:\ds"
                // gives "C:\ds\Framework.xml".
                RepositoryPath = Path.Combine(installDirectory, FrameworkRepositoryName);
            }
        }

        /// <summary>
        ///  Path to the Framework repository in the file system.
        /// </summary>
        public string RepositoryPath
        {
            get { return repositoryPath; }
            private set { repositoryPath = value; }
        }

        /// <summary>
        /// Whether the backing file for persistance state was detected at creation time.
        /// </summary>
        public bool RepositoryExisted
        {
            get { return repositoryExisted; }
            set { repositoryExisted = value; }
        }

        /// <summary>
        /// The last time the backing file for persistance state was written.
        /// </summary>
        public DateTime RepositoryLastWriteTime
        {
            get { return repositoryLastWriteTime; }
            set { repositoryLastWriteTime = value; }
        }

        /// <summary>
        /// When a format specific version of this this class is
        /// constructed, this is called with the read-in state from a
        /// file of that type.
        /// </summary>
        public void PopulateData(List<FrameworkPropertyDTO> properties,
            List<FrameworkTenant> tenants,
            List<string> replicatedFolders,
            List<FeatureClass> classes,
            List<FeatureInstanceDTO> instances)
        {
            // Clearing first means repeated calls replace the loaded state instead of merging into
            // it.
            Clear();
            if (properties != null)
            {
                // Entries that are null or have an empty name are dropped. ToDictionary throws
                // ArgumentException if two names are the same.
                frameworkProperties.AddAll(properties
                        .Where(PropertyDtoExists)
                        .ToDictionary(k => k.Name, v => v.Value));
            }

            if (tenants != null)
            {
                featureTenants.AddRange(tenants);
            }

            if (replicatedFolders != null)
            {
                ReplicatedFolders.AddRange(replicatedFolders.Where(FolderExists));
            }

            // Instances are loaded only when classes were supplied, because LoadInstance resolves
            // each instance's class from featureClasses.
            if (classes == null)
            {
                return;
            }

            foreach (FeatureClass featureClass in classes.Where(FeatureClassExists))
            {
                // Add throws if two classes share the same Type.
                featureClasses.Add(featureClass.Type, featureClass);
                featureClass.FrameworkController = this;
            }

            if (instances == null)
            {
                return;
            }

            // Classes must be registered above before this loop. An instance whose class type is
            // unknown throws FeatureClassNotFoundException and stops the load.
            foreach (FeatureInstanceDTO featureInstance in instances.Where(FeatureInstanceDtoExists))
            {
                IFeatureInstance feature = LoadInstance(featureInstance,
                    new InstanceProperties(ExtractData(featureInstance.Data),
                        ExtractReadOnlyData(featureInstance.ReadOnlyData),
                        ExtractReadOnlyData(featureInstance.ParameterData)),
                    AdditionalDependencies(featureInstance));
                // An override of LoadInstance may return null to skip an instance without failing
                // the load.
                if (feature == null)
                {
                    continue;
                }

                // Add throws if two instances share the same Id.
                featureInstances.Add(featureInstance.Id, feature);
                feature.FrameworkController = this;
            }
        }

        /// <summary>
        /// Throws FeatureClassNotFoundException when the class type is not registered.
        /// </summary>
        protected virtual IFeatureInstance LoadInstance(FeatureInstanceDTO featureInstance, InstanceProperties properties, List<FeatureDependency> additionalDependencies)
        {
            FeatureClass featureClass = GetClass(featureInstance.ClassType);
            if (featureClass == null)
            {
                throw new FeatureClassNotFoundException(featureInstance.ClassType);
            }

            //Do not rebuild the dependencies for a loaded feature, as the underlying feature may be referring cyclically.
            IFeatureInstance feature = featureClass.ConstructInstance(featureInstance.Id, featureInstance.Parent, properties, featureInstance.Deployed, additionalDependencies);
            return feature;
        }

        /// <summary>
        /// Used to write the state of the class to a persistance file stream.
        /// </summary>
        ///
        /// <remarks>
        /// This should be overridden by a sub class otherwise nothing will be persisted.
        /// </remarks>
        ///
        /// <param name="fileStream">Open and writable file stream.</param>
        public virtual void WriteDTO(FileStream fileStream)
        { }

        /// <summary>
        /// Save to file, also records last written config in case some other process overwrite the file.
        /// </summary>
        public override void Save()
        {
            FileInfo repositoryInfo = new FileInfo(RepositoryPath);
            // Optimistic concurrency check: if the file was written after this controller last
            // saved it, another writer got there first. The stored time must be UTC because it is
            // compared with LastWriteTimeUtc. The check is skipped while RepositoryExisted is
            // false, so the first save overwrites any file unconditionally.
            if (RepositoryExisted && repositoryInfo.LastWriteTimeUtc > RepositoryLastWriteTime)
            {
                throw new StaleDataException(Resources.StaleFeatureData);
            }
            // FileMode.Create truncates any existing file. FileShare.None blocks other opens while
            // the whole state is rewritten.
            using (FileStream fileStream = new FileStream(RepositoryPath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                WriteDTO(fileStream);
            }

            ConfigurationLevel.SetModified();
            // From now on, every later Save runs the staleness check.
            RepositoryExisted = true;

            // FileInfo caches the attributes it read for the check above. Without Refresh, the old
            // write time would be stored, and the next Save would falsely report stale data.
            repositoryInfo.Refresh(); //Refresh the time
            RepositoryLastWriteTime = repositoryInfo.LastWriteTimeUtc;
        }
    
        #region " Save State to File System"

        /// <summary>
        /// Every create or delete rewrites the entire file, so it can also throw
        /// StaleDataException.
        /// </summary>
        protected override void DeleteFromStorage(IFeatureInstance toBeDeleted)
        { Save(); }

        protected override void CreateInStorage(IFeatureInstance instance)
        { Save(); }

        protected override void DeleteFromStorage(FeatureClass toBeDeleted)
        { Save(); }

        protected override void CreateInStorage(FeatureClass featureClass)
        { Save(); }

        #endregion

        #region " Helper Methods "
        private static bool FolderExists(string folder)
        {
            return !String.IsNullOrEmpty(folder);
        }

        private static bool PropertyDtoExists(FrameworkPropertyDTO property)
        {
            return (property != null) && !String.IsNullOrEmpty(property.Name);
        }

        private static bool FeatureInstanceDtoExists(FeatureInstanceDTO dto)
        {
            return (dto != null);
        }

        private static bool FeatureClassExists(FeatureClass featureClass)
        {
            return (featureClass != null);
        }

        private static bool InstanceDataDtoExists(FeatureInstanceDataDTO dataDto)
        {
            return (dataDto != null) && !String.IsNullOrEmpty(dataDto.Name);
        }

        private static Dictionary<string, string> ExtractData(ICollection<FeatureInstanceDataDTO> data)
        {
            Dictionary<string, string> extractedData = null;

            // Returns null, not an empty dictionary, when data is null or empty. Entries that are
            // null or have no name are skipped, and a duplicate name throws ArgumentException.
            if (data != null && data.Count > 0)
            {
                extractedData = new Dictionary<string, string>(data.Count);
                foreach (FeatureInstanceDataDTO featureInstanceDataDto in data.Where(InstanceDataDtoExists))
                {
                    extractedData.Add(featureInstanceDataDto.Name, featureInstanceDataDto.Value);
                }
            }

            return extractedData;
        }

        private static ReadOnlyDictionary<string, string> ExtractReadOnlyData(ICollection<FeatureInstanceDataDTO> data)
        {
            return new ReadOnlyDictionary<string, string>(ExtractData(data));
        }

        private static List<FeatureDependency> AdditionalDependencies(FeatureInstanceDTO featureInstance)
        {
            List<FeatureDependency> dependencies = new List<FeatureDependency>();
            // Always returns a list, empty when the DTO has none. Each dependency is copied into a
            // new FeatureDependency object.
            if (featureInstance.AdditionalDependencies != null && featureInstance.AdditionalDependencies.Count > 0)
            {
                dependencies.AddRange(featureInstance.AdditionalDependencies.Select(dependency => new FeatureDependency
                                                                                                      {
                                                                                                          DependentId =
                                                                                                              dependency.DependentId,
                                                                                                          IsDirect =
                                                                                                              dependency.IsDirect
                                                                                                      }));
            }
            return dependencies;
        }
        #endregion
    }
}
