using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.AccessControl;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.InstallController.CustomTasks;
using Obrotro.DeliveryServices.InstallController.Framework;
using Obrotro.DeliveryServices.InstallController.Interfaces;
using Obrotro.DeliveryServices.InstallController.Utilities;
using Obrotro.DeliveryServices.Web.IISInterfaces.Factory;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;

namespace Obrotro.DeliveryServices.InstallController.Configuration
{
    /// <summary>
    /// A backup lives under &lt;root&gt;\&lt;version&gt; with the subfolders Framework,
    /// Certificates, Registry, Instances and Accounts. Every file written there is DPAPI-encrypted
    /// at rest and is decrypted only while it is being read.
    /// </summary>
    [Localizable(false)]
    public class VersionData
    {
        private string versionBackupPath;

        private const string DatabaseNameKey = "DatabaseName";
        private const string ServerNameKey = "ServerName";
        private const string FolderNameKey = "FolderName";
        private const string ConnectionStringKey = "ConnectionString";
        
        private List<IFeatureInstance> OfflineDatabaseInstances { get; set; }

        private readonly Guid DazzleResourcesTypeId = new Guid("5af80ac4-488f-43bb-a162-3cfef90ea5ff");

        #region Public Properties

        private VersionData()
        {
        }
       
        /// <summary>
        /// Gets the Date this instance was created
        /// </summary>
        public DateTime DateCreated { get; private set; }

        /// <summary>
        /// Gets the backed up version
        /// </summary>
        public Version InstalledVersion { get; private set; }

        /// <summary>
        /// Gets a mapping of application pool id to application pool backup object
        /// </summary>
        public Dictionary<Guid, ServiceAppPool> ServiceAppPools { get; private set; }

        /// <summary>
        /// Gets a list of backed up group memberships
        /// </summary>
        public List<ServiceGroup> ServiceGroups { get; private set; }

        /// <summary>
        /// Gets a list of back up certificate backup objects
        /// </summary>
        public List<ServicesCertificate> CertificateBackups { get; private set; }

        /// <summary>
        /// Gets reference to the StoreFront framework backup.
        /// </summary>
        public IFrameworkVersionController FrameworkController { get; private set; }

        /// <summary>
        /// Gets a mapping between feature instance id and instance backup object
        /// </summary>
        public Dictionary<Guid, ServiceInstance> InstanceBackups { get; private set; }

