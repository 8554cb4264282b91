/*
 * Maps a Delivery Services install directory to its fixed subfolders and files, which are kept as
 * relative paths. The constructor sets the root once. Each computed property joins a relative path
 * onto that root with Path.Combine every time it is read. EnsureFeaturesPathExists creates the
 * features folder through the static helper. Extractor uses FeaturesPath as the parent of its
 * temporary package folders.
 */
using System;
using System.IO;

namespace Obrotro.DeliveryServices.Framework.Install
{
    /// <summary>
    /// Provides access to the Delivery Services file system structure.
    /// </summary>
    public class DSPath
    {
        /// <summary>
        /// The folder constants end in a backslash, so an InstallDir of C:\DS gives FeaturesPath
        /// C:\DS\Features\ with a trailing separator.
        /// </summary>
        public const string ExpandedFeaturesPath = @"Features\";
        public const string FeaturePackagesPath = @"FeaturePackages\";
        public const string FeatureAdminPath = @"Admin\";
        public const string TemplatePath = @"Template\";
        public const string LogsPath = @"Admin\logs\";

        /// <summary>
        /// These paths are relative to an extracted package root, not the install root: Extractor
        /// joins MetadataFile to its temporary directory.
        /// </summary>
        public const string MetadataFile = @"admin\MetaData.xml";
        public const string ManifestFile = @"admin\Manifest.xml";

        public const string ConfigMergeFile = @"web.merge.config";
        public const string ConfigUnmergeFile = @"web.unmerge.config";

        public DSPath(string installDir)
        {
            // Null and empty are both rejected, so every derived path starts from a non-empty
            // root.
            if (String.IsNullOrEmpty(installDir))
                throw new ArgumentNullException("installDir");

            InstallDir = installDir;
        }

        public string InstallDir { get; private set; }

        public string FeaturesPath
        {
            get { return Path.Combine(InstallDir, ExpandedFeaturesPath); }
        }

        public string PackagesPath
        {
            get { return Path.Combine(InstallDir, FeaturePackagesPath); }
        }

        public string LogPath
        {
            get { return Path.Combine(InstallDir, LogsPath); }
        }

        /// <summary>
        /// Creates the folder for the expanded features if does not already exist.
        /// </summary>
        public void EnsureFeaturesPathExists()
        {
            EnsureDirectoryExists(FeaturesPath);
        }

        /// <summary>
        /// Ensure that the specified directory to exist.
        /// </summary>
        public static void EnsureDirectoryExists(string directoryPath)
        {
            if (String.IsNullOrEmpty(directoryPath))
                throw new ArgumentNullException("directoryPath");

            // CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
        }
    }
}
