using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Xml;

using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Settings;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;

using Obrotro.DeliveryServices.Security.Cryptography;
using Obrotro.DeliveryServices.Security.Cryptography.Signature;

using Obrotro.DeliveryServices.Security.Tokens.Exceptions;
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using Obrotro.DeliveryServices.Security.Tokens.Saml11.Helpers;
using Obrotro.DeliveryServices.Security.Tokens.Saml11.PerformanceCounters;
using Obrotro.DeliveryServices.Security.Tokens.Saml11.Properties;

namespace Obrotro.DeliveryServices.Security.Tokens.Saml11
{
    /// <summary>
    /// Functions to convert a SAML 1.1 token into its serialized form, and back again.
    /// </summary>
    [Localizable(false)] // strings in this class are not user facing
    public static class Assertion
    {
        #region Constants

        /// <summary>
        /// Sizes the attribute list only; four attributes are actually added, so the list grows
        /// once past this capacity.
        /// </summary>
        private const int ExpectedNumberOfAssertions = 3;

        /// <summary>
        /// The attribute names below are written by CreateAssertion and looked up by the same names
        /// when parsing, so renaming one breaks reading of tokens already issued.
        /// </summary>
        private const string PrivateKeyAttributeName    = "private-key";
        private const string PrivateDataAttributeName   = "private-data";
        private const string RelyingPartyAttributeName  = "relying-party";
        private const string RequiredTokenTemplateAttributeName = "token-template";
        private const string DeliveryServicesNamespace  = "urn:obrotro:delivery-services";

        private const string SAML_PREFIX = "saml";
        private const string SAML_NAMESPACE = "urn:oasis:names:tc:SAML:1.0:assertion";

        /// <summary>
        /// Absolute path from the document root, so it only matches when the Assertion element is
        /// the root, which is how CreateAssertion serializes it.
        /// </summary>
        private static readonly string CONDITIONS_PATH          = string.Format("/{0}:Assertion/{0}:Conditions", SAML_PREFIX);
        /// <summary>
        /// Relative path, evaluated against the Conditions element rather than the document.
        /// </summary>
        private static readonly string AUDIENCE_RESTRICTION_PATH = string.Format("./{0}:AudienceRestrictionCondition/{0}:Audience", SAML_PREFIX);

        private static readonly string ASSERTION_PATH   = string.Format("/{0}:Assertion", SAML_PREFIX);
        private static readonly string ATTRIBUTE_PATH   = string.Format("/{0}:Assertion/{0}:AttributeStatement/{0}:Attribute", SAML_PREFIX);
        /// <summary>
        /// The attribute name is spliced into the XPath unquoted, so names must not contain a
        /// single quote.
        /// </summary>
        private static readonly string SPECIFIC_ATTRIBUTE_PATH_FORMAT   = ATTRIBUTE_PATH + "[@AttributeName='{0}']";
        private static readonly string ATTRIBUTE_VALUE_PATH   = string.Format("./{0}:AttributeValue", SAML_PREFIX);
        
        private const string VALID_START        = "NotBefore";
        private const string VALID_END          = "NotOnOrAfter";
        private const string ISSUER             = "Issuer";

        #endregion

        #region Assertion creation

