using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.InstallController.Configuration;
using Obrotro.DeliveryServices.InstallController.Constants;
using Obrotro.DeliveryServices.InstallController.Utilities;
using Obrotro.DeliveryServices.Security.Certificates;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Web.IISInterfaces;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
using Microsoft.Deployment.WindowsInstaller;

namespace Obrotro.DeliveryServices.InstallController
{
    /// <summary>
    /// The configuration work of the installer's custom actions. Snapshots of the configured framework
    /// (see VersionData) are kept under the backup root, one folder per version: before a version is
    /// installed over a configured framework its configuration is kept as that version's snapshot, and
    /// after the install the newest snapshot that is not newer than the version is put back.
    /// </summary>
    public class ConfigurationController
    {
        private readonly string backupLocationRoot;

        private readonly Session session;

        public ConfigurationController(string backupLocationRoot, Session session)
        {
            this.backupLocationRoot = backupLocationRoot;
            this.session = session;
        }

        /// <summary>
        /// Raised with no progress when a job starts, then after each of its steps.
        /// </summary>
        public event ProgressChangedEventHandler NotifyProgress;

        /// <summary>
        /// Backs up the configured framework as the snapshot of the version, in place of an earlier
        /// snapshot of that version. Nothing is kept when no feature instance is configured.
        /// </summary>
        public void CreateVersionSnapshot(Version version)
        {
            ReportProgress(1, 0);
            string snapshotPath = Path.Combine(backupLocationRoot, version.ToString());
            if (Directory.Exists(snapshotPath))
            {
                Directory.Delete(snapshotPath, true);
            }

            VersionData snapshot = VersionData.Create(version, backupLocationRoot);
            session.Log(snapshot == null ? "No feature instance to keep" : "Kept the configuration as the snapshot of version " + version);
            ReportProgress(1, 1);
        }

        /// <summary>
        /// Deletes the snapshots of versions older than the version, and of the version itself when
        /// inclusive; then the backup root if nothing is left in it.
        /// </summary>
        public void DeleteSnapshotsOlderThan(Version version, bool inclusive)
        {
            foreach (Version snapshotVersion in GetSnapshotVersions().Where(v => v < version || (inclusive && v == version)))
            {
                Directory.Delete(Path.Combine(backupLocationRoot, snapshotVersion.ToString()), true);
            }

            if (Directory.Exists(backupLocationRoot) && !Directory.EnumerateFileSystemEntries(backupLocationRoot).Any())
            {
                Directory.Delete(backupLocationRoot);
            }
        }

        /// <summary>
        /// Before the files of the version go in: a configured framework is kept as the version's
        /// snapshot. A first install finds none.
        /// </summary>
        public void ConfigurePreInstallConfiguration(Version version)
        {
            object repositoryPath;
            if (StoreFrontRegistry.GetPlatformKeyValues(InstallConstants.FrameworkControllerData).TryGetValue(InstallConstants.FrameworkRepositoryKey, out repositoryPath)
                && File.Exists(Path.Combine((string)repositoryPath, InstallConstants.FrameworkRepositoryName)))
            {
                CreateVersionSnapshot(version);
            }
        }

        /// <summary>
        /// Installs into the framework the feature classes whose packages the installation ships
        /// (InstallDir\FeaturePackages); a package that a class was already installed from is left.
        /// </summary>
        public void ConfigureInstallation(Version version)
        {
            session.Log("Installing the feature packages of version " + version);
            string packagesPath = Path.Combine(RegistryUtils.GetPackagesLocation(), InstallConstants.PackagesPath);
            string[] packages = Directory.Exists(packagesPath) ? Directory.GetFiles(packagesPath) : new string[0];
            ReportProgress(packages.Length, 0);

            using (InstallControllerTracer.GetFileTracerWrapper(InstallConstants.LogPrefix, "ConfigureInstallation", true))
            {
                IFrameworkController framework = DSRegistry.GetRegistry().FrameworkController;
                for (int index = 0; index < packages.Length; index++)
                {
                    string packageName = Path.GetFileName(packages[index]);
                    if (!framework.FeatureClasses.Any(cls => string.Equals(cls.PackageFilename, packageName, StringComparison.OrdinalIgnoreCase)))
                    {
                        framework.InstallFeatureClassFromFile(packages[index]);
                    }

                    ReportProgress(packages.Length, index + 1);
                }
            }
        }

