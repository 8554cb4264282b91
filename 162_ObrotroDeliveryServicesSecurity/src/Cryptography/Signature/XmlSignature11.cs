/*
 * Signs a whole XML document with an enveloped XML-DSig signature made by the certificate's RSA
 * private key, and appends the signature element under the root. The public Sign checks the
 * document, the certificate and its key, and the inherited SignatureUri and DigestMethod, then
 * takes one of two paths. If the key can be used directly, it goes to the private Sign helper.
 * Otherwise SignInRequiredProvider reopens the key and passes it to the same helper. The helper
 * returns a detached Signature element, which Sign imports into the document.
 */
#region Using
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

using Obrotro.DeliveryServices.Security.Properties;
#endregion

namespace Obrotro.DeliveryServices.Security.Cryptography.Signature
{
    public class XmlSignature11 : XmlSignature10
    {
        /// <summary>
        /// The provider type, named by the trailing comment, that a key's container must report to
        /// be used directly; it is also the type requested when a key is reopened.
        /// </summary>
        private const uint requiredProviderType = 24u;//PROV_RSA_AES;
        /// <summary>
        /// The provider name passed together with requiredProviderType when a key container is
        /// reopened.
        /// </summary>
        private const string requiredProviderName = "Microsoft Enhanced RSA and AES Cryptographic Provider";
        
        /// <summary>
        /// Argument faults raise ArgumentNullException or ArgumentException; a missing private key
        /// or a non-RSA key raises a plain Exception with a resource message.
        /// </summary>
        public override void Sign(XmlDocument document, X509Certificate2 certificate)
        {
            if (null == document)
            {
                throw new ArgumentNullException("document");
            }
            // A root element is required because the signature is appended as its last child.
            if ((null == document.DocumentElement) || (!document.HasChildNodes))
            {
                throw new ArgumentException(Resources.DocNodeAndChildrenRequired);
            }
            if (null == certificate)
            {
                throw new ArgumentNullException("certificate");
            }

            if (!certificate.HasPrivateKey)
            {
                throw new Exception(string.Format(Resources.CertificateWithNoPrivateKeyFormat, certificate.Thumbprint));
            }

            // The key must be an RSACryptoServiceProvider because its CspKeyContainerInfo supplies
            // the provider type and container name used below.
            if (!(certificate.PrivateKey is RSACryptoServiceProvider))
            {
                throw new Exception(Resources.OnlyRSASupported);
            }

            // Both algorithm URIs are inherited settings and are checked before any key is opened.
            if (string.IsNullOrEmpty(SignatureUri))
            {
                throw new ArgumentNullException("SignatureUri");
            }

            if (string.IsNullOrEmpty(DigestMethod))
            {
                throw new ArgumentNullException("DigestMethod");
            }

            RSACryptoServiceProvider privateKey = (RSACryptoServiceProvider)certificate.PrivateKey;

            XmlElement signature;

            // Keys held in a provider of another type are reopened by container name under the RSA
            // and AES provider; keys already in that provider type, or in no named container (a
            // reopened empty name would be a new key), are used as they are.
            if (privateKey.CspKeyContainerInfo.ProviderType != requiredProviderType &&
                !string.IsNullOrEmpty(privateKey.CspKeyContainerInfo.KeyContainerName))
            {
                signature = SignInRequiredProvider(document, privateKey, SignatureUri, DigestMethod);
            }
            else
            {
                signature = Sign(document, privateKey, SignatureUri, DigestMethod);
            }

            // ImportNode with deep set to true copies the signature subtree into this document,
            // which is needed before it can be appended under the signed root.
            document.DocumentElement.AppendChild(document.ImportNode(signature, true));
            // Canonical XML leaves out the XML declaration, so removing it after signing does not
            // change the digested content.
            if (document.FirstChild is XmlDeclaration)
            {
                document.RemoveChild(document.FirstChild);
            }
        }

        /// <summary>
        /// One Reference is signed, and its digest is computed with the given method over the whole
        /// document.
        /// </summary>
        private static XmlElement Sign(XmlDocument toBeSigned, AsymmetricAlgorithm asymmetricAlgorithm, string signatureAlgorithm, string digest)
        {
            var signedXml = new SignedXml(toBeSigned) { SigningKey = asymmetricAlgorithm };
            signedXml.Signature.SignedInfo.SignatureMethod = signatureAlgorithm;

            // An empty Uri refers to the entire document containing the signature.
            var reference = new Reference
            {
                Uri = string.Empty,
                DigestMethod = digest,
            };

            // The enveloped transform removes the Signature element before digesting, so the
            // signature can sit inside the data it signs.
            var env = new XmlDsigEnvelopedSignatureTransform();
            reference.AddTransform(env);

            signedXml.AddReference(reference);
            
            // ComputeSignature digests the reference and then signs SignedInfo with SigningKey,
            // using signatureAlgorithm.
            signedXml.ComputeSignature();
            return signedXml.GetXml();
        }

        /// <summary>
        /// Opens the same key container under the RSA and AES provider, so SHA-256 signature
        /// methods can be used with the key.
        /// </summary>
        private static XmlElement SignInRequiredProvider(XmlDocument toBeSigned, RSACryptoServiceProvider currentProvider, string signatureAlgorithm, string digest)
        {
            // Use this crypto provider to support the XML/SIG - SHA256 enhancement
            CspParameters rootKeyParameter = new CspParameters
            {
                KeyContainerName = currentProvider.CspKeyContainerInfo.KeyContainerName,
                ProviderName = requiredProviderName,
                ProviderType = (int)requiredProviderType,
                KeyNumber = 1 //AT_SIGNATURE = 2, AT_KEYEXCHANGE = 1
            };

            // The reopened provider is disposed once signing ends; the returned element only holds
            // the signature XML.
            using (var asymmetricAlgorithm = new RSACryptoServiceProvider(rootKeyParameter))
            {
                return Sign(toBeSigned, asymmetricAlgorithm, signatureAlgorithm, digest);
            }
        }
    }
}
