/*
 * Signs launch-file text. The text is encoded as UTF-16 and given a detached CMS signature made
 * with the configured certificate and digest. The Base64 signature is then appended under a
 * [DigitalSignature] section. If any step fails, the failure is logged and traced, and the
 * unsigned text is returned unchanged.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace Obrotro.DeliveryServices.ResourcesCommon.Models.IcaFileSigning
{
    public class IcaFileSigner : IIcaFileSigner
    {
        private readonly X509Certificate2 certificate;
        private readonly string hashAlgorithm;

        public IcaFileSigner(X509Certificate2 certificate, string hashAlgorithm)
        {
            this.certificate = certificate;
            this.hashAlgorithm = hashAlgorithm;
        }

        public string Sign(string icaFile)
        {
            try
            {
                // Encoding.Unicode is UTF-16 little-endian; a verifier has to hash these same
                // bytes.
                byte[] icaFileBytes = Encoding.Unicode.GetBytes(icaFile);

                var contentInfo = new ContentInfo(icaFileBytes);

                // True makes the signature detached: the content is not embedded, because the text
                // itself is kept ahead of the signature.
                var signedCms = new SignedCms(contentInfo, true);

                // The name was lowercased and validated by the parser; Oid resolves it to the
                // digest's OID.
                var cmsSigner = new CmsSigner(certificate) { DigestAlgorithm = new Oid(hashAlgorithm) };

                signedCms.ComputeSignature(cmsSigner);

                byte[] signedCmsBytes = signedCms.Encode();

                string signedCmsString = System.Convert.ToBase64String(signedCmsBytes);

                return string.Format("{0}\r\n[DigitalSignature]\r\nsignature={1}", icaFile, signedCmsString);
            }
            catch (System.Exception exception)
            {
                IcaFileSigningLogger.LogIcaFileHasNotBeenSigned();
                IcaFileSigningTraceHelper.Tracer.WriteWarning("{0}. Exception info: {1}", IcaFileSigningLocaliser.IcaFileHasNotBeenSigned(), exception);
            }

            return icaFile;
        }
    }
}
