/*
 * Each public method applies one part of the primary's data, comparing it with local state read
 * through the framework controller that DSRegistry supplies. Two fields carry state between calls.
 * SynchroniseFeatures stores the primary's feature classes, which SynchroniseInstances hands to
 * the writer for new instances, so it must run first or an empty class list is passed.
 * SynchroniseGroups records stopped application pools, which StartApplicationPools starts and then
 * forgets. The feature and instance methods close the registry after reading and before calling
 * the writer. File methods first work out which files are new, stale or extra, and separate calls
 * then write or delete them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.ConfigurationReplication.Helpers;
using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.ServiceLocator;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;

namespace Obrotro.DeliveryServices.ConfigurationReplication.BL.Synchronisation
{
    /// <summary>
    /// Applies the configuration read from the primary server to this server: its framework
    /// properties, tenants, feature classes, instances and their groups, configuration files,
    /// instance and replicated folder files, and certificates. Feature classes and instances are
    /// installed through the replication PowerShell module, the rest through the local framework
    /// controller and file system.
    /// </summary>
    public class ConfigurationSync : IConfigurationSync
    {
        /// <summary>
        /// This instance data key holds the full path of the instance's configuration file and is
        /// read by GetConfigLocation.
        /// </summary>
        private const string ConfigLocationKey = "ConfigLocation";

        /// <summary>
        /// This data key on the root instance names the folder its files are deployed to and is
        /// read by GetDeployFolder.
        /// </summary>
        private const string DeployFolderKey = "DeployFolder";

        private static readonly Tracer Tracer = ConfigurationReplicationTracer.Tracer;

        private readonly IConfigurationWriterBL configurationWriter;

        /// <summary>
        /// Holds the names of pools the primary's data marks as stopped, each name once. The list
        /// persists across SynchroniseGroups calls until StartApplicationPools runs.
        /// </summary>
        private readonly List<string> stoppedApplicationPools = new List<string>();

        /// <summary>
        /// Holds the primary's classes from the last SynchroniseFeatures call. It is an empty set
        /// until that call.
        /// </summary>
        private FeatureClassesInfo primaryFeatureClasses = new FeatureClassesInfo();

        public ConfigurationSync()
            : this(new ConfigurationWriterBL())
        {
        }

        public ConfigurationSync(IConfigurationWriterBL configurationWriter)
        {
            this.configurationWriter = configurationWriter;
        }

        /// <summary>
        /// Looked up through DSRegistry on every access rather than cached in a field.
        /// </summary>
        private static IFrameworkController FrameworkController
        {
            get { return DSRegistry.GetRegistry().FrameworkController; }
        }

        /// <summary>
        /// Every property is copied as given. Only replicated folders the controller does not
        /// already list are added, and local folders absent on the primary are left alone. Save
        /// runs once after all changes.
        /// </summary>
        public void SynchroniseFrameworkProperties(FrameworkLevelProperties frameworkProperties)
        {
            var controller = FrameworkController;
            foreach (var property in frameworkProperties.Properties)
            {
                controller.SetFrameworkProperty(property.Key, property.Value);
            }

            foreach (var folder in frameworkProperties.ReplicationFolders.Where(folder => !controller.ReplicatedFolderNames.Contains(folder.Name)))
            {
                controller.SetReplicatedFolder(folder.Name);
            }

            controller.Save();
        }

        public void SynchroniseTenants(FrameworkTenantsInfo tenants)
        {
            if (tenants == null)
            {
                throw new ArgumentNullException("tenants");
            }

            var controller = FrameworkController;
            foreach (var tenant in tenants)
            {
                // A tenant is added only when no local tenant has its id, so an existing tenant
                // keeps its local name.
                if (controller.Tenants.All(local => local.Id != tenant.Id))
                {
                    Tracer.WriteVerbose("ConfigurationSync::SynchroniseTenants: Adding tenant {0} ({1})", tenant.Name, tenant.Id);
                    controller.AddTenant(tenant.Id, tenant.Name);
                }

                // Ownership is requested for every certificate of every tenant, whether the tenant
                // is new or already existed.
                foreach (var certificate in tenant.Certificates)
                {
                    controller.AddTenantCertificateOwnership(tenant.Id, certificate.Thumbprint);
                }
            }

            controller.Save();
        }

        public int SynchroniseFeatures(FeatureClassesInfo classes)
        {
            if (classes == null)
            {
                throw new ArgumentNullException("classes");
            }

            // Stored before any comparison, so SynchroniseInstances sees the full class list even
            // when nothing needs installing.
            primaryFeatureClasses = classes;
            var installed = FrameworkController.FeatureClasses.Select(featureClass => featureClass.Type).ToList();
            // Classes are compared by type. For example, primary types A, B and C with only A
            // installed locally gives the packages of B and C, and 2 is returned. Classes
            // installed only locally are not removed.
            var packages = classes.Where(featureClass => !installed.Contains(featureClass.Type)).Select(featureClass => featureClass.PackageFilename).ToArray();
            DSRegistry.Close();

            if (packages.Length > 0)
            {
                Tracer.WriteVerbose("ConfigurationSync::SynchroniseFeatures: Installing {0} feature classes", packages.Length);
                configurationWriter.InstallFeatureClasses(packages);
            }

            return packages.Length;
        }

        public List<Guid> SynchroniseInstances(FeatureInstancesInfo instances)
        {
            if (instances == null)
            {
                throw new ArgumentNullException("instances");
            }

            var local = FrameworkController.FeatureInstances.Select(instance => instance.Id).ToList();
            DSRegistry.Close();

            // Instances that the primary no longer has are removed, children first; the others are
            // created in the primary's order (parents before children), or given the primary's data.
            var primaryIds = instances.Select(instance => instance.Id).ToList();
            // For example, local ids P, C1 and C2 against primary id P remove C2 first, then C1.
            var toRemove = local.Where(id => !primaryIds.Contains(id)).Reverse().ToArray();
            if (toRemove.Length > 0)
            {
                configurationWriter.RemoveFeatureInstances(toRemove);
            }

            var toCreate = instances.Where(instance => !local.Contains(instance.Id)).ToList();
            if (toCreate.Count > 0)
            {
                configurationWriter.AddFeatureInstances(toCreate, primaryFeatureClasses);
            }

            // Instances already present locally get only their data updated from the primary.
            var toUpdate = instances.Where(instance => local.Contains(instance.Id)).ToList();
            if (toUpdate.Count > 0)
            {
                configurationWriter.UpdateFeatureInstancesData(toUpdate);
            }

            // Only newly created ids are returned, in the primary's order. An empty list means
            // nothing was created.
            return toCreate.Select(instance => instance.Id).ToList();
        }

        public void SynchroniseGroups(FeatureClassesInfo classes)
        {
            var accountManager = new AccountManager(IisManagerFactory.Create());
            // Every directory group of every class given is visited. Each application pool is
            // synchronised under its group's name before the group's user accounts are
            // synchronised against those pools.
            foreach (var group in classes.SelectMany(featureClass => featureClass.DirectoryGroups))
            {
                foreach (var appPool in group.AppPools)
                {
                    accountManager.SynchroniseApplicationPools(group.Name, appPool);
                    // A stopped pool is recorded only once, so StartApplicationPools starts each
                    // pool at most once per batch.
                    if (appPool.IsStopped && !stoppedApplicationPools.Contains(appPool.Name))
                    {
                        stoppedApplicationPools.Add(appPool.Name);
                    }
                }

                accountManager.SynchroniseUserAccounts(group.Name, group.UserAccounts, group.AppPools);
            }
        }

        public void StartApplicationPools()
        {
            // No IIS manager is created when no pool was recorded as stopped.
            if (stoppedApplicationPools.Count == 0)
            {
                return;
            }

            var accountManager = new AccountManager(IisManagerFactory.Create());
            stoppedApplicationPools.ForEach(accountManager.StartApplicationPool);
            // Cleared after starting so a later call does not start the same pools again. If a
            // start throws, the whole list is kept, including pools already started.
            stoppedApplicationPools.Clear();
        }

        public void SynchroniseConfigurationFiles(Guid instanceId, string configFile)
        {
            // The target path comes from the local instance's ConfigLocation data. An unknown
            // instance, or one without that key, throws ArgumentOutOfRangeException. The folder is
            // created first, and the file is overwritten with the text as given.
            var fileName = GetConfigLocation(instanceId);
            if (fileName == null)
            {
                throw new ArgumentOutOfRangeException("instanceId");
            }

            Tracer.WriteVerbose("ConfigurationSync::SynchroniseConfigurationFiles: Writing {0}", fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.WriteAllText(fileName, configFile);
        }

        public string GetLocalConfigurationFileHash(Guid instanceId)
        {
            var fileName = GetConfigLocation(instanceId);
            // An empty string stands for an unknown instance or a missing file. It never equals a
            // real digest, whose hex form is never empty.
            if (fileName == null || !File.Exists(fileName))
            {
                return string.Empty;
            }

            // The same digest of the same text as the primary's ServerConfiguration computes.
            var digest = ServiceLocation.GetInstance<HashAlgorithm>();
            // The file is decoded as text and re-encoded as UTF-8 before hashing, so the digest
            // covers the text rather than the raw bytes. BitConverter gives upper-case hex pairs
            // joined by dashes, such as "0A-1B-...".
            return BitConverter.ToString(digest.ComputeHash(new UTF8Encoding().GetBytes(File.ReadAllText(fileName))));
        }

        public void SynchroniseCertificates(CertificatesInfo certificatesInfo)
        {
            // Returns before opening any store when the argument is null or holds no certificates.
            if (certificatesInfo == null || certificatesInfo.Certificates.Count == 0)
            {
                return;
            }

            var store = new CertificateStoreBase();
            var crypto = new ClusterCrypto(new ConfigurationReaderBL(), store);
            foreach (var certificateInfo in certificatesInfo.Certificates)
            {
                // Each blob is decrypted and verified using the sender's host name before import.
                // Any exception here, or in the import and add that follow, stops the loop, and
                // certificates added earlier stay added.
                var exported = crypto.DecryptAndVerify(certificatesInfo.Hostname, certificateInfo.Certificate);
                // Imported without a password into the machine key set, with the private key
                // persisted and marked exportable.
                var certificate = new X509Certificate2(exported, (string)null, X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable);
                Tracer.WriteVerbose("ConfigurationSync::SynchroniseCertificates: Adding certificate {0}", certificate.Thumbprint);
                store.AddCertificate(certificate);
            }
        }

        public string DetermineInstanceFilesToSynchronise(FeatureInstanceInfo instance, ReplicationFileInfos newFiles, ReplicationFileInfos deletedFiles)
        {
            // Returns null and adds nothing when the primary sent no file data or no deploy
            // directory. Otherwise it returns the local folder the files were compared against.
            var remoteFiles = instance.ReplicatedFileData;
            if (remoteFiles == null || string.IsNullOrEmpty(remoteFiles.DeployDirectory))
            {
                return null;
            }

            // The files are laid out as on the primary, under this server's deploy folder of the
            // same root instance.
            var deployFolder = GetDeployFolder(instance.Id) ?? remoteFiles.DeployDirectory;
            // The deploy folder above falls back to the primary's own directory when the instance
            // is unknown locally or its root has no DeployFolder value. The template folder is the
            // first file name's leading folder, so "Templates\web\a.css" gives "Templates".
            var templateFolder = TemplateFolderOf(remoteFiles);
            foreach (var remoteFile in remoteFiles)
            {
                // A file is queued when its local copy is missing, differs in size, or has a last
                // write time earlier than the primary's.
                if (IsOutOfDate(ToLocalPath(remoteFile.Filename, templateFolder, deployFolder), remoteFile))
                {
                    newFiles.Add(remoteFile);
                }
            }

            // Finding extra files needs a template folder and an existing deploy folder. Only
            // folders holding a primary file are scanned, non-recursively. Any local file there
            // that matches no primary name exactly, case included, is listed for deletion.
            if (templateFolder != null && Directory.Exists(deployFolder))
            {
                var remoteNames = remoteFiles.Select(file => ToLocalPath(file.Filename, templateFolder, deployFolder)).ToList();
                var replicatedFolders = remoteNames.Select(name => Path.GetDirectoryName(name)).Distinct();
                foreach (var folder in replicatedFolders.Where(Directory.Exists))
                {
                    deletedFiles.AddRange(Directory.GetFiles(folder)
                        .Where(file => !remoteNames.Contains(file))
                        .Select(file => new ReplicationFileInfo { Filename = file }));
                }
            }

            return deployFolder;
        }

        /// <summary>
        /// Remote names here are already local full paths and are compared directly. Every file
        /// under the directory at any depth that matches no remote name, ignoring case, is listed
        /// for deletion. A missing directory lists nothing.
        /// </summary>
        public void DetermineAdhocDirectoryFilesToSynchronise(string directory, List<ReplicationFileInfo> remoteFiles, ReplicationFileInfos newFiles, ReplicationFileInfos deletedFiles)
        {
            foreach (var remoteFile in remoteFiles)
            {
                if (IsOutOfDate(remoteFile.Filename, remoteFile))
                {
                    newFiles.Add(remoteFile);
                }
            }

            if (Directory.Exists(directory))
            {
                var remoteNames = remoteFiles.Select(file => file.Filename).ToList();
                deletedFiles.AddRange(Directory.GetFiles(directory, "*.*", SearchOption.AllDirectories)
                    .Where(file => !remoteNames.Contains(file, StringComparer.OrdinalIgnoreCase))
                    .Select(file => new ReplicationFileInfo { Filename = file }));
            }
        }

        /// <summary>
        /// The template folder comes from the local feature class's template files, not from the
        /// file list. The file is then mapped into deployLocation and written.
        /// </summary>
        public void SynchroniseUpdatedInstanceFile(string deployLocation, ReplicationFileInfo updatedFile, Guid featureClassType)
        {
            var templateFolder = FrameworkController.GetClass(featureClassType).TemplateFiles.Name;
            WriteFile(ToLocalPath(updatedFile.Filename, templateFolder, deployLocation), updatedFile);
        }

        public void SynchroniseDeletedInstanceFiles(string deployLocation, ReplicationFileInfos deletedFiles, Guid featureClassType)
        {
            // Deletes each listed path that still exists. The paths are full local paths as
            // Directory.GetFiles returned them.
            deletedFiles.Where(file => File.Exists(file.Filename)).ToList().ForEach(file => File.Delete(file.Filename));
        }

        public void SynchroniseReplicatedFolderFile(ReplicationFileInfo fileData)
        {
            // The primary's file name is used unchanged as the local path.
            WriteFile(fileData.Filename, fileData);
        }

        public void SynchroniseDeletedReplicatedFolderFiles(ReplicationFileInfos deletedFiles)
        {
            deletedFiles.Where(file => File.Exists(file.Filename)).ToList().ForEach(file => File.Delete(file.Filename));
        }

        /// <summary>
        /// Whether the local copy of a file is missing, of another size or older than the primary's.
        /// </summary>
        private static bool IsOutOfDate(string localPath, ReplicationFileInfo remoteFile)
        {
            var localFile = new FileInfo(localPath);
            // The primary's time is compared directly with the local last write time, so WriteFile
            // sets that time after writing. Without it, a fresh copy would carry its own write
            // time and not match the primary's time on the next comparison.
            return !localFile.Exists || localFile.Length != remoteFile.FileSize || localFile.LastWriteTime < remoteFile.LastModified;
        }

        private static void WriteFile(string fileName, ReplicationFileInfo fileData)
        {
            Tracer.WriteVerbose("ConfigurationSync::WriteFile: Writing {0}", fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(fileName));
            File.WriteAllBytes(fileName, fileData.FileData);
            File.SetLastWriteTime(fileName, fileData.LastModified);
        }

        /// <summary>
        /// The primary names an instance file by its path in the class's template folder (the
        /// first part of the name); locally it lives in the instance's deploy folder.
        /// </summary>
        private static string ToLocalPath(string templatePath, string templateFolder, string deployFolder)
        {
            // Strips the template folder prefix, ignoring case, then any leading separators, and
            // turns backslashes into this platform's separator. For example, "Templates\web\a.css"
            // with folder "Templates" and deploy folder "C:\deploy" gives "C:\deploy\web\a.css".
            var relative = templateFolder != null && templatePath.StartsWith(templateFolder, StringComparison.OrdinalIgnoreCase)
                               ? templatePath.Substring(templateFolder.Length)
                               : templatePath;
            return Path.Combine(deployFolder, relative.TrimStart('\\', '/').Replace('\\', Path.DirectorySeparatorChar));
        }

        private static string TemplateFolderOf(IEnumerable<ReplicationFileInfo> files)
        {
            var first = files.Select(file => file.Filename).FirstOrDefault();
            if (first == null)
            {
                return null;
            }

            var separator = first.IndexOfAny(new[] { '\\', '/' });
            // Requiring separator > 0 also rejects a name that starts with a separator, which
            // gives no template folder.
            return separator > 0 ? first.Substring(0, separator) : null;
        }

        private static string GetConfigLocation(Guid instanceId)
        {
            var instance = FrameworkController.GetInstance(instanceId);
            // Null when the instance is unknown locally or its data has no ConfigLocation entry.
            return instance != null && instance.Data.ContainsKey(ConfigLocationKey) ? instance.Data[ConfigLocationKey] : null;
        }

        private static string GetDeployFolder(Guid instanceId)
        {
            var controller = FrameworkController;
            var instance = controller.GetInstance(instanceId);
            if (instance == null)
            {
                return null;
            }

            // Child instances read their root's deploy folder. When no root is returned, the
            // instance's own data is used.
            var root = controller.GetRootParentInstance(instance) ?? instance;
            return root.Data.ContainsKey(DeployFolderKey) ? root.Data[DeployFolderKey] : null;
        }
    }
}