        /// <summary>
        /// Gets a list of regsitry backed up registry key paths
        /// </summary>
        public List<string> RegistryKeyBackups { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Loads a VersionData object for a specifc backup path
        /// </summary>
        /// <param name="backupPath">The path where the backup resources are stored</param>
        /// <param name="version">The version that the backup resources belongs to</param>
        /// <returns>The corresponding VersionData object</returns>
        public static VersionData Load(string backupPath, Version version)
        {
            var versionBackup = new VersionData {InstalledVersion = version, versionBackupPath = backupPath};

            var directory = new DirectoryInfo(versionBackup.versionBackupPath);

            if (!directory.Exists)
            {
                throw new DirectoryNotFoundException(directory.FullName);
            }

            // The backup's date is taken from the version folder's creation time.
            versionBackup.DateCreated = directory.CreationTime;

            // LoadFramework must run first, because LoadApplicationPools reads web application
            // instances from FrameworkController.
            versionBackup.LoadFramework();

            versionBackup.LoadCertificates();

            versionBackup.LoadInstanceBackups();

            versionBackup.LoadRegistryBackups();

            versionBackup.LoadGroups();

            versionBackup.LoadApplicationPools();

            return versionBackup;
        }

        /// <summary>
        /// Creates a VersionData object for the specified installed version and directory path.
        /// </summary>
        /// <param name="version">The version that the backup resources belongs to</param>
        /// <param name="backupPath">The path where the backup resources are stored</param>
        /// <returns>The corresponding VersionData object</returns>
        public static VersionData Create(Version version, string backupPath)
        {
            var backupFolder = new DirectoryInfo(backupPath);
            
            // If the backup folder exists we want to reset the permissions on it and its subdirectories to match what we would set them as if we just created the folder.
            // We also want to colapse the subsequent backup destinations into the same backup folder to keep the size of our ProgramData folder under control.
            if (backupFolder.Exists)
            {
                // If the backup folder exists and is empty we want to delete it and recreate.  The recreation code will do our permissions setting and we can then write our files in.
                if (backupFolder.GetDirectories().Length == 0 && backupFolder.GetFiles().Length == 0)
                {
                    backupFolder.Delete();
                    Directory.CreateDirectory(backupFolder.FullName);
                }
            }
            else
            {
                Directory.CreateDirectory(backupFolder.FullName);
            }
            // Applied whether the folder is new, recreated or reused.
            SetFolderPermissions(backupFolder);
            
            var backup = new VersionData();

            backup.versionBackupPath = Path.Combine(backupFolder.FullName, version.ToString());

            // CreateDirectory returns the existing folder if this version was backed up before,
            // and DateCreated is then that earlier creation time.
            backup.DateCreated = Directory.CreateDirectory(backup.versionBackupPath).CreationTime;

            backup.InstalledVersion = version;

            // The framework copy must exist before LoadFramework reads it. FrameworkController
            // must be set before any later step that reads feature instances, classes or web
            // applications.
            backup.BackupFrameworkRepository();

            backup.LoadFramework();

            var serviceInstances = backup.FrameworkController.GetWindowsServiceInstances();
            try
            {
            foreach (var serviceFeatureInstance in serviceInstances.Select(serviceInstance => serviceInstance.ReadOnlyData["WindowsServiceName"]))
            {
                // Services are stopped before any file is copied and restarted once the backup
                // steps finish or fail.
                ServiceUtilities.StopService(serviceFeatureInstance);
            }

            // With no feature instances the version folder is removed, along with the backup root
            // if that leaves it empty, and null is returned. Callers must handle null.
            if (backup.FrameworkController.FeatureInstances.Count == 0)
            {
                backup.Delete(backupPath);
                return null;
            }

            // ordering is important
            backup.BackupCertificates();

            // Each Backup step is followed by its Load, so the public properties reflect exactly
            // what was written to disk.
            backup.LoadCertificates();

            backup.BackupRegistry();

            backup.LoadRegistryBackups();

            backup.BackupFeatureInstances();

            backup.LoadInstanceBackups();

            backup.BackupFeatureGroups();

            backup.LoadGroups();

            backup.BackupApplicationPools();

            backup.LoadApplicationPools();
            }
            finally
            {

            foreach (var serviceFeatureInstance in serviceInstances.Select(serviceInstance => serviceInstance.ReadOnlyData["WindowsServiceName"]))
            {
                // Start failures are ignored, so a service that will not start does not discard a
                // backup that is already complete.
                try
                {
                    ServiceUtilities.StartService(serviceFeatureInstance, true);
                }
                catch (System.Exception)
                {
                }
            }
            }

            return backup;
        }

        /// <summary>
        /// Deletes the underlying backup
        /// </summary>
        public void Delete(string backupPath)
        {
            Directory.Delete(versionBackupPath, true);
            
            // if there's nothing left in the backup folder then remove it too
            DirectoryInfo backupDestination = new DirectoryInfo(backupPath);
            // GetFileSystemInfos throws if backupPath no longer exists.
            if (backupDestination.GetFileSystemInfos().Any() == false)
                backupDestination.Delete();
        }

        /// <summary>
        /// Removes only this version's folder and leaves the backup root in place, even when it is
        /// empty.
        /// </summary>
        public void Delete()
        {
            Directory.Delete(versionBackupPath, true);
        }
        
        #endregion

        #region Backup / Restore

        /// <summary>
        /// Loads the group members from files on disk
        /// </summary>
        private void LoadGroups()
        {
            ServiceGroups = new List<ServiceGroup>();

            string groupDataPath = Path.Combine(versionBackupPath, "Accounts");

            var groupDataDirectory = new DirectoryInfo(groupDataPath);
            if (!groupDataDirectory.Exists)
            {
                return;
            }

            string groupBackupPath = Path.Combine(groupDataPath, String.Format("{0}.{1}", "FeatureGroupMembership", "grps"));

            if (File.Exists(groupBackupPath))
            {
                try
                {
                    // The file is decrypted in place for reading. The finally re-encrypts it, so
                    // it is not left in clear on disk even when parsing throws.
                    DPAPIUtils.DecryptFile(groupBackupPath);
                    string[] groupLines = File.ReadAllLines(groupBackupPath);
                    foreach (string groupLine in groupLines)
                    {
                        // RemoveEmptyEntries drops the empty field left by the double bar, which
                        // leaves the group at 0, the full name at 1 and the account at 2.
                        string[] groupArray = groupLine.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                        // Lines are grouped by name ignoring case, and a member already listed for
                        // that group is not added twice.
                        var serviceGroup = ServiceGroups.FirstOrDefault(grp => grp.Name.Equals(groupArray[0], StringComparison.OrdinalIgnoreCase));
                        if (serviceGroup == null)
                        {
                            ServiceGroups.Add(new ServiceGroup(groupArray[0], groupArray[1]));
                            serviceGroup = ServiceGroups.FirstOrDefault(grp => grp.Name.Equals(groupArray[0], StringComparison.OrdinalIgnoreCase));
                        }
                        if ((serviceGroup != null) && !serviceGroup.Members.Contains(groupArray[2]))
                        {
                            serviceGroup.Members.Add(groupArray[2]);
                        }
                    }
                }
                finally
                {
                    DPAPIUtils.EncryptFile(groupBackupPath);
                }
            }
        }

        /// <summary>
        /// Loads the service application pools from files on disk
        /// </summary>
        private void LoadApplicationPools()
        {
            ServiceAppPools = new Dictionary<Guid, ServiceAppPool>();

            string applicationPoolDataPath = Path.Combine(versionBackupPath, "Accounts");

            var applicationPoolDataDirectory = new DirectoryInfo(applicationPoolDataPath);
            if (!applicationPoolDataDirectory.Exists)
            {
                return;
            }

            // This needs FrameworkController, which LoadFramework sets. Only ids of web
            // applications in that repository are looked up, so other .apppool files are ignored.
            var webAppInstanceIds = FrameworkController.GetWebApplicationInstances().Select(inst => inst.Id);
            foreach (Guid id in webAppInstanceIds)
            {
                string applicationPoolPath = Path.Combine(applicationPoolDataPath,
                                                          String.Format("{0}.{1}", id, "apppool"));

                if (File.Exists(applicationPoolPath))
                {
                    try
                    {
                        DPAPIUtils.DecryptFile(applicationPoolPath);
                        string[] apppoolLines = File.ReadAllLines(applicationPoolPath);

                        // Only the first line is read, and an empty file adds no entry.
                        if (apppoolLines.Length > 0)
                        {
                            string[] apppoolArray = apppoolLines[0].Split('|');
                            ServiceAppPools.Add(id, new ServiceAppPool(apppoolArray[0], apppoolArray[1]));
                        }
                    }
                    finally
                    {
                        DPAPIUtils.EncryptFile(applicationPoolPath);
                    }
                }
            }
        }

        /// <summary>
        /// Loads paths of all feature class registry export files from disk.
        /// </summary>
        private void LoadRegistryBackups()
        {
            RegistryKeyBackups = new List<string>();

            string registryBackupDirectory = Path.Combine(versionBackupPath, "Registry");
            var directory = new DirectoryInfo(registryBackupDirectory);

            if (directory.Exists)
            {
                foreach (FileInfo file in directory.GetFiles())
                {
                    // Every file in the Registry folder is listed, and each is still encrypted on
                    // disk.
                    RegistryKeyBackups.Add(file.FullName);
                }
            }
        }

        /// <summary>
        /// Loads from disk all of the service instance backups in this version backup
        /// </summary>
        private void LoadInstanceBackups()
        {
            InstanceBackups = new Dictionary<Guid, ServiceInstance>();

            string featureBackupPath = Path.Combine(versionBackupPath, "Instances");
            var instancesBackupDirectory = new DirectoryInfo(featureBackupPath);
            if (instancesBackupDirectory.Exists)
            {
                foreach (DirectoryInfo backupDirectory in instancesBackupDirectory.GetDirectories())
                {
                    try
                    {
                        backupDirectory.GetFiles("*.*", SearchOption.AllDirectories).ToList().ForEach(fil => DPAPIUtils.DecryptFile(fil.FullName));

                        // Folder names must be GUIDs, as written by BackupFeatureInstances from
                        // instance.Id. Any other name throws FormatException here, and the finally
                        // still re-encrypts that folder.
                        InstanceBackups.Add(new Guid(backupDirectory.Name),
                                            new ServiceInstance(
                                                    backupDirectory.GetFiles("*.*", SearchOption.AllDirectories)
                                                        .Select(fi => fi.FullName).ToList(), instancesBackupDirectory.FullName)); 
                    }
                    finally
                    {
                        // Files are re-encrypted after the ServiceInstance is built, so the paths
                        // it holds point at encrypted files once this returns. Readers must
                        // decrypt them first.
                        backupDirectory.GetFiles("*.*", SearchOption.AllDirectories).ToList().ForEach(fil => DPAPIUtils.EncryptFile(fil.FullName));
                    }
                }
            }
        }

        /// <summary>
        /// Loads the farm-framework-repository backup from disk.
        /// </summary>
        private void LoadFramework()
        {
            string frameworkBackupPath = Path.Combine(versionBackupPath, "Framework");
            string frameworkBackupFile = Path.Combine(frameworkBackupPath, "Framework.xml");

            // Without a Framework folder, FrameworkController is left unset.
            if (Directory.Exists(frameworkBackupPath))
            {
                try
                {
                    DPAPIUtils.DecryptFile(frameworkBackupFile);
                    var settings = new Dictionary<string, dynamic>
                                       {
                                           {"DirectoryPath", frameworkBackupPath}
                                       };
                    FrameworkController = new FrameworkVersionController(settings);
                    // Framework.xml must stay decrypted until Load has read it from DirectoryPath;
                    // the finally then re-encrypts it.
                    FrameworkController.Load();
                }
                finally
                {
                    DPAPIUtils.EncryptFile(frameworkBackupFile);
                }
            }
        }

        /// <summary>
        /// Loads the service password certificate from disk
        /// </summary>
        private void LoadCertificates()
        {
            CertificateBackups = new List<ServicesCertificate>();

            string certificateBackupPath = Path.Combine(versionBackupPath, "Certificates");
            var certificateDirectory = new DirectoryInfo(certificateBackupPath);

            if (certificateDirectory.Exists)
            {
                FileInfo[] certificateFiles = certificateDirectory.GetFiles("*.pfx");
                foreach (FileInfo certFile in certificateFiles)
                {
                    // The pfx bytes are DPAPI-protected as a whole by EncryptData in
                    // BackupCertificates. MachineKeySet and PersistKeySet import the private key
                    // into the machine key store and keep it there, so loading a backup also
                    // installs its keys. Exportable allows them to be exported again.
                    var cert = new X509Certificate2(DPAPIUtils.DecryptData(File.ReadAllBytes(certFile.FullName)), string.Empty,
                                                    X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable |
                                                    X509KeyStorageFlags.PersistKeySet);

                    // Key permissions are read only for keys held by an RSA crypto service
                    // provider. For any other key the list stays empty, even though
                    // BackupCertificates wrote a permissions file for it.
                    var rsa = cert.PrivateKey as System.Security.Cryptography.RSACryptoServiceProvider;
                    var permisisons = new List<string>();
                    if (rsa != null)
                    {
                        // The "permisisons" extension must match the one BackupCertificates
                        // writes. The file is found through the loaded certificate's thumbprint.
                        string permissionFilePath = Path.Combine(certificateDirectory.FullName,
                                                                 string.Format("{0}.{1}", cert.Thumbprint,
                                                                               "permisisons"));
                        try
                        {
                            DPAPIUtils.DecryptFile(permissionFilePath);
                            using (
                                var reader = new StreamReader(permissionFilePath, Encoding.UTF8))
                            {
                                while (reader.Peek() >= 0)
                                {
                                    permisisons.Add(reader.ReadLine());
                                }
                            }
                        }
                        finally
                        {
                            DPAPIUtils.EncryptFile(permissionFilePath);
                        }
                    }
                    CertificateBackups.Add(new ServicesCertificate(permisisons, cert));
                }
            }
        }

        /// <summary>
        /// Stores a copy of the framework.xml on disk as part of the backup.
        /// </summary>
        private void BackupFrameworkRepository()
        {
            string activeFrameworkPath = RegistryUtils.GetFrameworkRepositoryPath();

            string destinationPath = Path.Combine(versionBackupPath, "Framework");
            var destinationDirectory = new DirectoryInfo(destinationPath);
            if (!destinationDirectory.Exists)
            {
                destinationDirectory.Create();
            }

            string framworkFileDestination = Path.Combine(destinationPath, "Framework.xml");
            // An existing Framework.xml in the version folder is overwritten.
            File.Copy(Path.Combine(activeFrameworkPath, "Framework.xml"), framworkFileDestination, true);
            DPAPIUtils.EncryptFile(framworkFileDestination);
        }

        /// <summary>
        /// Stores a copy of all certificates in the Obrotro registry key.
        /// </summary>
        private void BackupCertificates()
        {
            string destinationPath = Path.Combine(versionBackupPath, "Certificates");
            ICertificateStore store = new CertificateStoreBase();

            if (!Directory.Exists(destinationPath))
            {
                Directory.CreateDirectory(destinationPath);
            }

            foreach (X509Certificate2 cert in store.Certificates)
            {
                var rsa = cert.PrivateKey as System.Security.Cryptography.RSACryptoServiceProvider;
                var permissions = new List<string>();
                if (rsa != null)
                {
                    AuthorizationRuleCollection accessRules = rsa.CspKeyContainerInfo.CryptoKeySecurity.
                        GetAccessRules(true, true, typeof(NTAccount));

                    // Explicit and inherited rules are read as account names. Only identities in
                    // "domain\name" or "machine\name" form are kept; names without a backslash are
                    // skipped.
                    foreach (AuthorizationRule rule in accessRules.Cast<AuthorizationRule>().Where(acc => acc.IdentityReference.Value.IndexOf(@"\", StringComparison.Ordinal) != -1))
                    {
                        permissions.Add(rule.IdentityReference.Value);
                    }
                }
                string permissionFilePath = Path.Combine(destinationPath,
                                                         string.Format("{0}.{1}", cert.Thumbprint,
                                                                       "permisisons"));

                // A permissions file is written for every certificate. It is empty when the key
                // has no RSA provider or no matching rules, and it is overwritten if a thumbprint
                // repeats.
                using (var writer = new StreamWriter(permissionFilePath, false, Encoding.UTF8))
                {
                    foreach (var permisison in permissions)
                    {
                        writer.WriteLine(permisison);
                    }
                    writer.Flush();
                }
                DPAPIUtils.EncryptFile(permissionFilePath);

                byte[] data = DPAPIUtils.EncryptData(cert.Export(X509ContentType.Pfx));
                // Files are named by thumbprint so each pfx pairs with its permissions file.
                // LoadCertificates enumerates only *.pfx, so the permissions files are not
                // mistaken for certificates.
                File.WriteAllBytes(Path.Combine(destinationPath, string.Format("{0}.pfx", cert.Thumbprint)), data);
            }
        }

        /// <summary>
        /// Backup the Obrotro specific registry keys
        /// </summary>
        private void BackupRegistry()
        {
            string destinationPath = Path.Combine(versionBackupPath, "Registry");

            if (!Directory.Exists(destinationPath))
            {
                Directory.CreateDirectory(destinationPath);
            }

            // Create a registry export for the StoreFront Admin key
            RegistryUtils.ExportKey(Path.Combine("HKEY_LOCAL_MACHINE", StoreFrontRegistry.AdminRegistryKeyPath),
                                    Path.Combine(destinationPath, "DeliveryServicesManagement.reg"));

            // Create a registry export for the StoreFront Platform key
            RegistryUtils.ExportKey(Path.Combine("HKEY_LOCAL_MACHINE", StoreFrontRegistry.PlatformRegistryKeyPath),
                                    Path.Combine(destinationPath, "DeliveryServices.reg"));

            // This encrypts every file in the folder, both the new exports and anything already
            // present.
            foreach (string file in Directory.GetFiles(destinationPath))
            {
                DPAPIUtils.EncryptFile(file);
            }
        }

        /// <summary>
        /// Backup all feature instances into the backup directory. Performs an XCopy from the corresponding directory.
        /// </summary>
        private void BackupFeatureInstances()
        {
            // Only top-level instances with a config file are backed up. Hosted child instances
            // share their parent's deploy folder and are handled through it.
            foreach (var instance in FrameworkController.FeatureInstances.Where(inst => (inst.ParentInstance == Guid.Empty) && (inst.Data.ContainsKey("ConfigLocation"))))
            {
                ///////////////////////////
                //
                // Create a directory for the backup in the version backup folder
                string instanceBackupPath = Path.Combine(versionBackupPath, "Instances");

                instanceBackupPath = Path.Combine(instanceBackupPath, instance.Id.ToString());
                var backupInstanceDirectory = new DirectoryInfo(instanceBackupPath);
                if (backupInstanceDirectory.Exists)
                {
                    // A previous backup of this instance is removed first, so stale files cannot
                    // survive into this one.
                    backupInstanceDirectory.Delete(true);
                }

                //
                // First backup the config file which is not within the deploy directory
                var config = new FileInfo(instance.Data["ConfigLocation"]);
                var destinationConfig = Path.Combine(backupInstanceDirectory.FullName, config.Name);
                CopyFile(config.FullName, destinationConfig);

                AccountUtils.CopyFilePermissions(config, new FileInfo(destinationConfig));

                ///////////////////////////
                //
                // Backup the entire instance deploy folder
                var deployFolder = instance.Data["DeployFolder"];

                
                List<string> flattenedTemplateFiles = new List<string>();
                // this defines everything in the deploy folder, but we don't know if this was a clean deploy, if it was then
                // we could just backup the deploy folder, but this would destroy any features deployed into the same folder
                // in an unclean state, in clean state it'll most be files, unless there are additonal files added in some manner.
                var deployFileTree = Directory.GetFiles(deployFolder, "*.*", SearchOption.AllDirectories);

                // determine what was included in the traditionally deployed feature files, to a template based version, that is
                // build the tree of files defined in the template from the bottom up.
                GetInstanceFileTree(deployFolder, instance, flattenedTemplateFiles);

                // Iterate only the files defined outside of the template
                foreach (var file in deployFileTree.Except(flattenedTemplateFiles))
                {
                    // The relative path is found by removing the deploy folder string. For
                    // example, C:\inetpub\site\bin\a.dll with deploy folder C:\inetpub\site
                    // becomes bin\a.dll under the instance backup folder. Replace removes every
                    // occurrence of that string, not only the prefix.
                    var destinationPath = new FileInfo(Path.Combine(instanceBackupPath, file.Replace(deployFolder, string.Empty).TrimStart('\\')));
                    var sourceStream = new FileInfo(file);

                    CopyFile(sourceStream.FullName, destinationPath.FullName);

                    AccountUtils.CopyFilePermissions(sourceStream, destinationPath);
                }

                ///////////////////////////
                //
                // Perform custom backup
                var backup = InstanceBackupTasks.GetInstanceBackupTasks(instance.ClassType);
                // Files named by the class's backup definition are copied even when the template
                // defines them. Each copy overwrites anything already at its destination.
                if (backup != null)
                {
                    ExecuteCustomBackup(backup, deployFolder, instanceBackupPath);
                }

                ///////////////////////////
                //
                // Encrypt all files
                foreach (var fi in Directory.GetFiles(instanceBackupPath, "*.*", SearchOption.AllDirectories))
                {
                    DPAPIUtils.EncryptFile(fi);
                }
            }
        }

        /// <summary>
        /// Performs the feature specific backup operations.
        /// </summary>
        /// <param name="backupDefinition">The backup definition.</param>
        /// <param name="deployDirectory">The deploy directory.</param>
        /// <param name="instanceBackupPath">The instance backup path.</param>
        private static void ExecuteCustomBackup(ClassBackupDefinition backupDefinition, string deployDirectory, string instanceBackupPath)
        {
            foreach (var file in backupDefinition.Files)
            {
                var sourceFilePath = file;
                // Definition paths are relative to the deploy directory and are mirrored under the
                // instance backup path.
                var fullSourceFilePath = Path.Combine(deployDirectory, sourceFilePath);

                var destinationFilePath = Path.Combine(instanceBackupPath, sourceFilePath);

                var sourceStream = new FileInfo(fullSourceFilePath);
                var destinationStream = new FileInfo(destinationFilePath);

                CopyFile(sourceStream.FullName, destinationStream.FullName);

                AccountUtils.CopyFilePermissions(sourceStream, destinationStream);
            }

            foreach (var folder in backupDefinition.Directories)
            {
                var folderFiles = Directory.GetFiles(Path.Combine(deployDirectory, folder), "*.*", SearchOption.AllDirectories);

                foreach (var folderFile in folderFiles)
                {
                    var sourceFilePath = folderFile;
                    // folderFile is already rooted, so Path.Combine returns it unchanged.
                    var fullSourceFilePath = Path.Combine(deployDirectory, sourceFilePath);
                    var destinationStream = new FileInfo(Path.Combine(instanceBackupPath, sourceFilePath.Replace(deployDirectory, string.Empty).TrimStart('\\')));

                    var sourceStream = new FileInfo(fullSourceFilePath);

                    CopyFile(sourceStream.FullName, destinationStream.FullName);

                    AccountUtils.CopyFilePermissions(sourceStream, destinationStream);
                }
            }
        }
        /// <summary>
        /// Gets the data value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        private string GetDataValue(string key, Dictionary<string, string> data)
        {
            return data.ContainsKey(key) ? data[key] : null;
        }


        /// <summary>
        /// Enumerates through the domain and local groups defined in this version.
        /// </summary>
        private void BackupFeatureGroups()
        {
            string accountsBackupPath = Path.Combine(versionBackupPath, "Accounts");

            var backupGroupDirectory = new DirectoryInfo(accountsBackupPath);
            if (!backupGroupDirectory.Exists)
            {
                backupGroupDirectory.Create();
            }

            // Create a collection of the framework groups defined on the disk
            var combinedGroups = new List<string>();

            IEnumerable<List<GroupDTO>> groups = FrameworkController.FeatureClasses.Select(cls => cls.ActiveDirectoryGroups);

            // Where is evaluated lazily, so names added inside the loop are seen by later items. A
            // group declared by several classes is therefore kept once. The check is
            // case-sensitive.
            foreach (var groupDto in groups.SelectMany(grp => grp, (grp, groupDto) => new { grp, groupDto }).Where(c => !combinedGroups.Contains(c.groupDto.Name)).Select(c => c.groupDto))
            {
                combinedGroups.Add(groupDto.Name);
            }

            string groupDataPath = Path.Combine(accountsBackupPath, String.Format("{0}.{1}",
                                                                       "FeatureGroupMembership",
                                                                       "grps"));
            if (combinedGroups.Count > 0)
            {
                using (var writer = new StreamWriter(groupDataPath, false, Encoding.UTF8))
                {
                    foreach (var group in combinedGroups)
                    {
                        string fullName;
                        List<string> accounts = AccountUtils.GetAccountsForGroup(group, out fullName);

                        foreach (var account in accounts)
                        {
                            writer.WriteLine("{0}|{1}||{2}", group, fullName, account);
                        }
                    }
                    writer.Flush();
                }
                DPAPIUtils.EncryptFile(groupDataPath);
            }
        }

        /// <summary>
        /// Enumerates all of the feature class instances defined in the backup to copy the current application pool names into the backup directory.
        /// </summary>
        private void BackupApplicationPools()
        {
            string accountsBackupPath;

            List<IFeatureInstance> webAppinstances = FrameworkController.GetWebApplicationInstances();

            //
            // Set the native manager assembly 
            var assemblyFilename = Path.GetFileName(IisManagerFactory.AssemblyPath);
            if (assemblyFilename != null)
            {
                // Only the file name is kept, so the native manager assembly is loaded from the
                // process's current directory. This assigns a static, so later Create calls use
                // the same path.
                IisManagerFactory.AssemblyPath = Path.Combine(Directory.GetCurrentDirectory(), assemblyFilename);
            }

            var iisManager = IisManagerFactory.Create();

            foreach (IFeatureInstance instance in webAppinstances)
            {
                string virtualPath = instance.Data["VirtualPath"];
                string siteId = instance.Data["SiteID"];

                // SiteID must be a decimal integer; Int64.Parse throws otherwise.
                var application = iisManager.FindApplication(Int64.Parse(siteId), virtualPath);
                string appPool = application.AppPool;

                accountsBackupPath = Path.Combine(versionBackupPath, "Accounts");

                var backupAccountDirectory = new DirectoryInfo(accountsBackupPath);
                if (!backupAccountDirectory.Exists)
                {
                    backupAccountDirectory.Create();
                }

                // One file is written per web application instance, named by instance id, which is
                // how LoadApplicationPools finds it.
                accountsBackupPath = Path.Combine(accountsBackupPath, String.Format("{0}.{1}", instance.Id,
                                                                           "apppool"));

                using (var writer = new StreamWriter(accountsBackupPath, false, Encoding.UTF8))
                {
                    // Stored as "name|IIS APPPOOL\name", e.g. "Pool1|IIS APPPOOL\Pool1".
                    // LoadApplicationPools splits this on the bar into the pool name and its
                    // virtual account.
                    writer.WriteLine("{0}|IIS APPPOOL\\{0}", appPool);
                    writer.Flush();
                }
                DPAPIUtils.EncryptFile(accountsBackupPath);
            }

        }
        #endregion

        #region Helpers

        private static void CopyFile(string sourceFile, string destinationFile)
        {
            //
            // Create a directory if it doesn't exist.
            DirectoryInfo destinationDirectory = new FileInfo(destinationFile).Directory;

            // Directory is null only for a root path. The copy below overwrites an existing
            // destination.
            if (destinationDirectory != null)
            {
                var destDir = new DirectoryInfo(destinationDirectory.FullName);
                if (!destDir.Exists)
                {
                    destDir.Create();
                }
            }

            File.Copy(sourceFile, destinationFile, true);
        }

        /// <summary>
        /// Creates a flattened heirarchy of the file names for each file determined to be an extrusion of a FileDTO
        /// </summary>
        /// <param name="applicationDir">The root application directory.</param>
        /// <param name="instance">The instance.</param>
        /// <param name="flattenedFiles">The flattened files.</param>
        private void GetInstanceFileTree(string applicationDir, IFeatureInstance instance, List<string> flattenedFiles)
        {
            var classCollection = FrameworkController.GetClass(instance.ClassType);

            // parse this feature's files
            GetFlattenedTemplateFileHeirachy(applicationDir, classCollection.TemplateFiles, flattenedFiles);

            //
            // Enumerate any hosted feature instances
            var featureConfiguration = FrameworkController.FeatureInstances.Where(inst => (inst.ParentInstance == instance.Id)).ToList();
            // ParentInstance links must form a tree, since a cycle would recurse without end.
            foreach (IFeatureInstance inst in featureConfiguration)
            {
                // Add all containing feature instance files
                GetInstanceFileTree(applicationDir, inst, flattenedFiles);
            }
        }

        /// <summary>
        /// Recursively copies all folders and file paths defined in a FolderDTO into a flattened list
        /// </summary>
        /// <param name="applicationDirectory">The top level application directory to use.</param>
        /// <param name="folder">The top level template folder.</param>
        /// <param name="flattenedFiles">The results flattened list of File Paths.</param>
        private void GetFlattenedTemplateFileHeirachy(string applicationDirectory, FolderDTO folder, List<string> flattenedFiles)
        {
            foreach (var childFolder in folder.Folders)
            {
                GetFlattenedTemplateFileHeirachy(Path.Combine(applicationDirectory, childFolder.Name), childFolder, flattenedFiles);
            }

            // Child folders are walked before this folder's files. For example, a template holding
            // web.config and bin\a.dll under dir gives dir\bin\a.dll, then dir\web.config.
            flattenedFiles.AddRange(folder.Files.Select(file => Path.Combine(applicationDirectory, file.Name)));
        }

        private static void SetFolderPermissions(DirectoryInfo backupDirectory)
        {
            // Refresh is needed because the caller may have deleted and recreated the folder after
            // this DirectoryInfo cached its state.
            backupDirectory.Refresh();
            if (!backupDirectory.Exists)
            {
                throw new DirectoryNotFoundException(backupDirectory.FullName);
            }

            try
            {
                DirectorySecurity accessControl = backupDirectory.GetAccessControl();
                // Only explicit rules are read. The collection is a separate copy, so removing
                // rules from accessControl inside the loop does not disturb the enumeration.
                AuthorizationRuleCollection accessRules = accessControl.GetAccessRules(true, false, typeof(SecurityIdentifier));
                foreach (AuthorizationRule rule in accessRules)
                {
                    var fileRule = rule as FileSystemAccessRule;
                    if (fileRule != null)
                    {
                        accessControl.RemoveAccessRule(fileRule);
                    }
                }

                accessControl.AddAccessRule(
                        new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
                                                 FileSystemRights.FullControl,
                                                 InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                 PropagationFlags.None,
                                                 AccessControlType.Allow));

                accessControl.AddAccessRule(
                        new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                                                 FileSystemRights.FullControl,
                                                 InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                                                 PropagationFlags.None,
                                                 AccessControlType.Allow));

                // Protection is turned on and inherited rules are discarded, so afterwards only
                // the two rules above apply. They flow down to every file and subfolder of the
                // backup.
                accessControl.SetAccessRuleProtection(true, false);
                backupDirectory.SetAccessControl(accessControl);
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
