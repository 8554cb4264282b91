/*
 * Shared values for the install controller: keys for stored data, backup folder names, export file
 * names, file extensions, upgrade codes, feature identifiers and version limits. Every member is
 * const or static readonly, so no field can be reassigned, although the ObsoleteFeatures list can
 * still gain or lose entries.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.InstallController.Constants
{
    public class InstallConstants
    {
        public const string WindowsServiceReadOnlyKey = "WindowsServiceName";
        public const string StartServiceKey = "StartService";
        public const string IsServiceReadOnlyKey = "IsService";
        public const string VirtualPathDataKey = "VirtualPath";
        public const string SiteIDDataKey = "SiteID";
        public const string AccountsBackupFolder = "Accounts";
        public const string DeployFolderKey = "DeployFolder";
        public const string ConfigurationLocationKey = "ConfigLocation";
        /// <summary>
        /// Both export names end in .reg, the registry export file format.
        /// </summary>
        public const string PlatfromRegistryExportFilename = "DeliveryServices.reg";
        public const string ManagementConsoleRegistryExportFilename = "DeliveryServicesManagement.reg";
        /// <summary>
        /// Parsed once when the class is first used; Guid equality ignores letter case, so the
        /// lowercase and uppercase forms here both work.
        /// </summary>
        public static readonly Guid StoreFrontUpgradeCode = new Guid("5a29cf52-7e0f-40a1-b6f6-ceaa47ce86c2");
        public static readonly Guid StoreFrontSingleInstallerUpgradeCode = new Guid("202F4969-335A-4D41-AE0C-71154F4C0C21");

        public const string FrameworkControllerData = "FrameworkControllerData";
        public const string FrameworkRepositoryKey = "DirectoryPath";
        public const string FrameworkInstallDir = "InstallDir";
        public const string FrameworkRepositoryName = "Framework.xml";
        public const string CertificateBackupFolder = "Certificates";
        public const string FrameworkBackupFolder = "Framework";
        public const string InstanceBackupFolder = "Instances";
        public const string RegistryBackupFolder = "Registry";

        /// <summary>
        /// This extension and the two below carry no leading dot, unlike MergeFileExtension, so a
        /// dot must be added when building a file name.
        /// </summary>
        public const string PermissionFileExtension = "permisisons";
        public const string FeatureGroupFileExtension = "grps";
        public const string FeatureGroupFileName = "FeatureGroupMembership";
        public const string WebAppPoolFileExtension = "apppool";
        public const string LogPrefix = "StoreFrontInstallation";
        /// <summary>
        /// Relative path ending in a backslash, so a file name can be appended directly.
        /// </summary>
        public const string LogsPath = @"Admin\logs\";

        public const string PackagesPath = @"FeaturePackages";

        /// <summary>
        /// These include the dot, matching what Path.GetExtension returns.
        /// </summary>
        public const string MergeFileExtension = ".merge";
        public const string XsltFileExtension = ".xslt";

        public static readonly Version Zeus3MaxVersionNumber = new Version("2.2.99.0");

        /// <summary>
        /// These identifiers mix upper and lower case, so string comparisons against them must
        /// ignore case, while parsing them as Guid gives equal values either way.
        /// </summary>
        public const string WebReceiverGuid = "d1f86b08-6a5e-4552-b773-ff7a84edd904";
        public const string DesktopApplianceGuid = "b21f23a2-82a3-4767-ba58-3ceda2b9fe0e";
        public const string PNRSGuid = "030DE786-4C97-4DD1-A03A-DCEF2BB58E8C";
        public const string DazzleResourcesGuid = "5af80ac4-488f-43bb-a162-3cfef90ea5ff";
        public const string CredentialWalletGuid = "dc573003-ee17-4775-a175-39b894536d35";
        public const string WCFWorkflowGuid = "96eb9205-d698-4c0f-96c1-4faec6e6133f";
        public const string ConfigurationReplicationGuid = "E6BB3590-D9BD-4e76-8D4D-A340A8635413";
        public const string SubscriptionsStoreServiceGuid = "43102B74-C9D6-428C-AF31-9A0AF4C14073";
        public const string ClusterManagementGuid = "4A9F261E-DB72-4980-A8CA-09E81927A766";
        public const string AuthenticationCoreGuid = "f6187c57-9ed1-4169-9c81-bfd94c9b1123";
        public const string ClusteredCredentialWalletGuid = "aacd286f-e11c-48a3-a8ac-8020373a0f29";

        public static readonly Version WRZeus3MaxVersionNumber = new Version("1.2.99.0");
        /// <summary>
        /// Equal to the value above but kept as its own field.
        /// </summary>
        public static readonly Version Zeus3StoreFrontSnapshotVersion = new Version("1.2.99.0");
        /// <summary>
        /// Starts empty; the reference cannot be replaced, but its entries are shared by everything
        /// in the process.
        /// </summary>
        public static readonly List<Guid> ObsoleteFeatures = new List<Guid>();
    }
}
