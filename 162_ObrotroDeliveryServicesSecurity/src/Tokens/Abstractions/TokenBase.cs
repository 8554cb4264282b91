namespace Obrotro.DeliveryServices.Security.Tokens.Abstractions
{
    using System;

    using Obrotro.DeliveryServices.Security.Claims.Interfaces;
    using Obrotro.DeliveryServices.Security.Cryptography.Signature;
    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;
    using Obrotro.DeliveryServices.Security.Messages;

    public abstract class TokenBase : IToken
    {
        /// <summary>
        /// Only owner and principal are required; relyingParty and issuer may be null.
        /// </summary>
        public TokenBase(string owner, IClaimsPrincipal principal, DateTime start, DateTime expiry, string serviceUrl, string reqTokenTemplate, IRelyingParty relyingParty, ITrustedIssuer issuer)
        {
            // An empty owner string is rejected as well as null, though both raise
            // ArgumentNullException.
            if (string.IsNullOrEmpty(owner))
            {
                throw new ArgumentNullException("owner");
            }

            if (null == principal)
            {
                throw new ArgumentNullException("principal");
            }

            this.Owner = owner;
            this.Principal = principal;
            // Expiry is assigned before the cap below so that it can be overwritten when the
            // requested span is too long.
            this.Expiry = expiry;
            this.Start = start;
            this.RelyingParty = relyingParty;
            this.Issuer = issuer;
            this.ServiceUrl = serviceUrl;
            this.RequiredTokenTemplate = reqTokenTemplate;

            // Without a relying party the requested expiry is kept unchanged.
            if (null != this.RelyingParty)
            {
                var lifetime = expiry - start;

                // Example: start 09:00, expiry 12:00, max 1 hour gives a lifetime of 3 hours, so
                // expiry becomes 10:00. An expiry before start is never changed here.
                if (lifetime > this.RelyingParty.MaxTokenLifetime)
                {
                    this.Expiry = start + this.RelyingParty.MaxTokenLifetime;
                }
            }
        }

        /// <summary>
        /// Gets the account owning the token. This will normally be the UPN. However, can be set to the SID or the domain name.
        /// </summary>
        public string Owner { get; protected set; }

        /// <summary>
        /// Gets the relying party associated with the token.
        /// </summary>
        public IRelyingParty RelyingParty { get; protected set; }

        /// <summary>
        /// Gets the trusted issuer associated with the token.
        /// </summary>
        public ITrustedIssuer Issuer { get; protected set; }

        /// <summary>
        /// Gets the expiry date of the token.
        /// </summary>
        public DateTime Expiry { get; protected set; }

        /// <summary>
        /// Gets the start date of the token.
        /// </summary>
        public DateTime Start { get; protected set; }

        /// <summary>
        /// Gets the principal associated with the token.
        /// </summary>
        public IClaimsPrincipal Principal { get; protected set; }

        /// <summary>
        /// Gets the url defined as the resource provider
        /// </summary>
        public string ServiceUrl { get; protected set; }

        /// <summary>
        /// XmlTokenTemplate (can be null).
        /// The client must know of this template a-priori.
        /// Returns null or a uri containing the namespace of the xml of the token to be returned.
        /// This is a-one way street since there should be no need to synchronize templates with the 
        /// server. The client should make its own arrangements for this.
        /// </summary>
        public string RequiredTokenTemplate { get; protected set; }

        public abstract bool IsValid();

        public abstract string Serialize();
    }
}
