using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using Obrotro.DeliveryServices.ConfigurationReplication.Contract;
using Obrotro.DeliveryServices.ConfigurationReplication.Exceptions;
using Obrotro.DeliveryServices.ConfigurationReplication.Helpers;
using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell;
using Obrotro.DeliveryServices.ConfigurationReplication.Properties;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.Framework.Deployment.Utilities;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Feature.Exceptions;
using Obrotro.DeliveryServices.Framework.Feature.Interfaces;
using Obrotro.DeliveryServices.Framework.Install.Metadata;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Tenant;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Security.Certificates.Abstractions;
using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
using Obrotro.DeliveryServices.ServiceLocator;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace Obrotro.DeliveryServices.ConfigurationReplication.BL
{
    /// <summary>
    /// Server-side Server Configuration interface
    /// </summary>
    public class ServerConfiguration : IServerConfiguration
    {
        #region Constants and Fields

        /// <summary>
        /// Configuration replication feature class ID
        /// </summary>
        public const string ConfigurationReplicationFeatureId = "E6BB3590-D9BD-4e76-8D4D-A340A8635413";

        /// <summary>
        /// Framework controller
        /// </summary>
        private readonly IFrameworkController frameworkController;

        /// <summary>
        /// ServerConfiguration Tracer
        /// </summary>
        private static readonly Tracer Tracer = ConfigurationReplicationTracer.Tracer;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initialises a new ServerConfiguration
        /// </summary>
        /// <param name="controller">
        /// The framework Controller
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// If the controller is null
        /// </exception>
        public ServerConfiguration(IFrameworkController controller)
        {
            if (controller == null)
            {
                // The error is traced before it is thrown so construction failures show in the
                // trace log.
                var ex = new ArgumentNullException("controller", Resources.ServerConfiguration_ArgumentNullMessage);
                Tracer.WriteError("ServerConfiguration: Exception initialising new ServerConfiguaration {0}", ex);

                throw ex;
            }

            Tracer.WriteVerbose("ServerConfiguration: Initialising Server Configuration Framework Controller");
            this.frameworkController = controller;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the FrameworkController
        /// </summary>
        protected IFrameworkController FrameworkController
        {
            get { return this.frameworkController; }
        }

        #endregion

        /// <summary>
        /// Returns the xml feature configuration for the selected feature instance
        /// </summary>
        /// <param name="instanceId">
        /// instance unique identifier
        /// </param>
        /// <returns>
        /// Returns the configuration xml
        /// </returns>
        public string FeatureConfigurationFile(Guid instanceId)
        {
            string replicationFileInfo;

            var instance = this.GetFeatureInstance(instanceId);

            if (instance.Data.ContainsKey("ConfigLocation"))
            {
                string fileName = instance.Data["ConfigLocation"];

                try
                {
                    if (Tracer.TraceVerbose)
                    {
                        Tracer.WriteVerbose("ServerConfiguration::FeatureConfigurationFile: Reading stream for Feature instance config file. Id = {0}, Path = {1}", instanceId.ToString(), fileName);
                    }

                    if (File.Exists(fileName))
                    {
                        using (var stream = new StreamReader(fileName))
                        {
                            replicationFileInfo = stream.ReadToEnd();
                        }                        
                    }
                    else
                    {
                        Tracer.WriteWarning("ServerConfiguration::FeatureConfigurationFile: The config file requested does not exist '{0}'", fileName);
                        // A missing file gives an empty string rather than an error; a missing
                        // ConfigLocation key throws instead.
                        return string.Empty;
                    }
                    
                }
                catch (Exception ex)
                {
                    // Any read failure, such as access denied, is wrapped so callers see one
                    // exception type with the instance id.
                    var exc = new ClassConfigurationUnavailable(instanceId, Resources.ServerConfiguration_FeatureConfigurationFile_UnableToRead, ex);
                    Tracer.WriteError("ServerConfiguration::FeatureConfigurationFile: Exception reading feature configuration {0}", exc);
                    throw exc;
                }
            }
            else
            {
                var exc = new FeatureConfigurationNotExist(instanceId, Resources.ServerConfiguration_FeatureConfigurationFile_DoesNotHaveConfiguration, null);

                Tracer.WriteError("ServerConfiguration::FeatureConfigurationFile: Exception reading feature configuration {0}", exc);

                throw exc;
            }

            return replicationFileInfo;
        }

        /// <summary>
        /// Returns a list of tenants installed on the server
        /// </summary>
        /// <returns>
        /// Returns a list of tenants installed on server
        /// </returns>
        public FrameworkTenantsInfo GetFrameworkTenants()
        {
            var returnCollection = new FrameworkTenantsInfo();

            Tracer.WriteVerbose("ServerConfiguration::GetFrameworkTenants: Retrieving installed tenants");

            returnCollection.AddRange(
                this.FrameworkController.Tenants.Select((ReadonlyFrameworkTenant tenant) =>
                                                        {
                                                            return new FrameworkTenantInfo(tenant);
                                                        }));

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ServerConfiguration::GetFrameworkTenants: Retreived installed tenants. Count = {0}", returnCollection.Count);
            }

            return returnCollection;
        }

        /// <summary>
        /// Gets a list of FeatureClasses installed on the server
        /// </summary>
        /// <returns>
        /// Returns a list of FeatureClasses installed on the server
        /// </returns>
        public FeatureClassesInfo InstalledFeatureClasses(IAccountManager directoryQuery)
        {
            if (directoryQuery == null)
            {
                var ex = new ArgumentNullException("directoryQuery", Resources.ServerConfiguration_InstalledFeatureClassesArgumentNullMessage);
                Tracer.WriteError("ServerConfiguration::InstalledFeatureClasses: Exception querying features {0}", ex);

                throw ex;
            }

            var returnCollection = new FeatureClassesInfo();

            Tracer.WriteVerbose("ServerConfiguration::InstalledFeatureClasses: Retrieving installed Feature classes");

            returnCollection.AddRange(this.FrameworkController.FeatureClasses.Select((FeatureClass featureClass) =>
                                                                                     {
                                                                                         return new FeatureClassInfo(featureClass);    
                                                                                     }).Where((FeatureClassInfo fCls) => fCls.Type != new Guid(ConfigurationReplicationFeatureId))); // Get rid of the config replication feature class always

            foreach (FeatureClassInfo fc in returnCollection)
            {
                foreach (DirectoryGroup dg in fc.DirectoryGroups)
                {
                    if (Tracer.TraceVerbose)
                    {
                        Tracer.WriteVerbose("ServerConfiguration::InstalledFeatureClasses: Retrieving users for group. Name = {0}", dg.Name);
                    }

                    // retrieve the user info for the groups on the feature class
                    var users = directoryQuery.GetAccountsForGroup(dg.Name);

                    dg.AppPools = users.ApplicationPools;
                    dg.UserAccounts = users.UserAccounts;
                }
            }

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ServerConfiguration::InstalledFeatureClasses: Retreived installed Feature classes. Count = {0}", returnCollection.Count);
            }

            return returnCollection;
        }

        /// <summary>
        /// Retrieves a list of instantiated feature classes on the server
        /// </summary>
        public FeatureInstancesInfo InstantiatedFeatureClasses()
        {
            var returnCollection = new FeatureInstancesInfo();
            
            Tracer.WriteVerbose("ServerConfiguration::InstantiatedFeatureClasses: Retrieving Feature class instances");

            returnCollection.AddRange(
                this.FrameworkController.FeatureInstances.Select((IFeatureInstance featureInstance) =>
                                                                  {
                                                                      return new FeatureInstanceInfo(featureInstance);
                                                                  }).Where((FeatureInstanceInfo fInst) => fInst.ClassType != new Guid(ConfigurationReplicationFeatureId)));

            // Only root instances with a ConfigLocation are hashed, because
            // FeatureConfigurationFile needs that key on the instance it reads.
            foreach (FeatureInstanceInfo fi in returnCollection.Where(inst => inst.ParentInstance == Guid.Empty && inst.Data != null && inst.Data.ContainsKey("ConfigLocation")))
            {
                if (Tracer.TraceVerbose)
                {
                    Tracer.WriteVerbose("ServerConfiguration::InstantiatedFeatureClasses: Generating configuration HashCode for instance {0}", fi.Id.ToString());
                }

                // Generate hash code from the configuration file then discard it to manage memory, 
                // Hash only if the request is for the root feature instance, else it will fail (not by design, but doesn't make sense to include config files for child)                
                string featureConfigLocationFile = this.FeatureConfigurationFile(fi.Id);
                // An instance whose config file is missing hashes the empty string, so peers still
                // get a comparable value.
                fi.ConfigurationFileHashCode = GenerateHashCode(featureConfigLocationFile);
            }

            // Every instance, child or root, gets its replicated file list; a missing class or
            // root makes the whole listing fail.
            returnCollection.ForEach(inst => inst.ReplicatedFileData = this.GetFeatureInstanceFileData(inst.Id));

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ServerConfiguration::InstantiatedFeatureClasses: Retreived instantiated Feature classes. Count = {0}", returnCollection.Count);
            }

            return returnCollection;            
        }

        /// <summary>
        /// Gets a list of certificates that are missing from local certificate store
        /// </summary>
        /// <param name="excludeCertThumbprints">
        /// List of thumbprints to exclude</param>
        /// <param name="remoteHost">
        /// The remote Host that will be receiving the data. This is used to encryot the certificates so only the remote host machine may use
        /// </param>
        /// <returns>
        /// A list of certificates that are missing from the local certificate store excluding the passed in thumbrints
        /// </returns>
        public CertificatesInfo GetMissingStoreCertificates(List<string> excludeCertThumbprints, string remoteHost)
        {
            if (String.IsNullOrEmpty(remoteHost))
            {
                var ex = new ArgumentNullException("remoteHost", Resources.ConfigurationSync_GetMissingStoreCertificatesHostnameNullMessage);
                Tracer.WriteError("ServerConfiguration::GetMissingStoreCertificates: Exception querying certificates {0}", ex);

                throw ex;
            }

            Tracer.WriteVerbose("ServerConfiguration::GetMissingStoreCertificates: initiated");
            var returnValue = new CertificatesInfo(ServerInfo.LocalServer.Hostname);

            // get a list of missing certificates
            ICertificateStore cs = new Obrotro.DeliveryServices.Security.Certificates.Abstractions.CertificateStoreBase();

            // The exclusion list must not be null; certificates whose thumbprints the caller
            // already has are skipped, so only the missing ones are exported.
            IEnumerable<X509Certificate2> certificateCollection = cs.Certificates.Where(cer => !excludeCertThumbprints.Contains(cer.Thumbprint));
            // All local thumbprints are reported, including excluded ones, so the caller can
            // compare the full store.
            returnValue.AllStoreThumbprints.AddRange(cs.Certificates.Select(ce => ce.Thumbprint));

            foreach (var cert in certificateCollection)
            {
                // first export the entire certificate as an exportable certificate
                byte[] exportedCert;
                // The export includes the private key where one is exportable; the raw PFX never
                // leaves this method unencrypted.
                try
                {
                    exportedCert = cert.Export(X509ContentType.Pfx);
                }
                catch (CryptographicException)
                {
                    exportedCert = cert.Export(X509ContentType.Cert);
                }

                // Encrypt and Sign the certificate for the remote host
                var crypto = new ClusterCrypto(new ConfigurationReaderBL(), cs);
                // Encryption is per remote host, so the payload is only usable by the host named
                // in remoteHost.
                byte[] encryptedSignedCert = crypto.EncryptAndSign(remoteHost, exportedCert);

                // Create the CertificateInfo
                var certInfo = new CertificateInfo { Certificate = encryptedSignedCert};

                returnValue.Certificates.Add(certInfo);

                // process private security
                var csp = cert.PrivateKey as RSACryptoServiceProvider;

                // Certificates without an RSA CSP key still go out, just with no account
                // permissions.
                if (csp != null)
                {
                    AuthorizationRuleCollection acl = csp.CspKeyContainerInfo.CryptoKeySecurity.GetAccessRules(true, true, typeof (NTAccount));

                    // Only domain-qualified or machine-qualified accounts, which contain a
                    // backslash, are passed on; bare names such as "Everyone" are dropped.
                    foreach (AuthorizationRule rule in acl.Cast<AuthorizationRule>().Where(acc => acc.IdentityReference.Value.IndexOf("\\") != -1))
                    {
                        certInfo.AccountPermissions.Add(rule.IdentityReference.Value);
                    }
                }
            }

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ServerConfiguration::GetMissingStoreCertificates: exported {0} certificates", returnValue.Certificates.Count);
            }

            return returnValue;
        }

        /// <summary>
        /// Retrieve the FrameworkProperties and the list of all replicated folders
        /// </summary>
        /// <returns>
        /// Returns the list of Framework properties and the list of replicated folders
        /// </returns>
        public FrameworkLevelProperties GetFrameworkProperties()
        {
            var flp = new FrameworkLevelProperties();

            Tracer.WriteVerbose("ServerConfiguration::GetFrameworkProperties: Retrieving Framework properties");
            var propertyKeys = this.FrameworkController.FrameworkPropertyNames;

            // A property name listed twice would make ToDictionary throw ArgumentException.
            flp.Properties = propertyKeys.ToDictionary(prop => prop, prop => this.FrameworkController.GetFrameworkProperty(prop));

            // Gets all the replicated folders
            foreach (var folder in this.FrameworkController.ReplicatedFolderNames)
            {
                
                var contents = new List<string>();
                // Missing folders contribute no files but are still listed as empty replicated
                // folders.
                GetDirectoryContents(new DirectoryInfo(folder), contents);

                var rep = new ReplicatedFolder { Name = folder };

                foreach (var file in contents)
                {
                    Tracer.WriteInformation("ServerConfiguration::GetFrameworkProperties: Getting '{0}' file information.", file); 
                    var fileInfo = new FileInfo(file);
                    // Files removed between listing and this check are logged and skipped rather
                    // than failing the whole call.
                    if (fileInfo.Exists)
                    {
                        var info = new ReplicationFileInfo
                        {
                            Filename =
                                file,
                            FileSize =
                                fileInfo.Length,
                            LastModified =
                                fileInfo.LastWriteTime
                        };

                        rep.ReplicationFiles.Add(info);
                    }
                    else
                    {
                        Tracer.WriteVerbose("ServerConfiguration::GetFrameworkProperties: Unable to retrieve file '{0}' from the replicating folder as it does not exist.", file);
                    }

                    
                }

                flp.ReplicationFolders.Add(rep);
            }

            Tracer.WriteInformation("ServerConfiguration::GetFrameworkProperties: Found {0} properties and {1} folders.", flp.Properties.Count, flp.ReplicationFolders.Count);
            return flp;
        }

        /// <summary>
        /// Gets the replicated file data for the requested feature instance
        /// </summary>
        /// <param name="instanceId">
        /// The instance Id.
        /// </param>
        /// <returns>
        /// Returns a ReplicationFileInfos with all replication files and deployment folder root folder
        /// </returns>
        public ReplicationFileInfos GetFeatureInstanceFileData(Guid instanceId)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ServerConfiguration::GetFeatureInstanceFileData: Getting feature instance file data for instance {0}", instanceId);    
            }
            
            var instance = this.GetFeatureInstance(instanceId);
            var featureClass = this.FrameworkController.GetClass(instance.ClassType);

            var info = new ReplicationFileInfos();

            // File data is always located through the root instance's DeployFolder, since child
            // instances are deployed under their root.
            var root = this.GetRootInstance(instance);
            // Classes without template files, or roots without DeployFolder, give an empty
            // ReplicationFileInfos with no DeployDirectory.
            if (featureClass.TemplateFiles != null && root.Data.ContainsKey("DeployFolder"))
            {
                // Recursively enumerate all folders
                var deployFolder = root.Data["DeployFolder"];
                info.DeployDirectory = deployFolder;
                RecurseInstanceForReplication(featureClass.TemplateFiles, info, string.Empty, deployFolder);
            }

            return info;
        }

        /// <summary>
        /// Gets the replicated file data for the requested feature instance
        /// </summary>
        /// <param name="instanceId">
        /// The instance Id.
        /// </param>
        /// <param name="templatePath">
        /// The template Path.
        /// </param>
        /// <returns>
        /// Returns ReplicationFileInfo for a single file for a Feature instance only
        /// </returns>
        public ReplicationFileInfo GetInstanceFile(Guid instanceId, string templatePath)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ServerConfiguration::GetInstanceFile: Getting feature instance file {0} for instance {1}", templatePath, instanceId);
            }

            if (String.IsNullOrEmpty(templatePath))
            {
                throw new ArgumentNullException("templatePath");
            }

            // Any ".." anywhere is refused, including in names like "a..b", so the template path
            // can only ever resolve under the instance deploy folder.
            if (templatePath.Contains(".."))
            {
                // cannot accept relative paths as this is a security hole
                throw new ArgumentException("templatePath");
            }

            var returnFileInfo = new ReplicationFileInfo();

            var instance = this.GetFeatureInstance(instanceId);
            var featureClass = this.FrameworkController.GetClass(instance.ClassType);
            var root = this.GetRootInstance(instance);

            if (featureClass.TemplateFiles != null)
            {
                // get the instance name (Root path)
                var instancePath = root.Data["DeployFolder"];
                var templateFolder = featureClass.TemplateFiles.Name;

                // FeatureClassFolderPath = "SecureAccess"
                // InstanceFolderPath = "C:\Deployment\SecureAccess"
                // TemplateFolder = "(^.*?[/\\\\])?SecureAccess"
                var regex = new Regex(templateFolder);
                if (!regex.IsMatch(templatePath))
                {
                    throw new ArgumentException("templatePath");
                }

                // We now have a template folder that is the actual installation path
                // Replace it with the template path folder providing it's security context
                var actualFile = regex.Replace(templatePath, instancePath, 1);

                // get the FileInfo for the requested replication file
                var fileInfo = new FileInfo(actualFile);

                if (fileInfo.Exists)
                {

                    // The reply echoes the caller's template-relative path rather than the
                    // physical path, so the receiving host can map it onto its own DeployFolder.
                    returnFileInfo.Filename = templatePath;
                    returnFileInfo.LastModified = fileInfo.LastWriteTime;
                    returnFileInfo.FileData = FileToByteArray(fileInfo.FullName);
                    returnFileInfo.FileSize = fileInfo.Length;
                }
                else
                {
                    Tracer.WriteVerbose("ServerConfiguration::GetInstanceFile: Unable to find file {0} for instance '{0}'", actualFile);
                }
            }
            

            return returnFileInfo;
        }

        /// <summary>
        /// Gets the specified replication file
        /// </summary>
        /// <param name="file">
        /// file from which to instantiate the fileInfo object and retreive the properties to return
        /// </param>
        /// <returns>
        /// Returns replication files info
        /// </returns>
        public ReplicationFileInfo GetReplicationFile(string file)
        {
            // Only full local paths are accepted; relative or other paths fail before any folder
            // check or disk access.
            if (!file.IsFullLocalPath())
            {
                throw new ArgumentOutOfRangeException("file");
            }

            Tracer.WriteVerbose("ServerConfiguration::GetReplicationFile: Reading file '{0}' for replication.", file);

            var rep = new ReplicationFileInfo();

            // First check if this is actually in a replicated folder
            var folders = this.FrameworkController.ReplicatedFolderNames;
            // A file passes only if its path lies under a replicated folder, compared
            // ignoring case, and holds no "..". The folder name is matched up to a path
            // separator, so a folder "C:\Rep" does not admit "C:\Replica\x".
            var isValidReplicationFile = folders.Any(folder => file.StartsWith(folder.TrimEnd('\\', '/') + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase) && !file.Contains(".."));

            if (!isValidReplicationFile)
            {
                var ex = new ReplicationFileInvalidLocation(Resources.ReplicationFileInvalidLocationError);
                Tracer.WriteError("ServerConfiguration::GetReplicationFile: Exception reading replication file {0}", ex);

                throw ex;
            }
            
            var fileInfo = new FileInfo(file);
            if (fileInfo.Exists)
            {
                rep.Filename = fileInfo.FullName;
                rep.FileData = FileToByteArray(fileInfo.FullName);
                rep.LastModified = fileInfo.LastWriteTime;
                rep.FileData = FileToByteArray(fileInfo.FullName);
                rep.FileSize = fileInfo.Length;
            }
            else
            {
                Tracer.WriteVerbose("ServerConfiguration::GetReplicationFile: Unable to find file rqeuested: '{0}'.", file);
            }

            return rep;
        }        

        /// <summary>
        /// Recursively goes through passed in directory and looks for any files
        /// </summary>
        /// <param name="source">
        /// Sets the source directory for checking when a file is written
        /// </param>
        /// <param name="fileListing">
        /// File listing with absolute paths
        /// </param>
        private static void GetDirectoryContents(DirectoryInfo source, List<string> fileListing)
        {
            if (!source.Exists)
            {
                return;
            }

            foreach (DirectoryInfo subdir in source.GetDirectories())
            {
                GetDirectoryContents(subdir, fileListing);
            }

            // Files of subfolders are listed before this folder's own files.
            fileListing.AddRange(source.GetFiles().Select(file => file.FullName));
        }

        /// <summary>
        /// Generates a hash code from a string
        /// </summary>
        /// <param name="hashString">
        /// The string to be converted into a hash
        /// </param>
        /// <returns>
        /// The hashcode string
        /// </returns>
        private static string GenerateHashCode(string hashString)
        {
            var enc = new UTF8Encoding();
            byte[] hashBytes = enc.GetBytes(hashString);

            // The hash algorithm comes from the service locator; output is hyphenated hex, such as
            // "0A-1B-...".
            HashAlgorithm digest = ServiceLocation.GetInstance<HashAlgorithm>();
            string hashOutput = BitConverter.ToString(digest.ComputeHash(hashBytes));

            return hashOutput;
        }

        /// <summary>
        /// Recursive which, given a Folder Template, will pull all of the folders and files that are
        /// identifed for replication.
        /// </summary>
        /// <param name="folder">
        /// Template Folder from FeatureClass.TemplateFiles
        /// </param>
        /// <param name="files">
        /// A collection of ReplicationFileInfo objects which have Filename, LastModified, and FileSize supplied as directories are infinitely iterated 
        /// </param>
        /// <param name="path">
        /// In order to appropriately denote the path of each file do not supply the Path parameter - all folders are relative to the top-most folder in the template file.
        /// For example, if your template file looks like this: 
        /// 
        /// [/Secure Gateway]
        ///     [/Logs NoRef]
        ///         <File Name="Traces.txt" />
        /// 
        /// and your DeployFolder location is F:\Deployment then the consuming class should check the ReplicationFileInfo Filename property for:
        /// 
        /// Secure Gateway\Logs NoRef\Traces.txt
        /// and relate it to the physical DeployFolder path.
        /// </param>
        /// <param name="physicalPath">
        /// Set this to the deployfolder location on the local machine
        /// </param>
        /// <remarks>
        /// This cmdlet also supresses all directories and files where Replicate=false as per exercise - we want to only ship directories which are identified for replication.
        /// </remarks>
        private static void RecurseInstanceForReplication(FolderDTO folder, ReplicationFileInfos files, string path, string physicalPath)
        {
            // Ensure we have the trailing backslash in all physical paths
            if (!physicalPath.EndsWith("\\"))
            {
                physicalPath += "\\";
            }

            // tempPath always ends in a backslash; it is the template-relative prefix of this
            // folder, for example "Secure Gateway\Logs NoRef\".
            var tempPath = Path.Combine(path, folder.Name) + "\\";

            if (folder.Files != null)
            {
                // Fetch any files which must be replicated and include them in the returned ReplicationFileInfos
                foreach (FileDTO fi in folder.Files.Where(fi => fi.Replicate))
                {
                    string combinedPath = Path.Combine(tempPath, fi.Name);
                    // This maps the template-relative path onto the physical folder by text
                    // replacement. For tempPath "Secure Gateway\" and physicalPath
                    // "F:\Deployment\", "Secure Gateway\a.txt" becomes "F:\Deployment\a.txt".
                    string replicationFile = combinedPath.Replace(tempPath, physicalPath);

                    // Inform the client that we tried to replicate this file so they can do additional processing (as per GetInstanceFile)
                    var file = new FileInfo(replicationFile);
                    Tracer.WriteVerbose("ServerConfiguration::RecurseInstanceForReplication: Reading file '{0}'", file.FullName);

                    if (file.Exists)
                    {

                        files.Add(new ReplicationFileInfo { Filename = combinedPath, LastModified = file.LastWriteTime, FileSize = file.Length });
                    }
                    else
                    {
                        Tracer.WriteVerbose("ServerConfiguration::RecurseInstanceForReplication: Cannot find file '{0}'", file.FullName);
                    }
                }
            }

            if (folder.Folders != null)
            {
                // Enumerate secondary level folders but only return client to instance level
                foreach (FolderDTO f in folder.Folders)
                {
                    // If we're told to replicate this folder (including file contents) then we already know the file names - so we
                    // enumerate files and return sub-directories only
                    if (f.Replicate)
                    {
                        // A folder marked Replicate is sent whole: every file beneath it, at any
                        // depth, is listed without consulting its template children.
                        // Directory.GetFiles throws if the folder is missing.
                        var sf = Path.Combine(physicalPath, f.Name);
                        var fileListing = Directory.GetFiles(sf, "*.*", SearchOption.AllDirectories);

                        // Each physical path is turned back into a template-relative name by
                        // swapping the physical prefix for tempPath, so the client gets the same
                        // naming as for single files.
                        files.AddRange(fileListing.Select(file => new {file, templatePath = file.Replace(physicalPath, tempPath)}).Select(c => new {c, fi = new FileInfo(c.file)}).Where(c => c.fi.Exists).Select(
                            c =>
                            new ReplicationFileInfo { Filename = c.c.templatePath, LastModified = c.fi.LastWriteTime, FileSize = c.fi.Length }));
                    }
                    else
                    {
                        // A folder not marked Replicate is descended into, so only its own flagged
                        // files and flagged subfolders are shipped.
                        RecurseInstanceForReplication(f, files, tempPath, Path.Combine(physicalPath, f.Name));
                    }
                }
            }

        }

        /// <summary>
        /// Converts a passed in fileName to a ByteArray
        /// </summary>
        /// <param name="fileName">
        /// The file Name as the array to convert
        /// </param>
        /// <returns>
        /// Returns a byte[] array from the file name
        /// </returns>
        private static byte[] FileToByteArray(string fileName)
        {
            Tracer.WriteVerbose("ServerConfiguration::FileToByteArray: Converting FileToByteArray for file '{0}'", fileName);

            byte[] buffer;
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                using (BinaryReader br = new BinaryReader(fs))
                {
                    // The cast limits reading to files under 2 GB; larger lengths overflow the
                    // int.
                    int numBytes = (int)new FileInfo(fileName).Length;
                    buffer = br.ReadBytes(numBytes);
                }
            }
            return buffer;
        }

        /// <summary>
        /// Gets a referenced feature instance
        /// </summary>
        /// <param name="instanceId">
        /// The instance Id.
        /// </param>
        /// <returns>
        /// Return an IFeatureInstance
        /// </returns>
        /// <exception cref="FeatureClassNotFoundException">
        /// If the feature class is not found an exception is thrown
        /// </exception>
        private IFeatureInstance GetFeatureInstance(Guid instanceId)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ServerConfiguration::GetFeatureInstance: Retrieving Feature instance {0}", instanceId.ToString());
            }

            var instance = this.FrameworkController.GetInstance(instanceId);
            if (instance == null)
            {
                // A missing instance is reported with the instance id placed in FeatureId.
                throw new FeatureClassNotFoundException { FeatureId = instanceId };
            }

            return instance;
        }

        /// <summary>
        /// Returns the root instance based on the child instance
        /// </summary>
        /// <param name="instance">
        /// the IFeatureInstance
        /// </param>
        /// <returns>
        /// Returns the root IFeatureInstance
        /// </returns>
        private IFeatureInstance GetRootInstance(IFeatureInstance instance)
        {
            if (instance.ParentInstance == Guid.Empty)
            {
                return instance;
            }

            // Walks parent links up to the instance whose ParentInstance is Guid.Empty.
            // GetInstance is called directly here, so a missing parent gives null rather than
            // FeatureClassNotFoundException.
            return this.GetRootInstance(this.FrameworkController.GetInstance(instance.ParentInstance));
        }
    }
}
