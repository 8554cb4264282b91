using System;
using System.Security.Cryptography;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps
{
    /// <summary>
    /// Sets an attribute of a configuration file's element to a new secret: 32 bytes from the
    /// cryptographic random number generator, as hex (e.g. a fresh HMAC key on each deployment).
    /// </summary>
    public class SetConfigurationAttributeToSecureRandomValueStep : SetConfigurationAttributeStep
    {
        private const int ValueLength = 32;

        public SetConfigurationAttributeToSecureRandomValueStep(string configFilePath, string elementXPath, string attributeName)
            : base(configFilePath, elementXPath, attributeName, CreateValue())
        {
        }

        private static string CreateValue()
        {
            var bytes = new byte[ValueLength];
            using (var generator = new RNGCryptoServiceProvider())
            {
                generator.GetBytes(bytes);
            }
            return BitConverter.ToString(bytes).Replace("-", string.Empty);
        }
    }
}
