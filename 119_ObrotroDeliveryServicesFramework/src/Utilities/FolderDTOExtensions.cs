using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Obrotro.DeliveryServices.Framework.Deployment.Steps.Exceptions;
using Obrotro.DeliveryServices.Framework.Install.Metadata;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities
{
    /// <summary>
    /// Copies and removes the files that a feature's template folder metadata lists.
    /// </summary>
    public static class FolderDTOExtensions
    {
        /// <summary>
        /// Copies the listed files and folders from the source to the target folder, creating the
        /// folders that are missing. Each file copied and folder created is added to the lists, so a
        /// failure part way can be undone. An existing file is only replaced when overwrite is set.
        /// </summary>
        public static void CopyTemplateFiles(this FolderDTO folder, DirectoryInfo source, DirectoryInfo target,
            List<string> copiedFiles, List<string> createdFolders, bool overwrite)
        {
            target.Refresh();
            if (!target.Exists)
            {
                target.Create();
                createdFolders.Add(target.FullName);
            }

            if (folder.Files != null)
            {
                foreach (FileDTO file in folder.Files)
                {
                    string sourceFile = Path.Combine(source.FullName, file.Name);
                    string targetFile = Path.Combine(target.FullName, file.Name);
                    if (File.Exists(targetFile) && !overwrite)
                    {
                        throw new FileOverwriteException { SourceFile = sourceFile, TargetFile = targetFile };
                    }

                    Trace.WriteLine(string.Format("CopyTemplateFiles: {0} to {1}", sourceFile, targetFile));
                    File.Copy(sourceFile, targetFile, overwrite);
                    copiedFiles.Add(targetFile);
                }
            }

            if (folder.Folders != null)
            {
                foreach (FolderDTO subFolder in folder.Folders)
                {
                    subFolder.CopyTemplateFiles(new DirectoryInfo(Path.Combine(source.FullName, subFolder.Name)),
                        new DirectoryInfo(Path.Combine(target.FullName, subFolder.Name)), copiedFiles, createdFolders, overwrite);
                }
            }
        }

        /// <summary>
        /// Deletes the listed files from the target folder, and each listed subfolder that is left
        /// empty; the target folder itself stays.
        /// </summary>
        public static void RemoveTemplateFiles(this FolderDTO folder, DirectoryInfo target)
        {
            if (folder.Folders != null)
            {
                foreach (FolderDTO subFolder in folder.Folders)
                {
                    var subTarget = new DirectoryInfo(Path.Combine(target.FullName, subFolder.Name));
                    subFolder.RemoveTemplateFiles(subTarget);
                    subTarget.Refresh();
                    if (subTarget.Exists && subTarget.GetFileSystemInfos().Length == 0)
                    {
                        subTarget.Delete();
                    }
                }
            }

            if (folder.Files != null)
            {
                foreach (FileDTO file in folder.Files)
                {
                    string targetFile = Path.Combine(target.FullName, file.Name);
                    if (File.Exists(targetFile))
                    {
                        Trace.WriteLine("RemoveTemplateFiles: " + targetFile);
                        File.Delete(targetFile);
                    }
                }
            }

        }
    }
}
