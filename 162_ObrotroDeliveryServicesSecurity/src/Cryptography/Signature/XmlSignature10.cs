/*
 * Signing builds a SignedXml over the whole document with one reference, then appends the
 * signature element to the root. Verifying finds that element under the root and loads it. It
 * accepts the signature only when its method equals SignatureUri and its single reference covers
 * the whole document, and then checks it against the certificate's public key. Both methods run
 * CheckArguments first. Changing SignatureUri after signing makes Verify reject signatures made
 * with the earlier method.
 */
#region Using
using System;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Xml;

using Obrotro.DeliveryServices.Security.Diagnostics;
using Obrotro.DeliveryServices.Security.Properties;
#endregion

namespace Obrotro.DeliveryServices.Security.Cryptography.Signature
{
    /// <summary>
    /// An enveloped XML-DSig signature over the whole document, made with the certificate's
    /// private key and checked with its public key; RSA-SHA1 with a SHA1 digest unless
    /// SignatureUri and DigestMethod say otherwise.
    /// </summary>
    public class XmlSignature10 : IXmlSignature
    {
        public XmlSignature10()
        {
            SignatureUri = SignedXml.XmlDsigRSASHA1Url;
            DigestMethod = SignedXml.XmlDsigSHA1Url;
        }

        public string SignatureUri { get; set; }

        public string DigestMethod { get; set; }

        public virtual void Sign(XmlDocument document, X509Certificate2 certificate)
        {
            CheckArguments(document, certificate);
            // Signing needs the private key; a certificate with only a public key fails here, with
            // its thumbprint in the message.
            if (!certificate.HasPrivateKey)
            {
                throw new Exception(string.Format(Resources.CertificateWithNoPrivateKeyFormat, certificate.Thumbprint));
            }

            var signedXml = new SignedXml(document) { SigningKey = certificate.PrivateKey };
            signedXml.Signature.SignedInfo.SignatureMethod = SignatureUri;

            // An empty Uri makes the reference cover the whole document.
            var reference = new Reference { Uri = string.Empty, DigestMethod = DigestMethod };
            // This transform leaves the signature element itself out of the digest, so appending
            // it to the root afterwards does not change what was signed.
            reference.AddTransform(new XmlDsigEnvelopedSignatureTransform());
            signedXml.AddReference(reference);

            signedXml.ComputeSignature();
            // ImportNode makes the signature element belong to this document before it is appended
            // as the last child of the root.
            document.DocumentElement.AppendChild(document.ImportNode(signedXml.GetXml(), true));
            if (document.FirstChild is XmlDeclaration)
            {
                // The XML declaration is not part of the canonical form that was digested, so
                // removing it leaves the signature valid.
                document.RemoveChild(document.FirstChild);
            }
        }

        public virtual bool Verify(XmlDocument document, X509Certificate2 certificate)
        {
            CheckArguments(document, certificate);

            // Only the signature enveloped in the root element counts.
            var nsmgr = new XmlNamespaceManager(document.NameTable);
            nsmgr.AddNamespace("ds", SignedXml.XmlDsigNamespaceUrl);
            var signatureElement = document.DocumentElement.SelectSingleNode("ds:Signature", nsmgr) as XmlElement;
            if (signatureElement == null)
            {
                Trace.Tracer.WriteError("[XmlSignature10.Verify] The document has no signature");
                // A document with no signature is reported as false, not as an exception.
                return false;
            }

            var signedXml = new SignedXml(document);
            try
            {
                signedXml.LoadXml(signatureElement);
            }
            catch (Exception e)
            {
                Trace.Tracer.WriteError("[XmlSignature10.Verify] {0}: {1}", Resources.XmlReadError, e);
                return false;
            }

            // The signature must be made with this method and cover the whole document.
            if (signedXml.SignedInfo.SignatureMethod != SignatureUri || signedXml.SignedInfo.References.Count != 1 ||
                ((Reference)signedXml.SignedInfo.References[0]).Uri != string.Empty)
            {
                Trace.Tracer.WriteError("[XmlSignature10.Verify] The signature is not an enveloped {0} signature of the document", SignatureUri);
                return false;
            }

            // Only the given certificate's public key is tried; a document signed with any other
            // key returns false.
            return signedXml.CheckSignature(certificate.PublicKey.Key);
        }

        private static void CheckArguments(XmlDocument document, X509Certificate2 certificate)
        {
            if (null == document)
            {
                throw new ArgumentNullException("document");
            }
            if ((null == document.DocumentElement) || (!document.HasChildNodes))
            {
                throw new ArgumentException(Resources.DocNodeAndChildrenRequired);
            }
            if (null == certificate)
            {
                throw new ArgumentNullException("certificate");
            }
        }
    }
}