        /// <summary>
        /// After the files of the version went in: the newest snapshot not newer than the version is
        /// put back (registry, framework repository, instance files, application pools, groups and
        /// certificates). Features that were removed meanwhile are not deployed again.
        /// </summary>
        public void ConfigurePostInstallConfiguration(Version version)
        {
            Version snapshotVersion = GetSnapshotVersions().Where(v => v <= version).OrderByDescending(v => v).FirstOrDefault();
            if (snapshotVersion == null)
            {
                session.Log("No snapshot to restore for version " + version);
                return;
            }

            session.Log("Restoring the snapshot of version " + snapshotVersion);
            string snapshotPath = Path.Combine(backupLocationRoot, snapshotVersion.ToString());
            VersionData snapshot = VersionData.Load(snapshotPath, snapshotVersion);
            ReportProgress(6, 0);

            foreach (string registryExport in snapshot.RegistryKeyBackups)
            {
                DPAPIUtils.DecryptFile(registryExport);
                try
                {
                    RegistryUtils.ImportKey(registryExport);
                }
                finally
                {
                    DPAPIUtils.EncryptFile(registryExport);
                }
            }
            ReportProgress(6, 1);

            WriteDecrypted(Path.Combine(snapshotPath, InstallConstants.FrameworkBackupFolder, InstallConstants.FrameworkRepositoryName),
                Path.Combine(RegistryUtils.GetFrameworkRepositoryPath(), InstallConstants.FrameworkRepositoryName));
            ReportProgress(6, 2);

            RestoreInstances(snapshot);
            ReportProgress(6, 3);

            RestoreApplicationPools(snapshot);
            ReportProgress(6, 4);

            foreach (ServiceGroup group in snapshot.ServiceGroups)
            {
                string description = snapshot.FrameworkController.FeatureClasses.SelectMany(cls => cls.ActiveDirectoryGroups)
                    .Where(grp => grp.Name.Equals(group.Name, StringComparison.OrdinalIgnoreCase)).Select(grp => grp.Description).FirstOrDefault();
                LocalGroupManager.CreateGroup(group.Name, description, true);
                foreach (string member in group.Members.Where(member => !LocalGroupManager.AddMember(member, group.Name, true)))
                {
                    session.Log(string.Format(@"Could not add {0} to the group {1}", member, group.Name));
                }
            }
            ReportProgress(6, 5);

            var store = new CertificateStoreBase();
            foreach (ServicesCertificate certificate in snapshot.CertificateBackups)
            {
                store.AddCertificate(certificate.Certificate);
                foreach (string account in certificate.CertificatePermissions)
                {
                    PrivateKey.AddReadAccessToPrivateKey(certificate.Certificate, account);
                }
            }
            ReportProgress(6, 6);
        }

        /// <summary>
        /// Removes every configured feature instance (Remove-DSFeatureInstance -All), in an
        /// application domain of its own.
        /// </summary>
        public void RemoveConfiguredFeatures(bool ignoreErrors)
        {
            RunRemoval("RemoveConfiguredFeatures", proxy => proxy.RemoveConfiguredInstances(), ignoreErrors);
        }

        /// <summary>
        /// Uninstalls every installed feature class (Uninstall-DSFeatureClass -All), in an
        /// application domain of its own.
        /// </summary>
        public void RemoveInstalledClasses(bool ignoreErrors)
        {
            RunRemoval("RemoveInstalledClasses", proxy => proxy.RemoveFeatureClasses(), ignoreErrors);
        }

        /// <summary>
        /// Reads the current value of each entry from the registry.
        /// </summary>
        public void PopulateRegistryValuesToPreserve(PreserveRegistryLookup valuesToPreserve)
        {
            RegistryUtils.ReadRegistryValues(valuesToPreserve);
        }

