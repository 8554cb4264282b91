/*
 * Turns SSL and certificate outcomes into user-facing text by filling resource templates from
 * SslSdkWrapperResources with String.Format. Each method owns one template and passes its
 * arguments positionally, so the first argument fills {0}, the next {1}, and so on. There is no
 * state and no required call order. A template with no placeholders comes back unchanged.
 */
using System;
using Private.Properties;

namespace com.obrotro.sdk.security
{
    public static class SslLocaliser
    {
        /// <summary>
        /// Wraps the text of an underlying authentication failure inside the localised template.
        /// </summary>
        public static String GetAuthenticationExceptionMessage(String nestedMessage)
        {
            return String.Format(SslSdkWrapperResources.AUTHENTICATION_EXCEPTION, nestedMessage);
        }

        /// <summary>
        /// GetSslGeneralError returns this same GENERAL_ERROR resource.
        /// </summary>
        public static String GetGeneralErrorMessage()
        {
            return SslSdkWrapperResources.GENERAL_ERROR;
        }

        /// <summary>
        /// Both names go in as text, so the caller decides how a certificate and an extension are
        /// shown.
        /// </summary>
        public static String GetCertificateUnrecognisedCriticalExtension(String certificate, String extension)
        {
            return String.Format(SslSdkWrapperResources.UNRECOGNISED_CRITICAL_EXTENSION, certificate, extension);
        }

        public static String GetCertificateEncodingError()
        {
            return String.Format(SslSdkWrapperResources.SSL_CERTIFICATE_ENCODING_ERROR);
        }

        public static String GetCertificateUnsuitableEnhancedKey(String certificate)
        {
            return String.Format(SslSdkWrapperResources.UNSUITABLE_ENHANCED_KEY, certificate);
        }

        public static String GetCertificateUnsuitableKeyUsageExtension(String certificate)
        {
            return String.Format(SslSdkWrapperResources.UNSUITABLE_KEY_USAGE_EXTENSION, certificate);
        }

        public static String GetCertificateUnsuitableUsageBasicConstraints(String certificate)
        {
            return String.Format(SslSdkWrapperResources.UNSUITABLE_BASIC_CONSTRAINTS, certificate);
        }

        /// <summary>
        /// The limit arrives already as a string. For example, ("CN=host", "3") puts "CN=host" into
        /// {0} and "3" into {1}.
        /// </summary>
        public static String GetCertificateChainLengthExceeded(String certificate, String length)
        {
            return String.Format(SslSdkWrapperResources.CHAIN_LENGTH_EXCEEDED, certificate, length);
        }

        /// <summary>
        /// Callers turn the key length into text before calling, just as the chain and path length
        /// methods expect.
        /// </summary>
        public static String GetCertificateKeyLengthTooShort(String certificate, String length)
        {
            return String.Format(SslSdkWrapperResources.KEYLENGTH_TOO_SHORT, certificate, length);
        }

        public static String GetCertificateUnsuitableNetscapeExtension(String certificate)
        {
            return String.Format(SslSdkWrapperResources.UNSUITABLE_NETSCAPE_EXTENSION, certificate);
        }

        public static String GetCertificateUnsuitablePathLength(String certificate, String length)
        {
            return String.Format(SslSdkWrapperResources.UNSUITABLE_PATH_LENGTH, certificate, length);
        }

        /// <summary>
        /// The protocol is a string that names the protocol whose cipher suites were rejected.
        /// </summary>
        public static String GetProtocolExceptionCipherSuites(String protocol)
        {
            return String.Format(SslSdkWrapperResources.SSL_PROTOCOL_EXCEPTION_CIPHER_SUITES, protocol);
        }

        public static String GetProtocolVersionRefused(String protocol)
        {
            return String.Format(SslSdkWrapperResources.SSL_PROTOCOL_EXCEPTION_PROTOCOL_VERSION_REFUSED, protocol);
        }

        /// <summary>
        /// The name found on the certificate fills {0} and the name the connection expected fills
        /// {1}.
        /// </summary>
        public static String GetIncorrectCommonName(String certificateCommonName, String connectionCommonName)
        {
            return String.Format(SslSdkWrapperResources.INCORRECT_COMMONNAME, certificateCommonName,
                 connectionCommonName);
        }

        public static String GetIncorrectCommonName()
        {
            return String.Format(SslSdkWrapperResources.SSL_STATUS_SUCCESS);
        }

        /// <summary>
        /// The DateTime values are formatted by String.Format under the current culture, unless the
        /// template gives a format for them.
        /// </summary>
        public static String GetCertificateNotYetValid(String certificate, DateTime validFrom, DateTime validTo)
        {
            return String.Format(SslSdkWrapperResources.CERTIFICATE_NOT_YET_VALID, certificate, validFrom, validTo);
        }

        public static String GetCertificateHasExpired(String certificate, DateTime validFrom, DateTime validTo)
        {
            return String.Format(SslSdkWrapperResources.CERTIFICATE_EXPIRED, certificate, validFrom, validTo);
        }

        /// <summary>
        /// The extra data object is rendered through its ToString, and a null argument becomes
        /// empty text.
        /// </summary>
        public static String GetCertificateHasBeenRevoked(String certificate, String revoker, DateTime revocationDate, object data)
        {
            return String.Format(SslSdkWrapperResources.REVOKED, certificate, revoker, revocationDate, data);
        }

        public static String GetCertificateNotTrusted(String untrustedIssuer)
        {
            return String.Format(SslSdkWrapperResources.CERTIFICATE_NOT_TRUSTED, untrustedIssuer);
        }

        /// <summary>
        /// Unlike most methods here, this returns the raw resource without String.Format.
        /// </summary>
        public static String GetSslSuccess()
        {
            return SslSdkWrapperResources.SSL_STATUS_SUCCESS;
        }
        
        public static String GetSslGeneralError()
        {
            return SslSdkWrapperResources.GENERAL_ERROR;
        }
    }
}
