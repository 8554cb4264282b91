/*
 * Passes MSI queries straight to the static Installer methods, so searches depend only on
 * IMsiProvider and can take a different implementation.
 */
using System.Collections.Generic;
using Obrotro.WindowsInstaller;

namespace Obrotro.Velbelia.Detection
{
    public class MsiProvider : IMsiProvider
    {
        public IEnumerable<string> GetRelatedProducts(string upgradeCode)
        {
            return Installer.EnumerateProducts(upgradeCode);
        }

        public string GetVersion(string productCode)
        {
            return Installer.GetProductInfo(productCode, ProductProperty.VersionString);
        }

        public bool IsProductInstalled(string productCode)
        {
            return Installer.IsProductInstalled(productCode);
        }
    }
}