        /// <summary>
        /// Creates a signed assertion from the specified token's claims and other attributes.
        /// </summary>
        /// <param name="token">The token to serialize.</param>
        /// <exception cref="ArgumentNullException"><paramref name="token"/> is null.
        /// </exception>
        /// <exception cref="ArgumentException">The token's principal is null.
        /// -or-
        /// The token has no audience.
        /// </exception>
        /// <exception cref="ConfigurationErrorsException">The token has no relying party.
        /// </exception>
        /// <returns>A signed token.</returns>
        public static string CreateAssertion(IToken token)
        {
            // Disposing the counter at the end of the using block records one serialization and
            // its elapsed time, including when an exception is thrown.
            using (SerializePerformanceCounter counter = new SerializePerformanceCounter(true))
            {
                #region Checking for the sanity of the token

                if (token == null)
                {
                    throw new ArgumentNullException("token");
                }

                // The subject name is taken from the principal further down, so it must be
                // present before any attribute is built.
                if (token.Principal == null)
                {
                    Saml11Tracer.Tracer.WriteError("The specified token does not contain a claims principal.");
                    throw new ArgumentException(Resources.TokenWithNoPrincipal, "token");
                }

                if (token.RelyingParty == null)
                {
                    Saml11Tracer.Tracer.WriteError("The specified token is not associated with a relying party.");
                    throw new ConfigurationErrorsException(Resources.TokenNoRelyingParty);
                }

                // we must have an audience restriction
                if (string.IsNullOrEmpty(token.ServiceUrl))
                {
                    Saml11Tracer.Tracer.WriteError("The specified token is not associated with an audience.");
                    throw new ArgumentException(Resources.TokenNoAudience, "token");
                }

                #endregion

                // Stays null when the serialized document has no child nodes, and that null is
                // then returned instead of an assertion.
                string encrypted    = null;

                #region Building claims and other custom attributes

                // The subject name comes from the principal itself, not from a separate identity
                // object.
                SamlSubject subject = new SamlSubject(SamlConstants.UserNameNamespace, SamlConstants.UserName, token.Principal.Name);
                
                List<SamlAttribute> attributes = new List<SamlAttribute>(ExpectedNumberOfAssertions);

                // Add the relying party that this token is for, restrict it to only the relying party and the service
                string[] attributeValue = new string[1] { token.RelyingParty.Id };
                // The same one-element array is reused for every attribute, so each SamlAttribute
                // must take its value before the array is overwritten for the next one.
                attributes.Add(new SamlAttribute(DeliveryServicesNamespace, RelyingPartyAttributeName, attributeValue));
            
                // Add the RequiredTokenTemplate.
                attributeValue[0] = token.RequiredTokenTemplate;
                attributes.Add(new SamlAttribute(DeliveryServicesNamespace, RequiredTokenTemplateAttributeName, attributeValue));

                // EncryptClaims leaves both outputs null when encryption yields an empty result,
                // and those nulls are stored as the private-key and private-data values.
                string encryptedString;
                string encryptedSecret;
                // compress and encipher the claims
                EncryptClaims(token, out encryptedString, out encryptedSecret);

                // store the enciphered private key
                attributeValue[0] = encryptedSecret;
                attributes.Add(new SamlAttribute(DeliveryServicesNamespace, PrivateKeyAttributeName, attributeValue));

                // store the enciphered private data
                attributeValue[0] = encryptedString;
                attributes.Add(new SamlAttribute(DeliveryServicesNamespace, PrivateDataAttributeName, attributeValue));

                // Bundle the attributes up in a single statement.
                SamlAttributeStatement attributeStatement = new SamlAttributeStatement(subject, attributes);
                // Exactly one attribute statement is written; the parser looks attributes up by
                // name under that statement.
                var statements = new List<SamlStatement>() { attributeStatement };

                #endregion

                #region Validity and custom parameters

                // must restrict it to the service url
                var audience = new Uri(token.ServiceUrl);
                // The audience restriction holds only the service URL; the parser reads it back as
                // the serviceUrl and checks it through VerifyAudience.
                var audiences = new List<Uri>() { audience };
                List<SamlCondition> conditions = new List<SamlCondition>() { new SamlAudienceRestrictionCondition(audiences) };

                // Start and Expiry become NotBefore and NotOnOrAfter, which the parser needs both
                // of before it will accept the token.
                SamlConditions assertionConditions = new SamlConditions(token.Start, token.Expiry, conditions);

                #endregion

                // A leading underscore keeps the ID a valid XML NCName even when the GUID begins
                // with a digit, for example "_3f2a...".
                string assertionIdString = string.Format("_{0}", Guid.NewGuid());

                // Commit the assertion
                SamlAssertion assertion = new SamlAssertion(assertionIdString, token.Owner,
                    SystemTime.Now.ToUniversalTime(), assertionConditions, new SamlAdvice(), statements);

                // Make the XmlDocument from the resulting SamlAssertion
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // false leaves out the byte order mark, so the text read back is plain XML
                    // that LoadXml accepts.
                    using (var xmlDictionaryWriter = XmlDictionaryWriter.CreateTextWriter(memoryStream, System.Text.Encoding.UTF8, false))
                    {
                        assertion.WriteXml(xmlDictionaryWriter, new SamlSerializer(), null);
                        // Flushing before the writer is disposed makes sure the whole assertion
                        // reaches the stream before it is rewound.
                        xmlDictionaryWriter.Flush();
                    }

                    // Rewinds the stream so the reader starts at the first byte written rather
                    // than at the end.
                    memoryStream.Position = 0;

                    using (StreamReader streamReader = new StreamReader(memoryStream))
                    {
                        string assertionString = streamReader.ReadToEnd();
                        XmlDocument doc = new XmlDocument();
                        doc.LoadXml(assertionString);

                        // Add the XMLSignature.
                        if (doc.HasChildNodes)
                        {
                            // Signing covers the entire document, including the encrypted claim
                            // attributes, so changing any of them afterwards invalidates the
                            // token.
                            SignXml.Sign(doc, token.RelyingParty.SigningCertificate, token.RelyingParty.XmlSignatureAlgorithm);
                            encrypted = doc.InnerXml;
                        }
                    }
                }

                return encrypted;
            }
        }