        /// <summary>
        /// Writes each entry's value back to its key, where the key exists.
        /// </summary>
        public void WriteRegistryValuesToPreserve(PreserveRegistryLookup valuesToPreserve)
        {
            RegistryUtils.WriteRegistryValues(valuesToPreserve);
        }

        /// <summary>
        /// The instance backups go back where the backup took them from: the configuration file, kept
        /// at the top of the instance backup, to the instance's configuration location, the rest below
        /// its deploy folder; each with the access rules it had.
        /// </summary>
        private static void RestoreInstances(VersionData snapshot)
        {
            foreach (KeyValuePair<Guid, ServiceInstance> instanceBackup in snapshot.InstanceBackups)
            {
                IFeatureInstance instance = snapshot.FrameworkController.GetInstance(instanceBackup.Key);
                string instanceBackupPath = Path.Combine(instanceBackup.Value.BackupFolder, instanceBackup.Key.ToString());
                string configLocation = instance.Data[InstallConstants.ConfigurationLocationKey];

                foreach (string file in instanceBackup.Value.Files)
                {
                    string relativePath = file.Substring(instanceBackupPath.Length).TrimStart(Path.DirectorySeparatorChar);
                    string destination = relativePath == Path.GetFileName(configLocation)
                                             ? configLocation
                                             : Path.Combine(instance.Data[InstallConstants.DeployFolderKey], relativePath);
                    WriteDecrypted(file, destination);
                    AccountUtils.CopyFilePermissions(new FileInfo(file), new FileInfo(destination));
                }
            }
        }

        /// <summary>
        /// Each backed up web application that IIS still has runs in its backed up application pool
        /// again; a pool that no longer exists is created with the virtual account it had.
        /// </summary>
        private static void RestoreApplicationPools(VersionData snapshot)
        {
            if (snapshot.ServiceAppPools.Count == 0)
            {
                return;
            }

            IIISManager iisManager = IisManagerFactory.Create();
            foreach (KeyValuePair<Guid, ServiceAppPool> appPool in snapshot.ServiceAppPools)
            {
                IFeatureInstance instance = snapshot.FrameworkController.GetInstance(appPool.Key);
                IWebApplication application = iisManager.FindApplication(Int64.Parse(instance.Data[InstallConstants.SiteIDDataKey]),
                                                                         instance.Data[InstallConstants.VirtualPathDataKey]);
                if (application != null)
                {
                    IAppPool pool = iisManager.FindAppPool(appPool.Value.Name) ?? iisManager.CreateAppPool(appPool.Value.Name, appPool.Value.Account, null);
                    iisManager.SetApplicationPool(application, pool);
                }
            }
        }

        private void RunRemoval(string activity, Action<MethodProxy.MarshalledProxy> removal, bool ignoreErrors)
        {
            ReportProgress(1, 0);
            using (InstallControllerTracer.GetFileTracerWrapper(InstallConstants.LogPrefix, activity, true))
            {
                using (var methodProxy = new MethodProxy(activity))
                {
                    try
                    {
                        removal(methodProxy.Proxy);
                    }
                    catch (Exception exception)
                    {
                        session.Log(string.Format("{0}: {1}", activity, exception));
                        if (!ignoreErrors)
                        {
                            throw;
                        }
                    }
                }
            }
            ReportProgress(1, 1);
        }

        private IEnumerable<Version> GetSnapshotVersions()
        {
            var versions = new List<Version>();
            if (Directory.Exists(backupLocationRoot))
            {
                foreach (string folder in Directory.GetDirectories(backupLocationRoot))
                {
                    Version version;
                    if (Version.TryParse(Path.GetFileName(folder), out version))
                    {
                        versions.Add(version);
                    }
                }
            }
            return versions;
        }

        private static void WriteDecrypted(string encryptedFile, string destination)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(destination));
            File.WriteAllBytes(destination, DPAPIUtils.DecryptData(File.ReadAllBytes(encryptedFile)));
        }

        private void ReportProgress(int maximumProgress, int completedProgress)
        {
            ProgressChangedEventHandler handler = NotifyProgress;
            if (handler != null)
            {
                handler(this, new ProgressArgs(maximumProgress, completedProgress, session));
            }
        }
    }
}
