namespace Obrotro.DeliveryServices.ConfigurationReplication.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Security.Cryptography.Pkcs;
    using System.Security.Cryptography.X509Certificates;
    using Obrotro.DeliveryServices.Diagnostics;
    using Obrotro.DeliveryServices.Framework.Utilities;
    using Obrotro.DeliveryServices.Security.Certificates.Interfaces;
    using Exceptions;
    using PowerShell;
    using Properties;

    /// <summary>
    /// The cluster crypto class is used to encrypt data that is senting to other cluster members and
    /// decrypt data that is received from cluster members
    /// </summary>
    /// <remarks>
    /// The received configuration from the remote host is first decrypted using the private certificate of the remote host and
    /// then verified through the remote hosts public certificate; the encrypted configuration is also signed during this process
    /// so that the receving host can verify it was sent by the correct server
    /// </remarks>
    public class ClusterCrypto
    {
        /// <summary>
        /// Tracer used for this class
        /// </summary>
        private static readonly Tracer Tracer = ConfigurationReplicationTracer.Tracer;

        /// <summary>
        /// Used to store the server certificate thumbprint of this local server to avoid multiple reads
        /// </summary>
        private static string serverCertificateThumbprint = string.Empty;

        /// <summary>
        /// Certificate store interface to load certificates from the local machine certificate store
        /// </summary>
        private readonly ICertificateStore certificateStore;

        /// <summary>
        /// Configuration reader used to read cluster member certificate thumbprint from the persisted service configuration
        /// </summary>
        private readonly IConfigurationReaderBL configurationReader;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterCrypto"/> class.
        /// </summary>
        /// <param name="configReader">Interface to read the persisted service configuration</param>
        /// <param name="certStore">Certificate store interface used to load certificates for the local machines certificate</param>
        public ClusterCrypto(IConfigurationReaderBL configReader, ICertificateStore certStore)
        {
            // Both dependencies are checked before anything is stored, because the constructor
            // goes on to use the configuration reader straight away.
            if (configReader == null)
            {
                throw new ArgumentException("configReader");
            }

            if (certStore == null)
            {
                throw new ArgumentException("certStore");
            }

            this.certificateStore = certStore;
            this.configurationReader = configReader;

            // The local thumbprint is held in a static field, so each new instance overwrites it
            // for every instance; the constructor throws if no thumbprint is recorded for the
            // local host.
            serverCertificateThumbprint = GetThumbprint(ServerInfo.LocalServer.Hostname);
        }

        /// <summary>
        /// Method used to encrypt and sign data for a remote end point
        /// </summary>
        /// <param name="hostname">Hostname of the remote host the data is being encrypted for</param>
        /// <param name="message">Data to be encrypted</param>
        /// <returns>Byte array object containing the encrypted data</returns>
        public byte[] EncryptAndSign(string hostname, byte[] message)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ClusterCrypto::EncryptAndSign for remote host {0}", hostname);
            }

            if (string.IsNullOrEmpty(hostname))
            {
                throw new ArgumentException("hostname");
            }

            if (message == null)
            {
                throw new ArgumentException("message");
            }

            byte[] encryptedData = null;

            try
            {
                // Throws ClusterMemberThumbprintNotFound when the persisted configuration has no
                // thumbprint for the remote host.
                string hostThumbprint = this.GetThumbprint(hostname);

                // The local certificate signs and the remote member's certificate encrypts,
                // whatever the variable names say.
                X509Certificate2 hostCer = this.GetCertificate(serverCertificateThumbprint);
                X509Certificate2 senderCer = this.GetCertificate(hostThumbprint);

                // Signing comes first and encryption wraps the signed blob; DecryptAndVerify
                // undoes them in the reverse order, so both must change together.
                byte[] signedMsg = SignMsg(message, hostCer);

                encryptedData = EncryptMsg(signedMsg, senderCer);
            }
            catch (Exception e)
            {
                Tracer.WriteError("ClusterCrypto::EncryptAndSign Exception occured processing message for the remote server {0}. {1}", hostname, e);
                // The error is logged and then rethrown unchanged, so callers still see the
                // original exception type.
                throw;
            }

            return encryptedData;
        }

        /// <summary>
        /// Method used to verify the signature and decrypt data that was received from a remote host
        /// </summary>
        /// <param name="hostname">Hostname of the remote host that the data was received from</param>
        /// <param name="message">Data recived from the remote hoste</param>
        /// <returns>Byte array object containing the decrypted data received from the remote host</returns>
        public byte[] DecryptAndVerify(string hostname, byte[] message)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ClusterCrypto::DecryptAndVerify for remote host {0}", hostname);
            }

            if (string.IsNullOrEmpty(hostname))
            {
                throw new ArgumentException("hostname");
            }

            if (message == null)
            {
                throw new ArgumentException("message");
            }

            byte[] returnedMsg = null;

            try
            {
                string hostThumbprint = this.GetThumbprint(hostname);

                // Decryption uses the local certificate, which needs its private key; the sender's
                // certificate is used only to check the signature.
                X509Certificate2 hostCer = this.GetCertificate(serverCertificateThumbprint);
                X509Certificate2 senderCer = this.GetCertificate(hostThumbprint);

                // Decrypting first yields the signed envelope that the sender built before
                // encrypting.
                byte[] decryptedMsg = DecryptMsg(message, hostCer);
                
                // Throws when the signature does not match the sender's certificate, and
                // returnedMsg is then never returned.
                VerifyMsg(decryptedMsg, senderCer, out returnedMsg);
            }
            catch (Exception e)
            {
                Tracer.WriteError("ClusterCrypto::DecryptAndVerify Exception occured processing the incoming message from {0}. {1}", hostname, e);
                throw;
            }

            return returnedMsg;
        }

        /// <summary>
        /// Method used to process and actual encryption of the data using an X509 certificate
        /// </summary>
        /// <param name="msg">Data to be encrypted</param>
        /// <param name="recipientCert">The X509 certificate to be used for the encryption</param>
        /// <returns>Byte array object containing the encrypted data</returns>
        private static byte[] EncryptMsg(byte[] msg, X509Certificate2 recipientCert)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ClusterCrypto::EncryptMsg encrypting message with certificate {0}", recipientCert.Thumbprint);
            }

            ContentInfo content = new ContentInfo(msg);
            EnvelopedCms envelopedCms = new EnvelopedCms(content);
            // The recipient is identified by issuer and serial number, so the receiver must hold a
            // certificate with that same issuer and serial to decrypt.
            CmsRecipient cmsRecipient = new CmsRecipient(SubjectIdentifierType.IssuerAndSerialNumber, recipientCert);

            envelopedCms.Encrypt(cmsRecipient);

            return envelopedCms.Encode();
        }

        /// <summary>
        /// Method used to sign data using an X509 certificate
        /// </summary>
        /// <param name="msg">Data to be encrypted</param>
        /// <param name="signersCertificate">The X509 certificate to be used for signing the encrypted data</param>
        /// <returns>Byte array containing the signature used for the encryption</returns>
        private static byte[] SignMsg(byte[] msg, X509Certificate2 signersCertificate)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ClusterCrypto::SignMsg signing message with certificate {0}", signersCertificate.Thumbprint);
            }

            ContentInfo content = new ContentInfo(msg);
            SignedCms signedCms = new SignedCms(content);
            CmsSigner cmsSigner = new CmsSigner(signersCertificate);

            // Needs the private key of signersCertificate; ComputeSignature throws when it is
            // absent.
            signedCms.ComputeSignature(cmsSigner);

            return signedCms.Encode();
        }

        /// <summary>
        /// Method to verify the signature of the data using an X509 certificate
        /// </summary>
        /// <param name="encodedSignedCms">Encoded signed data</param>
        /// <param name="signersCertificate">The X509 certificate to be used for checking the signature of the encrypted data</param>
        /// <param name="origMsg">The verified message</param>
        private static void VerifyMsg(byte[] encodedSignedCms, X509Certificate2 signersCertificate, out byte[] origMsg)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ClusterCrypto::VerifyMsg verifying message with certificate {0}", signersCertificate.Thumbprint);
            }

            SignedCms senderSignedCms = new SignedCms();
            senderSignedCms.Decode(encodedSignedCms);
            // Passing true checks only the signature and skips building and validating the
            // signer's chain.
            senderSignedCms.CheckSignature(new X509Certificate2Collection { signersCertificate }, true);

            foreach (SignerInfo signerInfo in senderSignedCms.SignerInfos)
            {
                if (signerInfo.Certificate == null ||
                    !string.Equals(signerInfo.Certificate.Thumbprint, signersCertificate.Thumbprint, StringComparison.OrdinalIgnoreCase))
                {
                    throw new CryptographicException("The message signer does not match the expected cluster member certificate.");
                }
            }

            // The content is the original payload that was wrapped by SignMsg on the sending side.
            origMsg = senderSignedCms.ContentInfo.Content;
        }

        /// <summary>
        /// Method used to decrypt the received configuration
        /// </summary>
        /// <param name="encodedEnvelopedCms">The received encoded enveloped data</param>
        /// <param name="localCertificate">The X509 certificate to be used for decryption</param>
        /// <returns>Byte array containing the decrypted configuration</returns>
        private static byte[] DecryptMsg(byte[] encodedEnvelopedCms, X509Certificate2 localCertificate)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ClusterCrypto::DecryptMsg decrypting message with certificate {0}", localCertificate.Thumbprint);
            }

            EnvelopedCms envelopedCms = new EnvelopedCms();
            envelopedCms.Decode(encodedEnvelopedCms);
            // The local certificate collection is supplied so the recipient's private key can be
            // found.
            envelopedCms.Decrypt(new X509Certificate2Collection { localCertificate });

            // The caller passes this result to VerifyMsg as an encoded SignedCms.
            return envelopedCms.ContentInfo.Content;
        }

        /// <summary>
        /// Method used to retrieve the thumbprint of the given cluster member using the persisted service configuration
        /// </summary>
        /// <param name="hostname">Hostname of the cluster member</param>
        /// <returns>String object containing the thumbprint of the cluster member in question</returns>
        private string GetThumbprint(string hostname)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ClusterCrypto::GetThumbprint for remote host {0}", hostname);
            }

            string thumbprint;

            try
            {
                thumbprint = this.configurationReader.GetClusterMemberCertificateThumbprint(hostname);

                // A null or empty thumbprint counts as not found, so an empty configured value
                // never reaches the certificate store.
                if (string.IsNullOrEmpty(thumbprint))
                {
                    throw new ClusterMemberThumbprintNotFound(
                        hostname,
                        Resources.ClusterCrypto_ThumbprintNotFoundError);
                }
            }
            catch (Exception e)
            {
                Tracer.WriteError("ClusterCrypto::GetThumbprint Exception occured getting thumbprint. {0}", e);
                throw;
            }

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ClusterCrypto::GetThumbprint found thumbprint {0} for remote host {1}", thumbprint, hostname);
            }

            return thumbprint;
        }

        /// <summary>
        /// Method used to get an X509 certificate from the certificate store
        /// </summary>
        /// <param name="thumbprint">Thumbprint of the certificate to be loaded from the certificate store</param>
        /// <returns>The X509 certificate with a thumbprint matching the thumbprint parameter</returns>
        private X509Certificate2 GetCertificate(string thumbprint)
        {
            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ClusterCrypto::GetCertificate with thumbprint {0}", thumbprint);
            }

            X509Certificate2 certificate;

            try
            {
                IList<X509Certificate2> certs = this.certificateStore.GetCertificate(thumbprint);

                // Only the first match is used when the store returns several certificates for one
                // thumbprint.
                certificate = certs.FirstOrDefault();

                // An empty list becomes a typed exception carrying the thumbprint instead of a
                // null certificate.
                if (certificate == null)
                {
                    throw new ClusterMemberCertificateNotFound(
                        thumbprint,
                        Resources.ClusterCrypto_CertificateNotFoundError);
                }
            }
            catch (Exception e)
            {
                Tracer.WriteError("ClusterCrypto::GetCertificate Exception getting certificate. {0}", e);
                throw;
            }

            if (Tracer.TraceVerbose)
            {
                Tracer.WriteVerbose("ClusterCrypto::GetCertificate found certificate {0} for remote host with thumbprint {1}", certificate.SubjectName.Name, thumbprint);
            }

            return certificate;
        }
    }
}