        #endregion

        #region Parsing
        /// <summary>
        /// Tries to parse the serialized token.
        /// </summary>
        /// <returns>The parsed token on success; otherwise null.</returns>
        /// <param name="serializedToken">Serialized token.</param>
        /// <param name="tokenService">the token service in which the assertion was validated for</param>
        /// <exception cref="ArgumentNullException"><paramref name="tokenService"/> is null.
        /// </exception>
        /// <exception cref="ConfigurationErrorsException">The token service has no trusted issuers.
        /// -or-
        /// the token service has no claims principal factory.
        /// </exception>
        public static IToken ParseSerializedToken(string serializedToken, ITokenService tokenService)
        {
            // Every call is recorded, including those that return null or throw.
            using (DeserializePerformanceCounter counter = new DeserializePerformanceCounter(true))
            {

                #region Preconditions

                if (tokenService == null)
                {
                    throw new ArgumentNullException("tokenService");
                }

                // Issuer lookup in GetConditions depends on this collection, so an empty set is
                // treated as a configuration error rather than as an untrusted token.
                if ((tokenService.TrustedIssuers == null) || (tokenService.TrustedIssuers.Count == 0))
                {
                    Saml11Tracer.Tracer.WriteError("Token Service {0} has no trusted issuers", tokenService.Id);
                    throw new ConfigurationErrorsException(Resources.TokenServiceNoTrustedIssuers);
                }

                if (tokenService.ClaimsPrincipalFactory == null)
                {
                    Saml11Tracer.Tracer.WriteError("Token Service {0} has no claims princpal factory", tokenService.Id);
                    throw new ConfigurationErrorsException(Saml11Localiser.TokenServiceNoClaimsPrincipalFactory(tokenService.Id));
                }

                #endregion

                IToken result = null;

                // Throws for a null or empty string, invalid base64 or malformed XML; those are
                // not turned into a null result.
                XmlDocument doc = XmlFromToken(serializedToken);

                // Build the namespace manager so xpath queries can select the parts they need
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
                nsmgr.AddNamespace(SAML_PREFIX, SAML_NAMESPACE);

                // This will work out the basic stuff
                ITrustedIssuer issuer;
                DateTime start;
                DateTime end;
                string serviceUrl;
                // A false result, meaning a missing Conditions element, unparseable dates or a
                // missing Assertion root, makes this method return null; an untrusted issuer
                // throws instead.
                if (Assertion.GetConditions(tokenService, doc, nsmgr, out issuer, out start, out end, out serviceUrl))
                {
                    // Ensure that the signature for the assertion is valid and extract the identity.
                    if (!SignXml.Verify(doc, issuer.VerifyCertificate, issuer.XmlSignatureAlgorithm))
                    {
                        Saml11Tracer.Tracer.WriteError("Token signature not verified for issuer: {0}", issuer.Id);
                        throw new SignatureNotVerifiedException(Saml11Localiser.SignatureNotVerified(issuer.Id));
                    }

                    // ensure that the assertion and service have a common audience
                    tokenService.VerifyAudience(new Uri(serviceUrl));

                    // Check that we are not expired.
                    if (!SystemTime.Now.ToUniversalTime().IsInRangeAllowingForClockSkew(start, end))
                    {
                        Saml11Tracer.Tracer.WriteError("The token is not in its valid range {0} to {1}", start, end);
                        throw new ExpiredException();
                    }

                    // Check that this token is for us. If it wasn't for this service it isn't going to be the right encrypt cert.
                    string lookFor = GetAttributeValue(doc, nsmgr, RelyingPartyAttributeName);
                    // Ordinal, case-sensitive comparison; a token without a relying-party
                    // attribute gives null here and is rejected.
                    if (string.CompareOrdinal(tokenService.Id, lookFor) != 0)
                    {
                        Saml11Tracer.Tracer.WriteError("The token was issued for service {0} not {1}", lookFor, tokenService.Id);
                        throw new NotForServiceException(Saml11Localiser.NotForService(lookFor, tokenService.Id));
                    }

                    string privateKey       = GetAttributeValue(doc, nsmgr, PrivateKeyAttributeName);
                    string privateEncrypted = GetAttributeValue(doc, nsmgr, PrivateDataAttributeName);
                    string requiredTokenTemplate = GetAttributeValue(doc, nsmgr, RequiredTokenTemplateAttributeName);

                    // We can have tokens from people who don't have claims, e.g. Anonymous users so do this check.
                    if (!string.IsNullOrEmpty(privateKey) && !string.IsNullOrEmpty(privateEncrypted))
                    {
                        IClaimsPrincipal principal;

                        // decrypt the private claims into the principal
                        principal = Decrypt(privateEncrypted, privateKey, tokenService, issuer.DecipherCertificate);

                        if (principal != null)
                        {
                            // Get the relying party based on the audience uri.
                            IRelyingParty relyingParty = ((tokenService.RelyingParties != null) &&
                                (tokenService.RelyingParties.ContainsKey(lookFor))) ?
                                tokenService.RelyingParties[lookFor] : null;

                            result = new Token(tokenService.Id, principal, start, end, serviceUrl, requiredTokenTemplate, relyingParty, issuer);
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Unpacks the specified string into an XML document. Does not verify against a schema.
        /// </summary>
        public static XmlDocument XmlFromToken(string serializedToken)
        {
            #region Preconditions

            // An empty string is reported with ArgumentNullException as well as a null one.
            if (string.IsNullOrEmpty(serializedToken))
            {
                throw new ArgumentNullException("serializedToken");
            }

            #endregion

            #region Decompress the string and parse the document

            // Unpack the doc to a string and build an Xml Document.
            string decipheredString = StringCompressor.Decompress(Convert.FromBase64String(serializedToken));

            // The result must be a non-empty string
            if (string.IsNullOrEmpty(decipheredString))
            {
                Saml11Tracer.Tracer.WriteError("The serialized token was empty");
                throw new InvalidDataException(Resources.SerializedTokenEmpty);
            }

            // The result must be valid xml
            XmlDocument doc = new XmlDocument();
            // With no resolver, external entities and DTD references are not fetched while the
            // untrusted input is loaded.
            doc.XmlResolver = null;
            doc.LoadXml(decipheredString);
            if (!doc.HasChildNodes)
            {
                Saml11Tracer.Tracer.WriteError("The serialized token was not xml");
                throw new InvalidDataException(Resources.SerializedTokenNotXml);
            }

            #endregion

            return doc;
        }

        /// <summary>
        /// Gets the relying party identifier from a SAML 1.1 token document.
        /// </summary>
        public static string GetRelyingPartyId(XmlDocument doc)
        {
            #region Preconditions

            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            #endregion

            // Build the namespace manager so xpath queries can select the parts they need
            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace(SAML_PREFIX, SAML_NAMESPACE);

            // The relying-party value is read without verifying the signature, so it can only be
            // used to route the token and not to trust it.
            return GetAttributeValue(doc, nsmgr, RelyingPartyAttributeName);
        }
        #endregion

        #region Encryption and decryption
        /// <summary>
        /// Compresses the claims of the specified principal and encrypts them with the specified public key, returning the encrypted result and the enciphered key data.
        /// </summary>
        /// <param name="token">The token whose claims need encrypting.</param>
        /// <param name="keyData">The enciphered symmetric key used in encrypting the assertion.</param>
        /// <param name="encrypted">The token's compressed and encrypted principal.</param>
        /// <exception cref="ArgumentNullException"><paramref name="token"/> is null.
        ///</exception>
        /// <exception cref="ConfigurationErrorsException">The token's relying party has no enciphering certificate.
        /// </exception>
        /// <exception cref="ArgumentException">The specified token has no principal.
        ///-or-
        ///The specified token has no relying party.
        /// </exception>
        private static void EncryptClaims(IToken token, out string encrypted, out string keyData)
        {
            #region Preconditions

            if (token == null)
            {
                throw new ArgumentNullException("token");
            }

            if (token.Principal == null)
            {
                Saml11Tracer.Tracer.WriteError("The token has no associated claims principal");
                throw new ArgumentException(Resources.TokenWithNoPrincipal);
            }

            if (token.RelyingParty == null)
            {
                Saml11Tracer.Tracer.WriteError("The token has no associated relying party");
                throw new ArgumentException(Resources.TokenNoRelyingParty);
            }

            if (token.RelyingParty.EncipherCertificate == null)
            {
                Saml11Tracer.Tracer.WriteError("The relying party: {0} has no associated enciphering certificate", token.RelyingParty.Id);
                throw new ConfigurationErrorsException(Saml11Localiser.RelyingPartyNoEncipherCert(token.RelyingParty.Id));	
            }
            #endregion

            encrypted = null;
            keyData = null;

            // create a new symmetric key
            byte[] key = Algorithms.SymmetricCipher.GenerateNewKeyData();

            // Compress the string claims and encrypt with the symmetric algorithm. We don't need
            // to sign it because the entire assertion is signed, so any modificationof these fields
            // will invalidate the signature.
            string crypt = Algorithms.SymmetricCipher.EncryptString(token.Principal.Xml, key, true);

            // encipher the symmetric key with the relying party's public encryption key
            string keyInfo = Algorithms.GetBase64String(Algorithms.AsymmetricCipher.Encrypt(key, token.RelyingParty.EncipherCertificate));

            // Make sure that the crypto function produced valid output, and return the results
            if (!string.IsNullOrEmpty(crypt) && !string.IsNullOrEmpty(keyInfo))
            {
                encrypted = crypt;
                keyData = keyInfo;
            }
        }

        /// <summary>
        /// Decrypts the encrypted claims into a claims principal.   Principal will be null if decryption fails.
        /// </summary>
        /// <param name="encrypted">The encrypted claims.</param>
        /// <param name="encryptedKeyData">The enciphered key used to encrypt the claims.</param>
        /// <param name="service">The instance of a token service created with the Builder</param>
        /// <param name="decryptCert">The decryptCert.</param>
        /// <exception cref="ArgumentNullException"><paramref name="encrypted"/> is null.
        ///-or-
        ///<paramref name="encryptedKeyData"/> is null.
        ///-or-
        ///<paramref name="decryptCert"/> is null.
        /// </exception>
        /// <exception cref="ConfigurationErrorsException">The token service had no claims principal factory.
        /// </exception>
        ///<returns>The claims principal; otherwise null.</returns>
        public static IClaimsPrincipal Decrypt(string encrypted, string encryptedKeyData, ITokenService service, X509Certificate2 decryptCert)
        {
            #region Preconditions

            if (string.IsNullOrEmpty(encrypted))
            {
                throw new ArgumentNullException("encrypted");
            }

            if (string.IsNullOrEmpty(encryptedKeyData))
            {
                throw new ArgumentNullException("encryptedKeyData");
            }

            if (decryptCert == null)
            {
                throw new ArgumentNullException("decryptCert");
            }

            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            if (service.ClaimsPrincipalFactory == null)
            {
                Saml11Tracer.Tracer.WriteError("The token service: {0} has no claims principal factory", service.Id);
                throw new ConfigurationErrorsException(Saml11Localiser.TokenServiceNoClaimsPrincipalFactory(service.Id));	
            }
            #endregion

            // Decrypt the private claims and deflate them to a string.
            string claimsString = Algorithms.SymmetricCipher.DecryptString(encrypted, Algorithms.AsymmetricCipher.Decrypt(Algorithms.FromBase64String(encryptedKeyData), decryptCert));
 
            // if it is no good return null.
            IClaimsPrincipal claimsPrincipal = null;
            // An empty decryption result gives a null principal instead of calling the factory.
            if (!string.IsNullOrEmpty(claimsString))
            {
                // Make the principal from the claims.
                claimsPrincipal = service.ClaimsPrincipalFactory.CreatePrincipal(claimsString);
            }

            return claimsPrincipal;
        }
        #endregion

        #region Xml querying
        /// <summary>
        /// Walk the specified Xml document, and get the necessary values for this token from it. Does not verify the issuer signature.
        /// </summary>
        /// <param name="service">The token service that is validating the conditions of the assertion</param>
        /// <param name="doc">The document to look in.</param>
        /// <param name="nsmgr">Namespace manager for the doc.</param>
        /// <param name="issuer">The issuer of the token</param>
        /// <param name="start">The valid lower time bound.</param>
        /// <param name="end">The valid upper time bound.</param>
        /// <param name="serviceUrl">The service the token was issued for.</param>
        /// <exception cref="ArgumentNullException"><paramref name="doc"/> is null.
        ///-or-
        ///<paramref name="service"/> is null.
        /// </exception>
        /// <exception cref="IssuerNotTrustedException"> The token is not issued by a trusted source.</exception>
        /// <returns>True if the conditions were determined, false otherwise.</returns>
        private static bool GetConditions(ITokenService service, XmlNode doc, XmlNamespaceManager nsmgr, out ITrustedIssuer issuer, out DateTime start, out DateTime end, out string serviceUrl)
        {
            #region Preconditions

            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            #endregion

            bool result = false;

            issuer = null;
            // default(DateTime) is only a placeholder; these values mean something only when the
            // method returns true.
            start = new DateTime();
            end = new DateTime();
            serviceUrl = null;

            // Go to the conditions node.
            XmlElement conditionsElement = doc.SelectSingleNode(CONDITIONS_PATH, nsmgr) as XmlElement;
            if (conditionsElement != null)
            {
                DateTime dt;
                bool startSuccess = false;
                bool endSuccess = false;
                // TryParse honours the offset or Z in the xsd:dateTime text, and ToUniversalTime
                // then normalises the value, for example "2020-01-01T10:00:00+02:00" becomes 08:00
                // UTC.
                if (DateTime.TryParse(conditionsElement.GetAttribute(VALID_START), out dt))
                {
                    start = dt.ToUniversalTime();
                    startSuccess = true;
                }

                if (DateTime.TryParse(conditionsElement.GetAttribute(VALID_END), out dt))
                {
                    end = dt.ToUniversalTime();
                    endSuccess = true;
                }

                // only perform the token service check if we have at least the start part. If we didn't
                // have that then our expiry checks later on will fail.
                if (startSuccess)
                {
                    if (endSuccess)
                    {
                        // we should fail if the token wasn't issued by the tokenservice instance
                        XmlElement assertionElement = doc.SelectSingleNode(ASSERTION_PATH, nsmgr) as XmlElement;
                        if (assertionElement != null)
                        {
                            // expect to read an issuer
                            string issuerId = assertionElement.GetAttribute(ISSUER);

                            // should have already verified this, but play safe
                            if (!string.IsNullOrEmpty(issuerId) && (service.TrustedIssuers != null) && service.TrustedIssuers.ContainsKey(issuerId))
                            {
                                issuer = service.TrustedIssuers[issuerId];
                                result = true;
                            }
                            else
                            {
                                Saml11Tracer.Tracer.WriteError("The token issuer: {0} is not trusted by token service: {1}", issuerId, service.Id);
                                throw new IssuerNotTrustedException(Saml11Localiser.TokenIssuerNotTrusted(issuerId, service.Id));
                            }
                        }
                    }
                }

                // The audience is read even when the method returns false, but callers only use it
                // on success.
                XmlElement audienceRestrictionNode = conditionsElement.SelectSingleNode(AUDIENCE_RESTRICTION_PATH, nsmgr) as XmlElement;
                if (audienceRestrictionNode != null)
                {
                    serviceUrl = audienceRestrictionNode.InnerText;
                }
            }

            return result;            
        }

        /// <summary>
        /// Gets the value of the specified attribute.
        /// </summary>
        /// <param name="doc">The assertion document to look in.</param>
        /// <param name="nsmgr">Namespace Manager for the assertion document.</param>
        /// <param name="attributeName">Name of the attribute element to look for.</param>
        /// <exception cref="ArgumentNullException"><paramref name="doc"/> is null.
        /// -or-
        /// <paramref name="nsmgr"/> is null.
        /// -or-
        /// <paramref name="attributeName"/> is null.
        /// </exception>
        /// <returns>The value of the attribute; otherwise null.</returns>
        private static string GetAttributeValue(XmlNode doc, XmlNamespaceManager nsmgr, string attributeName)
        {
            #region Preconditions

            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }

            if (nsmgr == null)
            {
                throw new ArgumentNullException("nsmgr");
            }

            if (string.IsNullOrEmpty(attributeName))
            {
                throw new ArgumentNullException("attributeName");
            }

            #endregion

            string result = null;

            // Find the attribute node for this attributeName
            XmlElement attribute = doc.SelectSingleNode(string.Format(SPECIFIC_ATTRIBUTE_PATH_FORMAT, attributeName), nsmgr) as XmlElement;
            if (attribute != null)
            {
                // Get the content of the attribute value node.
                XmlElement attributeValueNode = attribute.SelectSingleNode(ATTRIBUTE_VALUE_PATH, nsmgr) as XmlElement;
                if (attributeValueNode != null)
                {
                    // InnerText joins all descendant text, so markup inside the value is flattened
                    // to plain text.
                    result = attributeValueNode.InnerText;
                }
            }
            return result;
        }
        #endregion
    }
}
