/*
 * Contract for copying and creating directories and for checking whether paths exist or are valid.
 */
namespace Obrotro.Velbelia.Common
{
    public interface IFileSystem
    {
        bool CopyFolder(string sourceDir, string targetDir);
        void CreateDirectory(string path);
        bool DirectoryExists(string path);
        bool FileExists(string path);
        bool PathIsValid(string path);
    }
}
