using System;
using System.IO;
using System.IO.Compression;
using System.Diagnostics;
using System.Linq;
using System.IO.Packaging;
using Obrotro.DeliveryServices.Framework.Feature;
using Obrotro.DeliveryServices.Framework.Interfaces;
using Obrotro.DeliveryServices.Framework.Utilities;
using Obrotro.DeliveryServices.Framework.Properties;

namespace Obrotro.DeliveryServices.Framework.Install.ZipPackage
{
    /// <summary>
    /// General methods to access the DS package components.
    /// </summary>
    public class Extractor : IDisposable
    {
        /// <summary>
        /// Access the package.
        /// </summary>
        /// <exception cref="ArgumentNullException">
        /// param="packageFilePath" is null or empty.
        /// </exception>
        /// <exception cref="FileNotFoundException">
        /// param="packageFilePath" does not exist.
        /// </exception>
        public Extractor(string packageFilePath)
        {
            // Check whether the package file path is valid.
            if (String.IsNullOrEmpty(packageFilePath))
                throw new ArgumentNullException("packageFilePath");

            // Check whether the package file path exists.
            var fileInfo = new FileInfo(packageFilePath);
            // A path naming a directory also fails here, since FileInfo.Exists is false for
            // directories.
            if (!fileInfo.Exists)
                throw new FileNotFoundException("", packageFilePath);

            // Assign the package file.
            PackageFile = fileInfo;
        }

        /// <summary>
        /// Access to the package temporary directory.
        /// </summary>
        public DirectoryInfo TemporaryDirectory { get; private set; }

        /// <summary>
        /// Access to the package file info. Useful to obtain the package file size.
        /// </summary>
        public FileInfo PackageFile { get; private set; }

        /// <summary>
        /// Unpacks the whole package into a new temporary folder and reads its metadata. The folder
        /// stays until Dispose, including when this throws.
        /// </summary>
        public FeatureClass ExtractFeatureClass()
        {
            string installRoot = DSRegistry.GetRegistry().Path.FeaturesPath;
            // A fresh GUID name keeps repeated or concurrent extractions from sharing a folder.
            string tempRootPath = Path.Combine(installRoot, Guid.NewGuid().ToString());

            // create our temp path, where the package is extracted to.
            TemporaryDirectory = new DirectoryInfo(tempRootPath);
            // This must run before ExtractAll, which refuses to run without the folder.
            TemporaryDirectory.Create();

            // Extract all the package contents.
            ExtractAll();

            string metadataFile = Path.Combine(TemporaryDirectory.FullName, DSPath.MetadataFile);

            // check the file exists
            if (!File.Exists(metadataFile))
            {
                // This is thrown after extraction, so the unpacked files remain until Dispose.
                throw new FileNotFoundException(Resources.MetadataFileNotFound, metadataFile);
            }
            Trace.WriteLine(string.Format("[Extractor.ExtractFeature] Metadata file: {0}", metadataFile));

            // load the meta data xml
            FeatureClass meta = null;

            using (FileStream stream = new FileStream(metadataFile, FileMode.Open, FileAccess.Read))
            {
                // load the meta data into our meta object
                var featureMetadata = Metadata.FeatureMetadata.Read(stream);
                if (featureMetadata != null)
                {
                    meta = featureMetadata.FeatureClass;
                }
            }
            // Read throws when featureClass is missing, so null here means the document itself
            // deserialized to nothing.
            if (meta != null)
            {
                // We got the meta data
                Trace.WriteLine(string.Format("[Extractor.ExtractFeatureClass] Class information loaded for Feature: {0} ({1})", meta.Name, meta.Type));
            }
            else
            {
                // No Meta data but we don't care, as it may not exist
                Trace.WriteLine("[Extractor.ExtractFeatureClass] Class information was not loaded");
            }

            return meta;
        }

        private void ExtractAll()
        {
            Trace.WriteLine(string.Format("[Extractor.ExtractAll] Expanding from: {0} to: {1}", PackageFile.FullName, TemporaryDirectory.FullName));

            // check we have both temp path and the package file exist.
            if (!PackageFile.Exists)
            {
                throw new FileNotFoundException(PackageFile.FullName);
            }

            if (!TemporaryDirectory.Exists)
            {
                throw new DirectoryNotFoundException(TemporaryDirectory.FullName);
            }

            // The package is opened read-only and closed before this method returns.
            using (Package package = Package.Open(PackageFile.FullName, FileMode.Open, FileAccess.Read))
            {
                PackagePartCollection packageParts = package.GetParts();

                foreach (PackagePart packageFile in packageParts)
                {
                    string filePath = Uri.UnescapeDataString(packageFile.Uri.OriginalString);
                    // This uses concatenation, not Path.Combine. The part directory starts with a
                    // separator (e.g. \admin), which Path.Combine would treat as rooted and use
                    // alone.
                    string fileDirectory = Path.GetFullPath(TemporaryDirectory.FullName + Path.GetDirectoryName(filePath));
                    string fileName = Path.GetFileName(filePath);
                    // GetFullPath resolves ".." segments, so the check below sees the final
                    // location.
                    string fullFileName = Path.GetFullPath(Path.Combine(fileDirectory, fileName));

                    // Every part must be written below the temporary directory.
                    if (!IsWithinDirectory(TemporaryDirectory.FullName, fullFileName))
                    {
                        // One escaping part aborts the whole extraction. Parts already written
                        // stay on disk until Dispose.
                        throw new InvalidDataException(filePath);
                    }

                    if (!Directory.Exists(fileDirectory))
                    {
                        Directory.CreateDirectory(fileDirectory);
                    }

                    Trace.WriteLine(string.Format("[Extractor.ExtractAll] Extracting {0} to {1}", fileName, fullFileName));

                    // An existing file with the same name is overwritten.
                    using (FileStream destinationFile = new FileStream(fullFileName, FileMode.Create))
                    {
                        using (Stream stream = packageFile.GetStream(FileMode.Open, FileAccess.Read))
                        {
                            CopyStream(stream, destinationFile);
                        }
                    }
                }
            }

            Trace.WriteLine("[Extractor.ExtractAll] Extraction completed");
        }

        private static bool IsWithinDirectory(string directoryPath, string fullPath)
        {
            string root = Path.GetFullPath(directoryPath);
            // The trailing separator stops a sibling such as C:\F\abc-x from matching the root
            // C:\F\abc. The comparison ignores case, as Windows paths do.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private static void CopyStream(Stream source, Stream target)
        {
            // 0x2000 is an 8192-byte copy buffer.
            const int bufSize = 0x2000;
            byte[] buf = new byte[bufSize];
            int bytesRead = 0;
            // Read returns 0 only at the end of the stream. Short reads are fine, since only
            // bytesRead bytes are written.
            while ((bytesRead = source.Read(buf, 0, bufSize)) > 0)
                target.Write(buf, 0, bytesRead);
        }
        
        /// <summary>
        /// Ensure we remove the temporary directory, if not already removed.
        /// </summary>
        public void Dispose()
        {
            if(TemporaryDirectory != null)
            {
                // (Re)sync the timestamps and statuses of the file/dir.
                TemporaryDirectory.Refresh();

                if(TemporaryDirectory.Exists)
                {
                    // Deletes recursively, removing every extracted file.
                    TemporaryDirectory.Delete(true);
                }
            }

            // A second Dispose call finds null and does nothing.
            TemporaryDirectory = null;
        }
    }
}
