using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.IO;
using System.IO.Packaging;
using Obrotro.DeliveryServices.Framework.Utilities;

namespace Obrotro.DeliveryServices.Framework.Install.Metadata
{
    [Serializable]
    public class FolderDTO
    {
        public FolderDTO()
        {
            Name = "";
            // Folders default authFlags to -1, while files default to 0. An element without the
            // attribute keeps -1.
            AuthFlags = -1;
        }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("authFlags")]
        public long AuthFlags { get; set; }

        [XmlAttribute("replicate")]
        public bool Replicate { get; set; }

        /// <summary>
        /// Files and Folders stay null when their element is absent, and both tree walks check for
        /// that.
        /// </summary>
        [XmlArray("files")]
        [XmlArrayItem("file")]
        public FileDTO[] Files { get; set; }

        [XmlArray("folders")]
        [XmlArrayItem("folder")]
        public FolderDTO[] Folders { get; set; }

        /// <summary>
        /// Recursively searches a directory tree looking for loaded assemblies.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="loadedAssemblies">(out)The list of loaded assemblies.</param>
        public void FindLoadedAssemblies(string path, IList<string> loadedAssemblies)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            if (loadedAssemblies == null)
            {
                throw new ArgumentNullException("loadedAssemblies");
            }

            string filePath;
  
            // examine the folders containing files
            if (this.Files != null)
            {
                foreach (FileDTO file in this.Files)
                {
                    // Each path is built from the metadata names. For example, path C:\F with file
                    // a.dll gives C:\F\a.dll.
                    filePath = Path.Combine(path, file.Name);

                    if (CodeLibraryUtilities.IsAssemblyLoaded(filePath))
                    {
                        // Results are appended to the caller's list, which is never cleared, so
                        // repeated calls accumulate entries.
                        loadedAssemblies.Add(filePath);
                    }
                }
            }

            string directoryPath;

            // examine the folders containing folders
            if (this.Folders != null)
            {
                foreach (FolderDTO folder in this.Folders)
                {
                    directoryPath = Path.Combine(path, folder.Name);

                    // Each subfolder resolves against its parent's path, so recursion depth
                    // follows the nesting in the metadata.
                    folder.FindLoadedAssemblies(directoryPath, loadedAssemblies);
                }
            }
        }

        /// <summary>
        /// Get the full path of all the files to be installed (according to the metadata.xml file in the downloaded package)
        /// </summary>
        /// <param name="fromPath">The root of the downloaded package</param>
        /// <returns>List of all the files that will be installed (aclulate from the metadata.sml)</returns>
        public List<string> GetFullFileList(string fromPath)
        {
            if(String.IsNullOrEmpty(fromPath))
            {
                throw new ArgumentNullException(fromPath);
            }

            List<string> files = new List<string>();
            // Depth-first order: a folder's own files come before those of its subfolders, and
            // subfolders follow metadata order.
            GetFileList(fromPath, files);
            return files;
        }

        /// <summary>
        /// Recursive method that recurses the download DS package folder structure and pull out the full paths of all the files.
        /// </summary>
        /// <param name="fromPath">The startiung (root) folder.</param>
        /// <param name="files">(out)The list of files found.</param>
        private void GetFileList(string fromPath, List<string> files)
        {
            if (String.IsNullOrEmpty(fromPath))
            {
                throw new ArgumentNullException(fromPath);
            }

            if (this.Files != null)
            {
                foreach (FileDTO file in this.Files)
                {
                    // Names are joined without checking, so a rooted or ".." name leads outside
                    // fromPath.
                    files.Add(Path.Combine(fromPath, file.Name));
                }
            }

            if (this.Folders != null)
            {
                foreach (FolderDTO folder in this.Folders)
                {
                    // The list is shared across the whole recursion, and each level adds to it.
                    folder.GetFileList(Path.Combine(fromPath, folder.Name), files);
                }
            }
        }

    }
}
