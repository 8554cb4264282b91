/*
 * Returns the localised messages for signing problems from the assembly's resources, formatting in
 * the id or algorithm name where the message takes one. The logger, the tracer and the thrown
 * exceptions all call these methods, so the three show the same text.
 */
using Obrotro.DeliveryServices.ResourcesCommon.Models.Properties;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning
{
    public static class IcaFileSigningLocaliser
    {
        public static string CertificateIdIsNullOrEmpty()
        {
            return Resources.IcaFileSigning_CertificateIdIsNullOrEmpty;
        }

        public static string HashAlgorithmIsNullOrEmpty()
        {
            return Resources.IcaFileSigning_HashAlgorithmIsNullOrEmpty;
        }

        /// <summary>
        /// The resource string is a composite format: a missing {0} drops the argument, and a
        /// placeholder index above 0 makes Format throw.
        /// </summary>
        public static string HashAlgorithmIsInvalid(string hashAlgorithm)
        {
            return string.Format(Resources.IcaFileSigning_HashAlgorithmIsInvalid, hashAlgorithm);
        }

        public static string CertificateIdIsInvalid(string certificateId)
        {
            return string.Format(Resources.IcaFileSigning_CertificateIdIsInvalid, certificateId);
        }

        public static string NoPrivateKeyFoundForCertificate(string certificateId)
        {
            return string.Format(Resources.IcaFileSigning_NoPrivateKeyFoundForCertificate, certificateId);
        }

        public static string CertificateIsExpired(string certificateId)
        {
            return string.Format(Resources.IcaFileSigning_CertificateIsExpired, certificateId);
        }

        public static string CertificateCannotBeUsedForSigning(string certificateId)
        {
            return string.Format(Resources.IcaFileSigning_CertificateCannotBeUsedForSigning, certificateId);
        }

        public static string IcaFileHasNotBeenSigned()
        {
            return Resources.IcaFileSigning_IcaFileHasNotBeenSigned;
        }
    }
}
