/*
 * Wraps an X509Certificate2 and checks it against the rules for one position in an SSL chain.
 * CheckCertificateUsage stores the role and chain position in fields, then runs the
 * basic-constraints, path-length, key-usage, enhanced-key-usage, key-size, Netscape-type and
 * critical-extension checks in that order, and throws an ObrotroCertificateException at the first
 * failure. CheckCommonName compares an expected host name with the subject CN and then with each
 * subjectAltName DNS or directory name, allowing a leading "*" label. TrustedBy and
 * CertificateSelfSigned verify an RSA signature by walking the raw DER with DERIterator and
 * DERInfo.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace com.obrotro.sslsdk.dotnet
{
    class Certificate
    {
        // Some OIDs and signing algorithms
        private const String id_ce_cRLDistributionPoints = "2.5.29.31";
        private const String id_kp_serverAuth = "1.3.6.1.5.5.7.3.1";
        private const String id_kp_clientAuth = "1.3.6.1.5.5.7.3.2";
        private const String subjectAltNameOid = "2.5.29.17";
        private const String algorithmMD5RSA = "1.2.840.113549.1.1.4";
        private const String algorithmSHARSA = "1.2.840.113549.1.1.5";
        private const String algorithmSHA256RSA = "1.2.840.113549.1.1.11";
        private const String algorithmSHA384RSA = "1.2.840.113549.1.1.12";
        private const String algorithmSHA512RSA = "1.2.840.113549.1.1.13";

        /// <summary>
        /// Friendly names taken from newly built framework extension objects.
        /// FindCertificateExtension looks extensions up by these names, because the collection
        /// indexer accepts either an OID value or a friendly name.
        /// </summary>
        private static String basicConstraintsExtensionOid =
            new X509BasicConstraintsExtension().Oid.FriendlyName;
        private static String keyUsageExtensionOid =
            new X509KeyUsageExtension().Oid.FriendlyName;
        private static String enchancedKeyUsageExtensionOid =
            new X509EnhancedKeyUsageExtension().Oid.FriendlyName;

        private const String netscapeExtensionOID = "2.16.840.1.113730.1.1";
        /// <summary>
        /// Smallest accepted public-key size in bits. CheckCertificateUsage rejects anything
        /// shorter, so a 512-bit key fails with SSL_STATUS_KEY_TOO_SMALL.
        /// </summary>
        private const int MINIMUM_KEY_LENGTH = 1024;

        /**
         * Netscape certificate types recognised by SSLTunnel module.
         */
        private enum NetscapeCertificateFlags
        {
            /// <summary>
            /// These values are masks tested against the flag byte of the BIT STRING in
            /// CheckCertificateNetscapeType.
            /// </summary>
            ServerAuthentication = 0x40,
            ClientAuthentication = 0x80,
            CertificateAuthority = 0x04,
            SignCACertificate = 0x01,
        }

        /* Notes on Netscape Cert type extension:
         *  The notation here is that each bit in the Netscape Cert usage (Reference: http://www.mozilla.org/projects/security/pki/nss/tech-notes/tn3.html) reads from MSB first to LSB. The bit usage is as follows (all bit offsets starting at 0).
         *      Bit 0 (0x80) Client Authentication
         *      Bit 1 (0x40) Server Authentication
         *      Bit 2 (0x20) Secure Mail
         *      Bit 3 (0x10) Object Signing
         *      Bit 4 (0x08) Cert Usage Reserved
         *      Bit 5 (0x04) Certificate is a CA1
         *      Bit 6 (0x02) Certificate is an OCSP responder
         *      Bit 7 (0x01) Certificate is allowed to sign CA request
         *
         *  The SSLTunnel module uses such bits as follow
         *      Bit 0 (0x80) equivalent to its meaning above
         *      Bit 1 (0x40) equivalent to its meaning above
         *      Bit 2 (0x20) unused
         *      Bit 3 (0x10) unused
         *      Bit 4 (0x08) unused
         *      Bit 5 (0x04) equivalent to its meaning above
         *      Bit 6 (0x02) unused
         *      Bit 7 (0x01) equivalent to its meaning above
         *
         *  Reference to above locations: allowedCertUsage in the netscape_cert_extension structure is used.
         */

        /**
         * Note that these numbers must match the sslcert_type enumeration in ssltunnel/ssl_common.h
         */
        public enum SSLcerttype
        {
            SSLcerttype_ident = 0,
            SSLcerttype_intermediate = 1,
            SSLcerttype_client_ident = 2,
            SSLcerttype_ca = 3
        }

        /// <summary>
        /// Alternate name from a dNSName entry. The raw string is used both for matching and for
        /// display.
        /// </summary>
        private class DNSAlternateName : AlternateName
        {
            private String dnsName;

            public DNSAlternateName(string dnsName)
            {
                this.dnsName = dnsName;
            }

            public string Comparable
            {
                get
                {
                    return dnsName;
                }
            }

            public string Printable
            {
                get
                {
                    return dnsName;
                }
            }
        }

        /// <summary>
        /// Alternate name from a directoryName entry. Matching uses only its common name, and
        /// CheckCommonName skips the entry when that is null; display uses the full printable name.
        /// </summary>
        private class DNAlternateName : AlternateName
        {
            private X500DistinguishedName dn;

            public DNAlternateName(X500DistinguishedName dn)
            {
                this.dn = dn;
            }

            public string Comparable
            {
                get
                {
                    return new DistinguishedName(dn).CommonName;
                }
            }

            public string Printable
            {
                get
                {
                    return new DistinguishedName(dn).PrintableName;
                }
            }
        }

        private X509Certificate2 certificate;
        /// <summary>
        /// Role and position from the most recent CheckCertificateUsage call. The private Check
        /// methods read these fields, so the fields hold meaningful values only after that call has
        /// set them.
        /// </summary>
        private SSLcerttype role;
        private int positionInChain;

        public Certificate(X509Certificate2 certificate)
        {
            this.certificate = certificate;
        }

        public X509Certificate2 X509Certificate2
        {
            get
            {
                return certificate;
            }
        }

        /// <summary>
        /// Returns -1 for no limit (the extension is absent, or a CA has no path length
        /// constraint), 0 for a non-CA, and otherwise the constraint plus one.
        /// CheckCertificateUsage compares this value with the chain position: a CA with pathLen 0
        /// gives 1, passes at position 1 and fails at position 2.
        /// </summary>
        public int CertificateMaximumPathLength
        {
            get
            {
                X509BasicConstraintsExtension basicConstraints =
                    (X509BasicConstraintsExtension)FindCertificateExtension(Certificate.basicConstraintsExtensionOid);
                if (basicConstraints == null)
                {
                    return -1;
                }
                if (!basicConstraints.CertificateAuthority)
                {
                    return 0;
                }
                if (!basicConstraints.HasPathLengthConstraint)
                {
                    return -1;
                }
                return basicConstraints.PathLengthConstraint + 1;
            }
        }

        public int CertificateKeyLength
        {
            get
            {
                #pragma warning disable CA1416 , CA1418
                    return certificate.PublicKey.Key.KeySize;
                #pragma warning restore CA1416 , CA1418
            }
        }

        /// <summary>
        /// Returns the OID of the first critical extension outside the six handled ones: basic
        /// constraints, enhanced key usage, key usage, CRL distribution points, Netscape
        /// certificate type and subject alternative name. Returns null when no critical extension
        /// falls outside that set.
        /// </summary>
        public string CertificateUnrecognisedCriticalExtensionOID
        {
            get
            {
                foreach (X509Extension ext in certificate.Extensions)
                {
                    if (ext.Critical && !ext.Oid.Value.Equals(
                        new X509BasicConstraintsExtension().Oid.Value)
                        && !ext.Oid.Value.Equals(
                        new X509EnhancedKeyUsageExtension().Oid.Value)
                        && !ext.Oid.Value.Equals(
                        new X509KeyUsageExtension().Oid.Value)
                        && !ext.Oid.Value.Equals(id_ce_cRLDistributionPoints)
                        && !ext.Oid.Value.Equals(netscapeExtensionOID)
                        && !ext.Oid.Value.Equals(subjectAltNameOid))
                    {
                        return ext.Oid.Value.ToString();
                    }
                }

                // No errors found
                return null;
            }
        }

        /// <summary>
        /// Builds the text used in error messages: the subject's printable name followed by every
        /// DNS and directory alternate name, joined with ", ". printAny keeps a separator from
        /// appearing before the first entry.
        /// </summary>
        public String AllNames
        {
            get
            {
                StringBuilder names = new StringBuilder();
                bool printAny = false;

                if (certificate.SubjectName != null)
                {
                    names.Append(new DistinguishedName(certificate.SubjectName).PrintableName);
                    printAny = true;
                }

                foreach (AlternateName name in EnumerateAlternateNames())
                {
                    if (printAny)
                    {
                        names.Append(", ");
                    }
                    names.Append(name.Printable);
                    printAny = true;
                }

                return names.ToString();
            }
        }

        /// <summary>
        /// Throws unless expectedCommonname matches the subject CN or any alternate name after
        /// canonicalisation. The exception is built before matching, so every failure path reports
        /// the same names.
        /// </summary>
        public void CheckCommonName(String expectedCommonname)
        {
            ObrotroCertificateException ex =
                new ObrotroCertificateException(
                ObrotroException.ErrorCode.SSL_STATUS_INVALID_COMMON_NAME,
                AllNames, expectedCommonname);

            // The expected name is canonicalised once and reused for every candidate. An expected
            // value that canonicalises to "<invalid>" is rejected at once.
            String can_expectedCommonname = CannonicalizeCommonname(expectedCommonname);
            if (can_expectedCommonname.Equals("<invalid>",
                StringComparison.OrdinalIgnoreCase))
            {
                throw ex;
            }

            /*Match the CN first*/
            String commonname = new DistinguishedName(certificate.SubjectName).CommonName;
            if (commonname != null)
            {
                commonname = CannonicalizeCommonname(commonname);

                if (!commonname.Equals("<invalid>", StringComparison.OrdinalIgnoreCase) &&
                    NameMatches(commonname, can_expectedCommonname))
                {
                    return;
                }
            }
            /*Match the alternative name if CN fails and no critical error in altname  encountered*/
            foreach (AlternateName name in EnumerateAlternateNames())
            {
                // Directory names contribute their CN here and DNS names their whole string.
                // Entries whose Comparable is null are skipped.
                String comparableName = name.Comparable;
                if (comparableName != null)
                {
                    commonname = CannonicalizeCommonname(comparableName);
                    if (!commonname.Equals("<invalid>",
                        StringComparison.OrdinalIgnoreCase) && NameMatches(commonname,
                        can_expectedCommonname))
                    {
                        return;
                    }
                }
            }

            throw ex;
        }

        /// <summary>
        /// Confirm two strings X and Y are equal, allowing a leading "*" label in the received name.
        /// </summary>
        private static bool NameMatches(String received, String expected)

        {
            // A received name beginning with "xn--" in any case never matches, even when it equals
            // the expected value, because this test runs before the equality check.
            if (received.ToLower().StartsWith("xn--"))
            {
                return false;
            }
            if (!received.Equals(expected, StringComparison.OrdinalIgnoreCase))
            {
                String[] expectedParts = expected.Split('.');
                String[] receivedParts = received.Split('.');
                if (expectedParts.Length != receivedParts.Length || receivedParts.Length == 0)
                {
                    return false;
                }
                if (receivedParts.Length > 1 && receivedParts[0].Equals("*",
                    StringComparison.OrdinalIgnoreCase))
                {
                    for (int i = 1; i < receivedParts.Length; i++)
                    {
                        if (!receivedParts[i].Equals(expectedParts[i],
                            StringComparison.OrdinalIgnoreCase))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        private string CannonicalizeCommonname(string commonname)
        {
            // Lower-cases with the invariant culture and trims outer whitespace, then rejoins the
            // space- or tab-separated pieces with single spaces. Tabs inside the name become
            // spaces, while runs of spaces survive because empty pieces are kept. Example: "
            // Foo\tBar.COM " gives "foo bar.com".
            string lower = commonname.ToLowerInvariant().Trim();
            string[] input = lower.Split(' ', '\t');

            string cleaned = "";

            foreach (string word in input)
            {
                cleaned = cleaned + word + " ";
            }

            return cleaned.TrimEnd();
        }

        /// <summary>
        /// Stores the role and position first, because the private checks read them from the
        /// fields. The checks run in a fixed order, so a certificate that breaks several rules
        /// reports the earliest one.
        /// </summary>
        public void CheckCertificateUsage(SSLcerttype role, int positionInChain)
        {
            this.role = role;
            this.positionInChain = positionInChain;

            if (!CheckCertificateBasicConstraints())
            {
                throw new ObrotroCertificateException(
                    ObrotroException.ErrorCode.SSL_STATUS_NOT_CORRECT_CONSTRAINTS, AllNames);
            }

            int certificateMaximumPathLength = CertificateMaximumPathLength;
            // A value of -1 means unconstrained, so only a non-negative limit below this position
            // fails. A non-CA gives 0 and therefore fails at any position above 0.
            if (certificateMaximumPathLength >= 0 && certificateMaximumPathLength < positionInChain)
            {
                throw new ObrotroCertificateException(
                    ObrotroException.ErrorCode.SSL_STATUS_TOO_MANY_ABOVE_US, AllNames, certificateMaximumPathLength);
            }

            if (!CheckCertificateKeyUsage())
            {
                throw new ObrotroCertificateException(
                    ObrotroException.ErrorCode.SSL_STATUS_NOT_CORRECT_KEY_USAGE, AllNames);
            }
            if (!CheckCertificateEnhancedKeyUsage())
            {
                throw new ObrotroCertificateException(
                    ObrotroException.ErrorCode.SSL_STATUS_NOT_CORRECT_ENH_KEY_USAGE, AllNames);
            }

            if (CertificateKeyLength < MINIMUM_KEY_LENGTH)
            {
                throw new ObrotroCertificateException(
                    ObrotroException.ErrorCode.SSL_STATUS_KEY_TOO_SMALL, AllNames, CertificateKeyLength);
            }

            if (!CheckCertificateNetscapeType())
            {
                throw new ObrotroCertificateException(
                    ObrotroException.ErrorCode.SSL_STATUS_WRONG_TYPE, AllNames);
            }

            if (CertificateUnrecognisedCriticalExtensionOID != null)
            {
                throw new ObrotroCertificateException(
                    ObrotroException.ErrorCode.SSL_STATUS_UNRECOGNIZED_CRITICAL_EXTENSION, AllNames, CertificateUnrecognisedCriticalExtensionOID);
            }
        }

        /// <summary>
        /// A missing extension fails only intermediates, and a CA flag always passes. A non-CA
        /// certificate fails when it must act as an intermediate or root CA, and passes as an
        /// end-entity.
        /// </summary>
        private bool CheckCertificateBasicConstraints()
        {
            X509BasicConstraintsExtension constraints =
                (X509BasicConstraintsExtension)FindCertificateExtension(Certificate.basicConstraintsExtensionOid);

            if (constraints == null)
            {
                return role != SSLcerttype.SSLcerttype_intermediate;
            }
            else if (constraints.CertificateAuthority)
            {
                return true;
            }
            else if (role == SSLcerttype.SSLcerttype_intermediate ||
                role == SSLcerttype.SSLcerttype_ca)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        private bool CheckCertificateKeyUsage()
        {
            X509KeyUsageExtension keyUsage = (X509KeyUsageExtension)FindCertificateExtension(Certificate.keyUsageExtensionOid);

            // A missing key usage extension is accepted for every role except intermediate.
            if (keyUsage == null)
            {
                return role != SSLcerttype.SSLcerttype_intermediate;
            }

            X509KeyUsageFlags expectedBits;
            switch (role)
            {
                case SSLcerttype.SSLcerttype_intermediate:
                case SSLcerttype.SSLcerttype_ca:
                    expectedBits = X509KeyUsageFlags.KeyCertSign;
                    break;
                case SSLcerttype.SSLcerttype_ident:
                    expectedBits = X509KeyUsageFlags.KeyEncipherment;
                    break;
                case SSLcerttype.SSLcerttype_client_ident:
                    expectedBits = X509KeyUsageFlags.DigitalSignature;
                    break;
                default:
                    return false;
            }

            // Every expected bit must be set, and extra bits are allowed. For example, a server
            // certificate with DigitalSignature|KeyEncipherment passes because KeyEncipherment is
            // present.
            return (keyUsage.KeyUsages & expectedBits) == expectedBits;
        }

        /// <summary>
        /// A missing extension passes every role. CA roles pass only when the extension is
        /// non-critical, and end-entity roles need serverAuth or clientAuth among the listed
        /// purposes.
        /// </summary>
        private bool CheckCertificateEnhancedKeyUsage()
        {
            X509EnhancedKeyUsageExtension extendedKeyUsage =
                (X509EnhancedKeyUsageExtension)FindCertificateExtension(Certificate.enchancedKeyUsageExtensionOid);
            if (extendedKeyUsage == null)
            {
                return true;
            }

            switch (role)
            {
                case SSLcerttype.SSLcerttype_intermediate:
                case SSLcerttype.SSLcerttype_ca:
                    return !extendedKeyUsage.Critical;

                case SSLcerttype.SSLcerttype_ident:
                    {
                        foreach (Oid keyUsageOID in extendedKeyUsage.EnhancedKeyUsages)
                        {
                            if (keyUsageOID.Value.Equals(id_kp_serverAuth))
                            {
                                return true;
                            }
                        }
                        return false;
                    }

                case SSLcerttype.SSLcerttype_client_ident:
                    {
                        foreach (Oid keyUsageOID in extendedKeyUsage.EnhancedKeyUsages)
                        {
                            if (keyUsageOID.Value.Equals(id_kp_clientAuth))
                            {
                                return true;
                            }
                        }
                        return false;
                    }
                default:
                    return false;
            }
        }

        private bool CheckCertificateNetscapeType()
        {
            X509Extension netscapeExtension = FindCertificateExtension(Certificate.netscapeExtensionOID);
            if (netscapeExtension == null)
            {
                // Certificates are not obliged to have this extension
                return true;
            }

            // The extension value is read as a DER BIT STRING. Its first content byte counts
            // unused bits and its second holds the flags, so unusedBitsAndData[1] is the byte that
            // gets masked.
            DERIterator reader = new DERIterator(netscapeExtension.RawData);

            DERInfo info = reader.iterate();
            if (info.Tag != DERInfo.Tags.Bitstring)
            {
                return false;
            }

            byte[] unusedBitsAndData = info.Contents;

            int mask = 0;
            switch (role)
            {
                case SSLcerttype.SSLcerttype_ident:
                    mask = (int)NetscapeCertificateFlags.ServerAuthentication;
                    break;
                case SSLcerttype.SSLcerttype_client_ident:
                    mask = (int)NetscapeCertificateFlags.ClientAuthentication;
                    break;
                case SSLcerttype.SSLcerttype_intermediate:
                case SSLcerttype.SSLcerttype_ca:
                    mask = (int)NetscapeCertificateFlags.CertificateAuthority;
                    break;
                default:
                    return false;
            }

            // From position 2 upward, the certificate must also be allowed to sign CA
            // certificates. An intermediate at position 2 therefore needs mask 0x04 | 0x01 = 0x05.
            if (positionInChain >= 2)
            {
                mask |= (int)NetscapeCertificateFlags.SignCACertificate;
            }

            return ((unusedBitsAndData[1] & mask) == mask);
        }

        /// <summary>
        /// Returns null when no extension matches. The indexer accepts an OID value or a friendly
        /// name, which is why both OID constants and friendly-name fields are passed here.
        /// </summary>
        private X509Extension FindCertificateExtension(String oidFriendlyName)
        {
            return certificate.Extensions[oidFriendlyName];
        }

        public bool CertificateSelfSigned
        {
            // Passes this certificate as its own issuer, so it requires its issuer DN to equal its
            // own subject DN and its signature to verify with its own public key.
            get
            {
                /*
                 * Can't just check that Issuer == Certificate.Subject - various Verisign roots
                 * break that, so we verify the signature by decoding the raw cert data
                 */
                return TrustedBy(this);
            }
        }

        /// <summary>
        /// Requires the issuer's subject DN string to equal this certificate's issuer DN string
        /// exactly, then verifies the RSA PKCS#1 signature with the issuer's public key. MD5-signed
        /// certificates and unlisted algorithms always return false.
        /// </summary>
        public bool TrustedBy(Certificate issuer)
        {
            if (!certificate.IssuerName.Name.Equals(issuer.X509Certificate2.SubjectName.Name))
            {
                return false;
            }

            // A certificate is SEQUENCE { tbsCertificate, signatureAlgorithm, signatureValue }, so
            // the contents are walked in that order and the middle element is skipped. The
            // algorithm is taken from SignatureAlgorithm instead.
            DERInfo certificateSequence = new DERInfo(certificate.RawData);

            DERIterator iterator = new DERIterator(certificateSequence.Contents);

            DERInfo tbsCertificateSequence = iterator.iterate();

            iterator.iterate();

            DERInfo signatureBitString = iterator.iterate();

            byte[] signature = signatureBitString.Contents;

            // Drops the first BIT STRING content byte, the unused-bits count, leaving only the
            // signature bytes. For a 2048-bit key, 257 content bytes become 256.
            byte[] trimmedSignature = new byte[signature.Length - 1];

            for (int j = 0; j < trimmedSignature.Length; ++j)
            {
                trimmedSignature[j] = signature[j + 1];
            }

            HashAlgorithm hashAlgorithm;

            RSAPKCS1SignatureDeformatter formatter =
                new RSAPKCS1SignatureDeformatter();
            if (certificate.SignatureAlgorithm.Value.Equals(Certificate.algorithmMD5RSA))
            {
                return false;

            }
            else if (certificate.SignatureAlgorithm.Value.Equals(Certificate.algorithmSHARSA))
            {
                hashAlgorithm = new SHA1CryptoServiceProvider();
                formatter.SetHashAlgorithm("SHA");
            }
            else if (certificate.SignatureAlgorithm.Value.Equals(Certificate.algorithmSHA256RSA))
            {
                hashAlgorithm = new SHA256CryptoServiceProvider();
                formatter.SetHashAlgorithm("SHA256");
            }
            else if (certificate.SignatureAlgorithm.Value.Equals(Certificate.algorithmSHA384RSA))
            {
                hashAlgorithm = new SHA384CryptoServiceProvider();
                formatter.SetHashAlgorithm("SHA384");
            }
            else if (certificate.SignatureAlgorithm.Value.Equals(Certificate.algorithmSHA512RSA))
            {
                hashAlgorithm = new SHA512CryptoServiceProvider();
                formatter.SetHashAlgorithm("SHA512");
            }
            else
            {
                return false;
            }

            #pragma warning disable CA1416 , CA1418
                formatter.SetKey(issuer.X509Certificate2.PublicKey.Key);
            #pragma warning restore CA1416 , CA1418

            byte[] hash = hashAlgorithm.ComputeHash(tbsCertificateSequence.RawData);

            // VerifySignature reports a mismatch between the signature and the computed hash as
            // false rather than throwing.
            return formatter.VerifySignature(hash, trimmedSignature);
        }

        /// <summary>
        /// Yields names from every subjectAltName extension in extension order, so a certificate
        /// carrying that extension more than once contributes all of them.
        /// </summary>
        private IEnumerable<AlternateName> EnumerateAlternateNames()
        {
            foreach (X509Extension ext in certificate.Extensions)
            {
                if (ext.Oid.Value.Equals(Certificate.subjectAltNameOid))
                {
                    foreach (AlternateName name in EnumerateAlternateNames(ext.RawData))
                    {
                        yield return name;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the DER recursively. Universal SEQUENCEs are descended into, since the extension
        /// value is a SEQUENCE of GeneralName, and context-specific elements are read as
        /// GeneralName choices by the low five bits of the tag. Everything else is ignored, and the
        /// loop ends when the iterator returns null at the end of the buffer.
        /// </summary>
        private static IEnumerable<AlternateName> EnumerateAlternateNames(byte[] extData)
        {
            DERIterator derIt = new DERIterator(extData);
            DERInfo info;
            while ((info = derIt.iterate()) != null)
            {
                switch (info.Class)
                {
                    case DERInfo.Classes.Universal:
                        switch (info.Tag)
                        {
                            case DERInfo.Tags.Sequence:
                                foreach (AlternateName name in EnumerateAlternateNames(info.Contents))
                                {
                                    yield return name;
                                }
                                break;
                        }
                        break;
                    case DERInfo.Classes.ContextSpecific:
                        /* "General Name" field types are context specific */
                        Int32 tagVal = info.RawTag & 0x1F;
                        // Tag 2 is dNSName and tag 4 is directoryName. Other choices, such as IP
                        // addresses or e-mail names, are not yielded, so they never take part in
                        // matching or display.
                        switch (tagVal)
                        {
                            case 2:/*DNSName*/
                                // The dNSName bytes are decoded as UTF-8 before matching.
                                yield return new DNSAlternateName(new string(Encoding.UTF8.GetChars(info.Contents)));
                                break;
                            case 4:/*DirectoryName*/
                                yield return new DNAlternateName(new X500DistinguishedName(info.Contents));
                                break;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Common shape for alternate names: Comparable feeds CheckCommonName and Printable feeds
        /// AllNames.
        /// </summary>
        private interface AlternateName
        {
            string Comparable { get; }
            string Printable { get; }
        }
    }
}
