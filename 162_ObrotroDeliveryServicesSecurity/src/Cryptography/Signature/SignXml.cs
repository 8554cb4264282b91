/*
 * Static entry points that reject a null signature strategy and otherwise hand the document and
 * certificate to its Sign or Verify. Checking those two arguments is left to the strategy, as
 * XmlSignature10 does in CheckArguments.
 */
#region Using
using System;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
#endregion

namespace Obrotro.DeliveryServices.Security.Cryptography.Signature
{
    /// <summary>
    /// Signs and verifies whole XML documents with the signature algorithm configured for the
    /// certificate's owner.
    /// </summary>
    public static class SignXml
    {
        public static void Sign(XmlDocument document, X509Certificate2 certificate, IXmlSignature signature)
        {
            if (null == signature)
            {
                throw new ArgumentNullException("signature");
            }

            signature.Sign(document, certificate);
        }

        public static bool Verify(XmlDocument document, X509Certificate2 certificate, IXmlSignature signature)
        {
            if (null == signature)
            {
                throw new ArgumentNullException("signature");
            }

            // Returns the strategy's answer unchanged, so false means the strategy accepted no
            // signature.
            return signature.Verify(document, certificate);
        }
    }
}
