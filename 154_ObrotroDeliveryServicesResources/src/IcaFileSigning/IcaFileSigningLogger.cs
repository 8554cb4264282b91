/*
 * Writes signing events to the product log under category 3000. Each event has its own id and the
 * localised message for it. The configuration problems are written as errors. The unsigned-file
 * event is a warning, because IcaFileSigner carries on with the unsigned text.
 */
using Obrotro.DeliveryServices.Logging.Attributes;
using Obrotro.DeliveryServices.Logging.Common;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning
{
    [LoggingConstantsClass()]
    public static class IcaFileSigningLogger
    {
        /// <summary>
        /// The attribute names the category; this value goes out with every message.
        /// </summary>
        [LoggingCategory("IcaFileSigning")]
        internal const short Category = 3000;

        /// <summary>
        /// Event ids within the category, one per message. Changing a value changes the id under
        /// which that event is recorded, and two equal values would make their events
        /// indistinguishable.
        /// </summary>
        internal const short CertificateIdIsNullOrEmpty = 1;
        internal const short HashAlgorithmIsNullOrEmpty = 2;
        internal const short HashAlgorithmIsInvalid = 3;
        internal const short CertificateIdIsInvalid = 4;
        internal const short NoPrivateKeyFoundForCertificate = 5;
        internal const short CertificateIsExpired = 6;
        internal const short CertificateCannotBeUsedForSigning = 7;
        internal const short IcaFileHasNotBeenSigned = 8;

        public static void LogCertificateIdIsNullOrEmptyError()
        {
            LogError(CertificateIdIsNullOrEmpty, IcaFileSigningLocaliser.CertificateIdIsNullOrEmpty());
        }

        public static void LogHashAlgorithmIsNullOrEmptyError()
        {
            LogError(HashAlgorithmIsNullOrEmpty, IcaFileSigningLocaliser.HashAlgorithmIsNullOrEmpty());
        }

        public static void LogHashAlgorithmIsInvalidError(string hashAlgorithm)
        {
            LogError(HashAlgorithmIsInvalid, IcaFileSigningLocaliser.HashAlgorithmIsInvalid(hashAlgorithm));
        }

        public static void LogCertificateIdIsInvalidError(string certificateId)
        {
            LogError(CertificateIdIsInvalid, IcaFileSigningLocaliser.CertificateIdIsInvalid(certificateId));
        }

        public static void LogNoPrivateKeyFoundForCertificateError(string certificateId)
        {
            LogError(NoPrivateKeyFoundForCertificate, IcaFileSigningLocaliser.NoPrivateKeyFoundForCertificate(certificateId));
        }

        public static void LogCertificateIsExpiredError(string certificateId)
        {
            LogError(CertificateIsExpired, IcaFileSigningLocaliser.CertificateIsExpired(certificateId));
        }

        public static void LogCertificateCannotBeUsedForSigningError(string certificateId)
        {
            LogError(CertificateCannotBeUsedForSigning, IcaFileSigningLocaliser.CertificateCannotBeUsedForSigning(certificateId));
        }

        /// <summary>
        /// A warning rather than an error, since the caller still returns usable, unsigned content.
        /// </summary>
        public static void LogIcaFileHasNotBeenSigned()
        {
            LogWarning(IcaFileHasNotBeenSigned, IcaFileSigningLocaliser.IcaFileHasNotBeenSigned());
        }

        /// <summary>
        /// Both helpers fix the category, so entries differ only in id, message type and text.
        /// </summary>
        private static void LogError(short id, string message)
        {
            Logger.LogMessage(id, Category, MessageType.Error, null, message);
        }

        private static void LogWarning(short id, string message)
        {
            Logger.LogMessage(id, Category, MessageType.Warning, null, message);
        }
    }
}
