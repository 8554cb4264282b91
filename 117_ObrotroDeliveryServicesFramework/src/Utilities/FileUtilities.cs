// --------------------------------------------------------------------------------------------------------------------
// <summary>
//   Provides static methods for dealing with file system objects.
// </summary>
// --------------------------------------------------------------------------------------------------------------------

namespace Obrotro.DeliveryServices.Framework.Utilities
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;

    /// <summary>
    /// Provides static methods for dealing with file system objects.
    /// </summary>
    public static class FileUtilities
    {
        /// <summary>
        /// The exclusive access retries count.
        /// </summary>
        public const int ExclusiveAccessRetriesCount = 10;

        /// <summary>
        /// The interval in milliseconds between retries for exclusive access.
        /// </summary>
        public const int ExclusiveAccessRetryInterval = 100;

        #region Methods

        /// <summary>
        /// Traces the contents of a folder for use with debugging.
        /// </summary>
        /// <param name="folderName">The folder name to enumerate the contents of.</param>
        public static void TraceFolderContents(string folderName)
        {
            TraceLine("Contents of folder '{0}':", folderName);
            try
            {
                DirectoryInfo di = new DirectoryInfo(folderName);
                foreach (var file in di.GetFiles())
                {
                    TraceLine("  File '{0}' exists.", file.Name);
                }

                foreach (var folder in di.GetDirectories())
                {
                    TraceLine("  Subfolder '{0}' exists.", folder.Name);
                }

                TraceLine("End of folder contents");
            }
            catch (Exception e)
            {
                TraceLine("Unable to list folder contents: {0}", e);
            }
        }

        /// <summary>
        /// Determines whether the folder has any files or subfolders.
        /// </summary>
        /// <param name="folderName">
        /// The folder.
        /// </param>
        /// <returns>
        /// Returns true if the folder has files or contents.
        /// </returns>
        public static Boolean DoesFolderContainAnything(string folderName)
        {
            var folder = new DirectoryInfo(folderName);
            return !IsEmpty(folder);
        }

        /// <summary>
        /// Determines whether a folder is empty.
        /// </summary>
        /// <param name="directory">
        /// The directory.
        /// </param>
        /// <returns>
        /// True if the folder has no files or subfolders.
        /// </returns>
        public static Boolean IsEmpty(this DirectoryInfo directory)
        {
            // This throws if the directory does not exist. It is an extension method, so
            // DoesFolderContainAnything has the same behaviour.
            return directory.GetDirectories().Length == 0 && directory.GetFiles().Length == 0;
        }
        
        /// <summary>
        /// Safely deletes a file. Doesn't throw exception if file doesn't exist or the parent folder doesn't exists.
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        public static void SafeDelete(string fileName)
        {
            // There is a gap between this check and the delete. If another process removes the
            // file in between, GetAttributes will throw.
            if (!File.Exists(fileName))
            {
                TraceLine("No need to delete file '{0}' as it does not exist.", fileName);
                return;
            }

            // File.Delete fails on read-only files, so the read-only attribute is cleared first.
            SetWriteable(fileName);
            File.Delete(fileName);
        }

        /// <summary>
        /// The set writeable the file or folder
        /// </summary>
        /// <param name="fileName">
        /// The file name.
        /// </param>
        public static void SetWriteable(string fileName)
        {
            FileAttributes attributes = File.GetAttributes(fileName);
            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                System.Diagnostics.Trace.WriteLine(
                    string.Format("Removing readonly flag from '{0}'", fileName));
                // Only the read-only bit is cleared. Hidden, system and the other attributes are
                // kept as they were.
                attributes &= ~FileAttributes.ReadOnly;
                File.SetAttributes(fileName, attributes);
            }
        }

        /// <summary>
        /// Gets the version of a file from its version info resource.
        /// </summary>
        /// <param name="path">The path to the file.</param>
        /// <returns>The version number of the file.</returns>
        public static Version GetFileVersion(string path)
        {
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(path);
            // The four version parts come from the version resource. A file without a resource
            // gives zeros, so the result is 0.0.0.0.
            return new Version(fvi.FileMajorPart, fvi.FileMinorPart, fvi.FileBuildPart, fvi.FilePrivatePart);
        }

        /// <summary>
        /// Determines whether it's possible to get exclusive access to all
        /// of the files of a folder and its subfolders.
        /// </summary>
        /// <param name="folder">The folder to test.</param>
        /// <param name="lockedFilePath">Out parameter containing the path of a locked file.</param>
        /// <returns>True if exclusive access is possible, false otherwise.</returns>
        public static bool CanGetExclusiveAccess(DirectoryInfo folder, out string lockedFilePath)
        {
            lockedFilePath = null;

            // Files are checked before subfolders. Each locked file can take up to about 102
            // seconds of retries before this reports it.
            foreach (var fileInfo in folder.GetFiles())
            {
                if (!CanGetExclusiveAccess(fileInfo.FullName))
                {
                    lockedFilePath = fileInfo.FullName;
                    return false;
                }
            }

            foreach (var subFolder in folder.GetDirectories())
            {
                // The out parameter is set by the recursive call, so the path returned can point
                // into any depth of the tree.
                if (!CanGetExclusiveAccess(subFolder, out lockedFilePath))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Makes one try plus up to ExclusiveAccessRetriesCount retries, doubling the wait each
        /// time. With the defaults that is 100+200+...+51200 ms, about 102 seconds in the worst
        /// case.
        /// </summary>
        public static bool CanGetExclusiveAccess(string fileName)
        {
            var retriesRemaining = ExclusiveAccessRetriesCount;
            var retValue = TryCanGetExclusiveAccess(fileName);
            var nextInterval = ExclusiveAccessRetryInterval;
            while (!retValue && retriesRemaining-- > 0)
            {
                Trace.WriteLine(string.Format("Retrying exclusive access to {0}", fileName));

                // Wait before trying again
                Thread.Sleep(nextInterval);

                // The next wait for exclusive access will take twice as long
                nextInterval *= 2;
                
                retValue = TryCanGetExclusiveAccess(fileName);
            }

            return retValue;
        }

        /// <summary>
        /// Determines whether it's possible to get exclusive access to the specified file.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>True if exclusive access is possible, false otherwise.</returns>
        private static bool TryCanGetExclusiveAccess(string fileName)
        {
            // Opening with no sharing fails if any other handle is open. The handle is closed at
            // once, so a successful result does not keep the file locked.
            using (var result = Win32Api.CreateFile(fileName, FileAccess.ReadWrite, FileShare.None, 0, FileMode.Open, 0, IntPtr.Zero))
            {
                if (result.IsInvalid)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// The trace line.
        /// </summary>
        /// <param name="format">
        /// The format.
        /// </param>
        /// <param name="args">
        /// The args.
        /// </param>
        private static void TraceLine([Localizable(false)]string format, params object[] args)
        {
            Trace.WriteLine(string.Format(format, args));
        }
        #endregion
    }
}
