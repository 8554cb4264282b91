/*
 * Reads the running operating system's version from Environment.OSVersion and compares its major
 * and minor numbers.
 */
namespace Obrotro.DeliveryServices.Install.Utils
{
    using System;

    public static class WindowsVersionDetection
    {
        /// <summary>
        /// Returns <c>true</c> if running under Windows Server 2008 R2, otherwise <c>false</c>.
        /// </summary>
        public static bool IsWindowsServer2008R2()
        {
            // Exact match only: a version of 6.1.7601 gives true, while 6.2 or 10.0 gives false;
            // build and revision numbers are ignored.
            return GetMajorVersion() == 6 &&
                   GetMinorVersion() == 1;
        }

        public static int GetMajorVersion()
        {
            return Environment.OSVersion.Version.Major;
        }

        private static int GetMinorVersion()
        {
            return Environment.OSVersion.Version.Minor;
        }
    }
}
