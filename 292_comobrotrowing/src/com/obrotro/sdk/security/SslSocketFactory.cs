/*
 * Builds SSL client sockets. An SslStream is laid over a plain connection, and its certificate
 * callback runs the toolkit's verification against the model's expected server name. Any toolkit
 * failure is kept so that a failed handshake becomes a localized SslException. For a multiplexed
 * socket, the SOCKS 5 greeting and CONNECT go to the relay inside the encrypted stream. Both
 * factory methods close the socket on any failure before rethrowing.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using com.obrotro.sdk.security.exceptions;
using com.obrotro.sdk.security.ssl;
using com.obrotro.sslsdk.dotnet;
using Utilities;

namespace com.obrotro.sdk.security
{
    /// <summary>
    /// Opens SSL connections for the XML client. The server's certificate is checked with the SSL
    /// toolkit (its chain up to a trusted root, its dates and uses, and that it names the server
    /// of the connection model); a failed check becomes an SslException with a localized message.
    /// A multiplexed connection runs through an SSL relay, which is asked with a SOCKS 5 CONNECT
    /// (RFC 1928) to reach the final server.
    /// </summary>
    public static class SslSocketFactory
    {
        /// <summary>
        /// SOCKS 5 bytes: version 5, method 0 for no authentication, command 1 for CONNECT, and
        /// address type 3 for a length-prefixed domain name.
        /// </summary>
        private const byte SocksVersion = 5;
        private const byte NoAuthentication = 0;
        private const byte ConnectCommand = 1;
        private const byte DomainNameAddress = 3;

        public static IWingSocket createSslSocket(String host, int port, ConnectionModel model, int connectTimeout)
        {
            var socket = new SslWingSocket(host, port, connectTimeout);
            try
            {
                // The secure stream becomes the socket's Stream only after the handshake and
                // certificate check succeed.
                socket.SetSecureStream(Authenticate(socket.PlainStream, model));
                return socket;
            }
            catch
            {
                // Any failure, including SslException, closes the connection before the exception
                // travels on unchanged.
                socket.Close();
                throw;
            }
        }

        public static IWingSocket createMultiplexedSslSocket(String relayHost, int relayPort, String finalHost, int finalPort,
                                                             ConnectionModel model, int connectTimeout)
        {
            var socket = new SslWingSocket(relayHost, relayPort, connectTimeout);
            try
            {
                Stream secureStream = Authenticate(socket.PlainStream, model);
                // Set before Connect so that a SOCKS failure also closes the SSL stream, and so
                // the relay exchange runs encrypted.
                socket.SetSecureStream(secureStream);
                Connect(secureStream, finalHost, finalPort);
                return socket;
            }
            catch
            {
                socket.Close();
                throw;
            }
        }

        private static Stream Authenticate(Stream plainStream, ConnectionModel model)
        {
            // The validation callback writes this during the handshake, and the catch below reads
            // it after a failure. Each Authenticate call has its own.
            ObrotroCertificateException certificateError = null;
            RemoteCertificateValidationCallback validate = (sender, certificate, chain, errors) =>
            {
                try
                {
                    var received = new X509Certificate2(certificate);
                    var sent = new X509Certificate2Collection(chain.ChainElements.Cast<X509ChainElement>().Select(e => e.Certificate).ToArray());
                    // The toolkit rejects a certificate by throwing, so reaching return true means
                    // the certificate, its chain and the expected name passed.
                    new CertificateVerification(false).VerifyReceivedCertificate(received, sent, model.ExpectedServerName);
                    return true;
                }
                catch (ObrotroCertificateException e)
                {
                    // Returning false makes AuthenticateAsClient throw AuthenticationException,
                    // which the catch below pairs with this stored error.
                    certificateError = e;
                    return false;
                }
            };
            var sslStream = new SslStream(plainStream, false, validate);
            try
            {
                sslStream.AuthenticateAsClient(model.ExpectedServerName);
                return sslStream;
            }
            catch (AuthenticationException e)
            {
                // A stored toolkit error gives a specific message and becomes the cause. Otherwise
                // the handshake's own message is localized.
                string message = certificateError != null ? Localise(certificateError) : SslLocaliser.GetAuthenticationExceptionMessage(e.Message);
                throw new SslException(message, (Exception)certificateError ?? e);
            }
        }

        private static string Localise(ObrotroCertificateException e)
        {
            object[] args = e.Args;
            // The first argument is used as the certificate text and the second as the detail
            // value. Missing entries become empty strings.
            string certificate = args.Length > 0 ? Convert.ToString(args[0]) : "";
            string value = args.Length > 1 ? Convert.ToString(args[1]) : "";
            switch (e.Code)
            {
                case ObrotroException.ErrorCode.SSL_STATUS_INVALID_COMMON_NAME:
                    return SslLocaliser.GetIncorrectCommonName(certificate, value);
                case ObrotroException.ErrorCode.SSL_STATUS_TRUST_CHAIN_FAILURE:
                    return SslLocaliser.GetCertificateNotTrusted(certificate);
                case ObrotroException.ErrorCode.SSL_STATUS_CERTIFICATE_EXPIRED:
                    // The date cases cast args[1] and args[2] directly, so these codes need two
                    // DateTime values after the certificate.
                    return SslLocaliser.GetCertificateHasExpired(certificate, (DateTime)args[1], (DateTime)args[2]);
                case ObrotroException.ErrorCode.SSL_STATUS_CERTIFICATE_NOT_YET_VALID:
                    return SslLocaliser.GetCertificateNotYetValid(certificate, (DateTime)args[1], (DateTime)args[2]);
                case ObrotroException.ErrorCode.SSL_STATUS_CHAIN_TOO_LONG:
                    return SslLocaliser.GetCertificateChainLengthExceeded(certificate, value);
                case ObrotroException.ErrorCode.SSL_STATUS_KEY_TOO_SMALL:
                    return SslLocaliser.GetCertificateKeyLengthTooShort(certificate, value);
                case ObrotroException.ErrorCode.SSL_STATUS_TOO_MANY_ABOVE_US:
                    return SslLocaliser.GetCertificateUnsuitablePathLength(certificate, value);
                case ObrotroException.ErrorCode.SSL_STATUS_NOT_CORRECT_CONSTRAINTS:
                    return SslLocaliser.GetCertificateUnsuitableUsageBasicConstraints(certificate);
                case ObrotroException.ErrorCode.SSL_STATUS_NOT_CORRECT_KEY_USAGE:
                    return SslLocaliser.GetCertificateUnsuitableKeyUsageExtension(certificate);
                case ObrotroException.ErrorCode.SSL_STATUS_NOT_CORRECT_ENH_KEY_USAGE:
                    return SslLocaliser.GetCertificateUnsuitableEnhancedKey(certificate);
                case ObrotroException.ErrorCode.SSL_STATUS_WRONG_TYPE:
                    return SslLocaliser.GetCertificateUnsuitableNetscapeExtension(certificate);
                case ObrotroException.ErrorCode.SSL_STATUS_UNRECOGNIZED_CRITICAL_EXTENSION:
                    return SslLocaliser.GetCertificateUnrecognisedCriticalExtension(certificate, value);
                default:
                    return SslLocaliser.GetGeneralErrorMessage();
            }
        }

        /// <summary>
        /// The SOCKS 5 greeting without authentication, then CONNECT to the host by name. A reply
        /// other than success becomes a Socks5RedirectionException with the reply code.
        /// </summary>
        private static void Connect(Stream stream, String host, int port)
        {
            // Greeting: version 5, one method offered, method 0. The relay must answer with
            // version 5 and method 0.
            stream.Write(new[] { SocksVersion, (byte)1, NoAuthentication }, 0, 3);
            stream.Flush();
            byte[] choice = ReadFully(stream, 2, host, port);
            if (choice[0] != SocksVersion || choice[1] != NoAuthentication)
            {
                throw new Socks5RedirectionException(host, port, Socks5Exception.PROXY_UNABLE_TO_COMPLY);
            }

            // The request is VER CMD RSV ATYP LEN NAME PORT: 7 fixed bytes plus the ASCII name.
            // RSV stays 0 from array initialization.
            byte[] name = Encoding.ASCII.GetBytes(host);
            var request = new byte[7 + name.Length];
            request[0] = SocksVersion;
            request[1] = ConnectCommand;
            request[3] = DomainNameAddress;
            request[4] = (byte)name.Length;
            Array.Copy(name, 0, request, 5, name.Length);
            // The port goes in network byte order: for example, 443 gives 0x01 then 0xBB.
            request[5 + name.Length] = (byte)(port >> 8);
            request[6 + name.Length] = (byte)port;
            stream.Write(request, 0, request.Length);
            stream.Flush();

            // Reads VER REP RSV ATYP. Any REP other than 0 is thrown with its reply code.
            byte[] reply = ReadFully(stream, 4, host, port);
            if (reply[1] != 0)
            {
                throw new Socks5RedirectionException(host, port, reply[1]);
            }
            // Consumes the bound address so no reply bytes are left in the stream. Type 1 is 4
            // IPv4 bytes and type 4 is 16 IPv6 bytes; anything else takes its length from the next
            // byte. The extra 2 bytes are the bound port.
            int addressLength = reply[3] == 1 ? 4 : reply[3] == 4 ? 16 : ReadFully(stream, 1, host, port)[0];
            ReadFully(stream, addressLength + 2, host, port);
        }

        /// <summary>
        /// Loops because Stream.Read may return fewer bytes than asked for. A return of 0 means the
        /// peer closed early.
        /// </summary>
        private static byte[] ReadFully(Stream stream, int count, String host, int port)
        {
            var data = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(data, read, count - read);
                if (n <= 0)
                {
                    throw new Socks5RedirectionException(host, port, Socks5Exception.PREMATURE_EOF);
                }
                read += n;
            }
            return data;
        }
    }
}
