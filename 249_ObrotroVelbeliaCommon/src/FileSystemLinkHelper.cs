/*
 * Creates file-system links through the Windows kernel32 link functions and picks the kind of link
 * from the running system. For a file it makes a symbolic link when the OS major version is at
 * least 6, falls back to a hard link when the system drive is formatted NTFS, and otherwise
 * throws. Folders only get symbolic links. Each path is checked for being non-empty before the
 * native call, and a false return from that call becomes a Win32Exception that carries the last
 * Win32 error code.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;

namespace Obrotro.Velbelia.Common
{
    internal class FileSystemLinkHelper
    {
        /// <summary>
        /// Computed once, when the type is first used, so the OS version and the system-drive
        /// format are not read again afterwards.
        /// </summary>
        private static readonly bool _isSupported = SymbolicLinksAreSupported() || IsNtfs();

        public bool IsSupported
        {
            get { return _isSupported; }
        }

        public void CreateLinkToFile(string linkFileName, string targetFileName)
        {
            // The conditions are checked again on each call instead of reading the cached flag, in
            // the same order IsSupported uses: symbolic link first, hard link second.
            if (SymbolicLinksAreSupported())
            {
                CreateSymbolicLinkInternal(linkFileName, targetFileName, NativeLinkMethods.SYMBOLIC_LINK_FLAG.File);
            }
            else if (IsNtfs())
            {
                // A hard link needs an existing target, so the hard-link target check creates an
                // empty file when the target is missing.
                CreateHardLinkInternal(linkFileName, targetFileName);
            }
            else
            {
                throw new InvalidOperationException("Could not create a link to the target file. It is not supported on this system.");
            }
        }

        public void CreateLinkToFolder(string symLinkFolderName, string targetFolderName)
        {
            if (SymbolicLinksAreSupported())
            {
                CreateSymbolicLinkInternal(symLinkFolderName, targetFolderName, NativeLinkMethods.SYMBOLIC_LINK_FLAG.Directory);
            }
            else
            {
                // We have longstanding support for .NET 3.5, so we can not use System.IO.Directory.CreateSymbolicLink
                throw new NotImplementedException();
            }
        }

        private void CreateSymbolicLinkInternal(string symLinkName, string targetName, NativeLinkMethods.SYMBOLIC_LINK_FLAG flag)
        {
            ValidateSymbolicLink(symLinkName);
            ValidateTarget(targetName);

            // SetLastError on the import lets Marshal.GetLastWin32Error read the code the native
            // call left behind.
            if (!NativeLinkMethods.CreateSymbolicLink(symLinkName, targetName, flag))
            {
                // ReSharper disable once RedundantNameQualifier
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        private void CreateHardLinkInternal(string hardLinkName, string targetName)
        {
            ValidateHardLink(hardLinkName);
            ValidateHardLinkTarget(targetName);

            if (!NativeLinkMethods.CreateHardLink(hardLinkName, targetName, IntPtr.Zero))
            {
                // ReSharper disable once RedundantNameQualifier
                throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        private static bool SymbolicLinksAreSupported()
        {
            // Any OS with major version 6 or higher is treated as able to create symbolic links.
            return Environment.OSVersion.Version.Major >= 6;
        }

        private static bool IsNtfs()
        {
            // Without a SystemDrive variable the drive cannot be inspected, so NTFS is reported as
            // absent.
            var systemDrive = Environment.GetEnvironmentVariable("SystemDrive");
            if (!string.IsNullOrEmpty(systemDrive))
            {
                var dtiSystemDrive = new DriveInfo(systemDrive);
                return dtiSystemDrive.DriveFormat == "NTFS";
            }
            return false;
        }

        private static void ValidateSymbolicLink(string symLinkName)
        {
            if (string.IsNullOrEmpty(symLinkName))
            {
                throw new ArgumentException("The path for the symbolic link is empty.");
            }
        }

        private static void ValidateHardLink(string hardLinkName)
        {
            if (string.IsNullOrEmpty(hardLinkName))
            {
                throw new ArgumentException("The path for the hard link is empty.");
            }
        }

        private static void ValidateHardLinkTarget(string targetName)
        {
            ValidateTarget(targetName);
            if (!File.Exists(targetName))
            {
                // Create the target if it does not exist
                // Otherwise the filesystem will not allow us to create the hard link
                var fileStream = File.Create(targetName);
                fileStream.Close();
            }
        }

        private static void ValidateTarget(string targetName)
        {
            if (string.IsNullOrEmpty(targetName))
            {
                throw new ArgumentException("The path for the target of the link is empty.");
            }
        }

        /// <summary>
        /// P/Invoke declarations for the two link functions. The flag value selects a file (0) or a
        /// directory (1) symbolic link.
        /// </summary>
        private class NativeLinkMethods
        {
            [DllImport("kernel32.dll", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern bool CreateSymbolicLink(
                string lpSymlinkFileName,
                string lpTargetFileName,
                SYMBOLIC_LINK_FLAG dwFlags
                );

            [DllImport("kernel32.dll", SetLastError = true)]
            public static extern bool CreateHardLink(
                string lpFileName,
                string lpExistingFileName,
                IntPtr lpSecurityAttributes
                );

            public enum SYMBOLIC_LINK_FLAG
            {
                // ReSharper disable UnusedMember.Global
                File = 0,
                Directory = 1
                // ReSharper restore UnusedMember.Global
            }
        }
    }
}
