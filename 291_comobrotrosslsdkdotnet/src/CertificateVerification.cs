using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace com.obrotro.sslsdk.dotnet
{
    /// <summary>
    /// Builds a chain from a received certificate, then checks root trust, dates and per-link
    /// usage, and finally the expected common name. Each failure throws an
    /// ObrotroCertificateException.
    /// </summary>
    public class CertificateVerification
    {
        private const int MAX_LENGTH_CERTIFICATE_CHAIN = 10;

        private X509Certificate2Collection intermediateCertificates;
        private X509Certificate2Collection trustedRootCertificates;

        /// <summary>
        /// Constructor which does not include additional trusted certificates
        /// </summary>
        public CertificateVerification(bool localMachineOnly) : this(localMachineOnly, null)
        { }

        /// <summary>
        /// Constructor which can include additional trusted certificates
        /// </summary>
        internal CertificateVerification(bool localMachineOnly, X509Certificate2Collection trustedCerts)
        {
            StoreLocation location = localMachineOnly ? StoreLocation.LocalMachine : StoreLocation.CurrentUser;

            X509Store intermediateStore = new X509Store(StoreName.CertificateAuthority, location);
            // OpenExistingOnly makes construction fail if the store does not already exist.
            intermediateStore.Open(OpenFlags.OpenExistingOnly);
            intermediateCertificates = intermediateStore.Certificates;

            X509Store rootStore = new X509Store(StoreName.Root, location);
            rootStore.Open(OpenFlags.OpenExistingOnly);
            trustedRootCertificates = rootStore.Certificates;

            if (trustedCerts != null)
            {
                // Extra certificates join the root collection, so they serve both as issuer
                // candidates and as trust anchors.
                trustedRootCertificates.AddRange(trustedCerts);
            }
        }

        /// <summary>
        /// The configuration layer is responsible for verifying that the received certificate chain is a valid
        /// one for the server being identified (a poorly-configured server will typically send the trusted root
        /// or intermediate certificates and it is the client's responsibility to verify them). Any exception thrown during verification
        /// should be surfaced.
        /// </summary>
        /// <param name="receivedCertificate">The first certificate sent by the server</param>
        public void VerifyReceivedCertificate(X509Certificate2 receivedCertificate, X509Certificate2Collection untrustedCertificates, String ExpectedCommonname)
        {
            Certificate[] chain = new Certificate[MAX_LENGTH_CERTIFICATE_CHAIN];

            int chainLength = 1;

            chain[0] = new Certificate(receivedCertificate);

            // Store order sets search priority: issuers sent by the peer are tried before local
            // intermediates, and those before roots.
            X509Certificate2Collection[] stores = new X509Certificate2Collection[3];
            stores[0] = untrustedCertificates;
            stores[1] = intermediateCertificates;
            stores[2] = trustedRootCertificates;

            buildChain(chain, chainLength, stores);
            // The name is checked only after the whole chain has validated.
            chain[0].CheckCommonName(ExpectedCommonname);
        }

        private void buildChain(Certificate[] chain, int chainLength, X509Certificate2Collection[] stores)
        {
            /*
             * For this chain to end, we need to see something that is self-signed (either a trusted root,
             * or alternatively the end of the chain has been transmitted)
             */
            if (!chain[chainLength - 1].CertificateSelfSigned)
            {
                // The chain array has MAX_LENGTH_CERTIFICATE_CHAIN slots, so this check must come
                // before the next write at index chainLength.
                if (chainLength >= MAX_LENGTH_CERTIFICATE_CHAIN)
                {
                    throw new ObrotroCertificateException(ObrotroException.ErrorCode.SSL_STATUS_CHAIN_TOO_LONG,
                        new Certificate(chain[0].X509Certificate2).AllNames, MAX_LENGTH_CERTIFICATE_CHAIN);
                }

                // The first candidate whose signature verifies is taken and there is no
                // backtracking. If validation through that issuer throws, other candidates are not
                // tried.
                for (int i = 0 ; i < stores.Length ; ++i)
                {
                    foreach (X509Certificate2 issuer in stores[i].Find(X509FindType.FindBySubjectDistinguishedName, chain[chainLength - 1].X509Certificate2.IssuerName.Name, false))
                    {
                        Certificate issuerCert = new Certificate(issuer);
                        if (chain[chainLength - 1].TrustedBy(issuerCert))
                        {
                            chain[chainLength++] = issuerCert;
                            buildChain(chain, chainLength, stores);
                            return;
                        }
                    }
                }
            }

            /* If we didn't find a suitable issuer during the above loop, validate the chain we currently have */
            validateChain(chain, chainLength);
        }

        private void validateChain(Certificate[] chain, int chainLength)
        {
            bool validRoot = false;

            /* OK, we've found a root-signed cert somewhere in the chain, we've got a valid chain here */
            for (int i = 0; i < chainLength; ++i)
            {
                // Trust holds when any certificate in the chain is byte-identical to a root entry,
                // not only the last one.
                if (checkCertificateRootTrust(chain[i]))
                {
                    validRoot = true;
                    break;
                }
            }

            if (!validRoot)
            {
                throw new ObrotroCertificateException(ObrotroException.ErrorCode.SSL_STATUS_TRUST_CHAIN_FAILURE,
                    new DistinguishedName(chain[chainLength - 1].X509Certificate2.IssuerName).PrintableName);
            }

            // Check all the dates are valid in this certificate
            for (int i = 0; i < chainLength; i++)
            {
                checkCertificateDates(chain[i]);
            }

            // Each inner certificate is checked twice: as the issuer of the previous link and then
            // as the subject of the next. Example for leaf, intermediate, root: leaf ident at 0,
            // intermediate at 1 twice, root as ca at 2.
            for (int i = 0; i < chainLength - 1; ++i)
            {
                checkCertificateTrustByLink(chain[i], chain[i + 1], i,
                    chain[i + 1].CertificateSelfSigned);
            }
        }

        private void checkCertificateTrustByLink(Certificate certificate, Certificate issuer, int positionInChain, bool issuerIsRoot)
        {
            // Only position 0 is the server identity; every other subject is an intermediate. An
            // issuer is a CA only when it is self-signed.
            Certificate.SSLcerttype certificateType = positionInChain == 0 ? Certificate.SSLcerttype.SSLcerttype_ident :
                Certificate.SSLcerttype.SSLcerttype_intermediate;
            certificate.CheckCertificateUsage(certificateType, positionInChain);
            Certificate.SSLcerttype issuerCertificateType = issuerIsRoot ? Certificate.SSLcerttype.SSLcerttype_ca :
                Certificate.SSLcerttype.SSLcerttype_intermediate;
            issuer.CheckCertificateUsage(issuerCertificateType, positionInChain + 1);
        }

        private bool checkCertificateRootTrust(Certificate certificate)
        {
            byte[] raw = certificate.X509Certificate2.RawData;
            foreach (X509Certificate2 root in trustedRootCertificates)
            {
                if (root.RawData.SequenceEqual(raw))
                {
                    return true;
                }
            }
            return false;
        }

        private void checkCertificateDates(Certificate cert)
        {
            X509Certificate2 certificate = cert.X509Certificate2;
            // NotBefore and NotAfter are exposed in local time, which matches DateTime.Now. Expiry
            // is checked before not-yet-valid.
            DateTime now = DateTime.Now;

            if (now > certificate.NotAfter)
                throw new ObrotroCertificateException(
                    ObrotroException.ErrorCode.SSL_STATUS_CERTIFICATE_EXPIRED,
                    new Certificate(certificate).AllNames, certificate.NotBefore, certificate.NotAfter);
            if (now < certificate.NotBefore)
                throw new ObrotroCertificateException(
                    ObrotroException.ErrorCode.SSL_STATUS_CERTIFICATE_NOT_YET_VALID,
                    new Certificate(certificate).AllNames, certificate.NotBefore, certificate.NotAfter);
        }
    }
}
