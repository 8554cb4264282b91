/*
 * Puts System.IO calls behind IFileSystem. CopyFolder copies a directory tree recursively and
 * creates target folders as needed. It never overwrites files that already exist at the target,
 * and it reports failure by returning false instead of throwing.
 */
using System;
using System.IO;

namespace Obrotro.Velbelia.Common.Implementation
{
    public class FileSystem : IFileSystem
    {
        public bool CopyFolder(string sourceDir, string targetDir)
        {
            return CopyFolder(new DirectoryInfo(sourceDir), new DirectoryInfo(targetDir));
        }

        public bool CopyFolder(DirectoryInfo source, DirectoryInfo target)
        {
            bool success = true;

            try
            {
                if (!Directory.Exists(target.FullName))
                {
                    Directory.CreateDirectory(target.FullName);
                }

                // Copy each file into it's new directory.
                FileInfo[] fileInfos = source.GetFiles();
                foreach (FileInfo fi in fileInfos)
                {
                    string toFile = Path.Combine(target.ToString(), fi.Name);
                    // Files already at the target are left as they are, so running the copy again
                    // only adds what is missing.
                    if (!File.Exists(toFile))
                    {
                        fi.CopyTo(toFile, false);
                    }
                }

                // Copy each subdirectory using recursion.
                DirectoryInfo[] subDirectoryInfos = source.GetDirectories();
                foreach (DirectoryInfo diSourceSubDir in subDirectoryInfos)
                {
                    DirectoryInfo nextTargetSubDir = target.CreateSubdirectory(diSourceSubDir.Name);

                    // The first subfolder that fails stops the loop. Later sibling folders are not
                    // copied, and false passes up through each level of recursion.
                    if (!CopyFolder(diSourceSubDir, nextTargetSubDir))
                    {                        
                        success = false;
                        break;
                    }
                }
            }
            catch (IOException ex)
            {
                // IO, access and argument errors are logged and turned into false. Other exception
                // types reach the caller.
                VelbeliaLog.Instance.Write(ex.ToString());
                success = false;
            }
            catch (UnauthorizedAccessException ex)
            {
                VelbeliaLog.Instance.Write(ex.ToString());
                success = false;
            }
            catch (ArgumentException ex)
            {
                VelbeliaLog.Instance.Write(ex.ToString());
                success = false;
            }

            return success;
        }

        public void CreateDirectory(string path)
        {
            Directory.CreateDirectory(path);
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public bool PathIsValid(string path)
        {
          // Rejects only null, empty, and paths with characters from GetInvalidPathChars. It does
          // not check whether the path exists.
          return (!string.IsNullOrEmpty(path)) && (path.IndexOfAny(Path.GetInvalidPathChars()) < 0);
        }
    }
}
