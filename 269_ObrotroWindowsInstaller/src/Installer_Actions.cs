using System;

namespace Obrotro.WindowsInstaller
{
    public static partial class Installer
    {
        /// <summary>
        /// Installs a package.
        /// </summary>
        /// <param name="packageFilePath">The package file path (MSI only).</param>
        /// <param name="commandLine">Additional parameters.</param>
        /// <exception cref="ArgumentNullException">The packageFilePath parameter is a null reference.</exception>
        /// <exception cref="ArgumentException">The packageFilePath parameter is an empty string.</exception>
        /// <exception cref="Win32Exception">An error occurred while accessing the API.</exception>
        public static void InstallProduct(string packageFilePath, string commandLine)
        {
            if (packageFilePath == null)
                throw new ArgumentNullException("packageFilePath");
            if (packageFilePath.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("packageFilePath"));

            // A null command line is passed through unchanged. Any result other than success
            // throws, including a reboot-required result.
            int err = UnsafeNativeMethods.MsiInstallProduct(packageFilePath, commandLine);
            if (err != (int)UnsafeNativeMethods.ERROR.SUCCESS)
                throw new System.ComponentModel.Win32Exception(err);
        }

        /// <summary>
        /// Installs a package.
        /// </summary>
        /// <param name="packageFilePath">The package file path (MSI only).</param>
        /// <param name="commandLine">Additional parameters.</param>
        /// <exception cref="ArgumentNullException">The packageFilePath parameter is a null reference.</exception>
        /// <exception cref="ArgumentException">The packageFilePath parameter is an empty string.</exception>
        /// <exception cref="Win32Exception">An error occurred while accessing the API.</exception>
        public static int InstallProductEx(string packageFilePath, string commandLine)
        {
            // Like InstallProduct, except that a reboot-required result is returned instead of
            // thrown.
            if (packageFilePath == null)
                throw new ArgumentNullException("packageFilePath");
            if (packageFilePath.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("packageFilePath"));

            int err = UnsafeNativeMethods.MsiInstallProduct(packageFilePath, commandLine);
            switch (err)
            {
                case (int)UnsafeNativeMethods.ERROR.SUCCESS:
                case (int)UnsafeNativeMethods.ERROR.SUCCESS_REBOOT_REQUIRED:
                    // The caller can compare the returned code to tell a plain success from one
                    // that needs a reboot.
                    return err;
                default:
                    throw new System.ComponentModel.Win32Exception(err);
            }
        }

        /// <summary>
        /// Configures an installed product.
        /// </summary>
        /// <param name="productCode">The GUID that uniquely identifies the product to configure.</param>
        /// <param name="installLevel">The new install level.</param>
        /// <param name="installState">The new product's installation state.</param>
        /// <param name="commandLine">Additional parameters.</param>
        /// <exception cref="ArgumentNullException">The productCode parameter is a null reference.</exception>
        /// <exception cref="ArgumentException">The productCode parameter is an empty string.</exception>
        /// <exception cref="Win32Exception">An error occurred while accessing the API.</exception>
        public static void ConfigureProduct(string productCode, InstallLevel installLevel, InstallState installState, string commandLine)
        {
            if (productCode == null)
                throw new ArgumentNullException("productCode");
            if (productCode.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("productCode"));

            // The cast relies on InstallState sharing its numeric values with INSTALLSTATE.
            int err = UnsafeNativeMethods.MsiConfigureProductEx(productCode, (int)installLevel, (UnsafeNativeMethods.INSTALLSTATE)installState, commandLine);
            if (err != (int)UnsafeNativeMethods.ERROR.SUCCESS)
                throw new System.ComponentModel.Win32Exception(err);
        }


        /// <summary>
        /// Enables the Windows Installer logging and specifies what are kinds of information are logged.
        /// </summary>
        /// <param name="filePath">The path of the log file.</param>
        /// <param name="mode">The type of information what is logged in the log file.</param>
        /// <param name="attributes">Logging attributes.</param>
        /// <exception cref="ArgumentNullException">The filePath mode parameter is a null reference.</exception>
        /// <exception cref="ArgumentException">The filePath parameter is an empty string.</exception>
        /// <exception cref="Win32Exception">An error occurred while accessing the API.</exception>
        public static void EnableLog(string filePath, InstallLogMode mode, InstallLogAttributes attributes)
        {
            if (filePath == null)
                throw new ArgumentNullException("filePath");
            if (filePath.Length == 0)
                throw new ArgumentException(Properties.Resources.Exception_EmptyString("filePath"));

            // The native call takes the mode first, then the path, then the attributes, which is
            // not the order of the parameters here.
            int err = UnsafeNativeMethods.MsiEnableLog((int)mode, filePath, (int)attributes);
            if (err != (int)UnsafeNativeMethods.ERROR.SUCCESS)
                throw new System.ComponentModel.Win32Exception(err);
        }

        /// <summary>
        /// Disables the Windows Installer logging enabled by calling Installer.EnableLog().
        /// </summary>
        public static void DisableLog()
        {
            // A mode of 0 with no path turns logging off.
            int err = UnsafeNativeMethods.MsiEnableLog(0, null, 0);
            if (err != (int)UnsafeNativeMethods.ERROR.SUCCESS)
                throw new System.ComponentModel.Win32Exception(err);
        }
    }
}
