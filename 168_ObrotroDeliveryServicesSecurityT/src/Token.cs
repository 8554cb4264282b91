/*
 * A SAML 1.1 token that adds serialization and a validity check to TokenBase. It can be built with
 * an explicit start time, or with the start set to the current UTC time. Serialize turns its
 * assertion into compressed base64 text, and IsValid requires a principal and a current time
 * between Start and Expiry.
 */
using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
using System;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Framework.Settings;
using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Cryptography;
using Obrotro.DeliveryServices.Security.Tokens.Abstractions;

namespace Obrotro.DeliveryServices.Security.Tokens.Saml11
{
    /// <summary>
    /// Represents a SAML 1.1 token.
    /// </summary>
    public class Token : TokenBase
    {
        /// <summary>
        /// Start is set to the current UTC time, so the token's window opens when it is built.
        /// </summary>
        public Token(
            string owner,
            IClaimsPrincipal principal,
            DateTime expiry,
            string serviceUrl,
            string reqTokenTemplate,
            IRelyingParty relyingParty,
            ITrustedIssuer issuer)
            : this (
                owner,
                principal,
                SystemTime.Now.ToUniversalTime(),
                expiry,
                serviceUrl,
                reqTokenTemplate,
                relyingParty,
                issuer)
        {
        }

        public Token(
            string owner,
            IClaimsPrincipal principal,
            DateTime start,
            DateTime expiry,
            string serviceUrl,
            string reqTokenTemplate,
            IRelyingParty relyingParty,
            ITrustedIssuer issuer)
            : base(
                owner, 
                principal, 
                start,
                expiry, 
                serviceUrl, 
                reqTokenTemplate, 
                relyingParty, 
                issuer)
        {
        }

        /// <summary>
        /// Serializes the token.
        /// </summary>
        /// <returns>The serialized token.</returns>
        public override string Serialize()
        {
            // The assertion text is built from this token's own state.
            string assertion = Assertion.CreateAssertion(this);

            // A null or empty assertion makes Serialize return null instead of encoding nothing.
            if (string.IsNullOrEmpty(assertion))
            {
                return null;
            }

            // The text is compressed first, then base64 encoded so the result is plain text.
            return Convert.ToBase64String(StringCompressor.Compress(assertion));
        }

        public override bool IsValid()
        {
            // The current UTC time is checked against Start and Expiry by the clock-skew-aware
            // range extension, and only after a principal is confirmed present.
            return Principal != null && SystemTime.Now.ToUniversalTime().IsInRangeAllowingForClockSkew(this.Start, this.Expiry);
        }
    }
}
