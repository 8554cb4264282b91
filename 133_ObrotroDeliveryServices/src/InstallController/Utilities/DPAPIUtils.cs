using System.IO;
using System.Security.Cryptography;

namespace Obrotro.DeliveryServices.InstallController.Utilities
{
    /// <summary>
    /// Data protection (DPAPI) of the backup files, tied to this machine so that a later installer
    /// run, under any account, can read what an earlier one wrote. Files are encrypted and decrypted
    /// in place.
    /// </summary>
    internal static class DPAPIUtils
    {
        public static byte[] EncryptData(byte[] data)
        {
            return ProtectedData.Protect(data, null, DataProtectionScope.LocalMachine);
        }

        public static byte[] DecryptData(byte[] data)
        {
            return ProtectedData.Unprotect(data, null, DataProtectionScope.LocalMachine);
        }

        public static void EncryptFile(string path)
        {
            File.WriteAllBytes(path, EncryptData(File.ReadAllBytes(path)));
        }

        public static void DecryptFile(string path)
        {
            File.WriteAllBytes(path, DecryptData(File.ReadAllBytes(path)));
        }
    }
}
