/*
 * Holds relying parties in a string-keyed dictionary, along with one signing certificate and the
 * default and maximum token lifetimes shared by the set. All values are stored as given, and
 * nothing checks that the default lifetime fits within the maximum.
 */
namespace Obrotro.DeliveryServices.Security.Tokens.Abstractions
{
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    using Obrotro.DeliveryServices.Security.Tokens.Interfaces;

    public class RelyingPartiesBase : Dictionary<string, IRelyingParty>, IRelyingParties
    {
        /// <summary>
        /// Starts with no entries, and parties are added later through the dictionary's own
        /// members. Keys compare ordinally and are case-sensitive.
        /// </summary>
        public RelyingPartiesBase(X509Certificate2 signing, TimeSpan defaultLifetime, TimeSpan maxLifetime)
        {
            this.SigningCertificate = signing;
            this.DefaultTokenLifetime = defaultLifetime;
            this.MaxTokenLifetime = maxLifetime;
        }

        /// <summary>
        /// Copies the given entries at construction, so later changes to the source are not seen
        /// here. A null source makes the base constructor throw ArgumentNullException.
        /// </summary>
        public RelyingPartiesBase(IDictionary<string, IRelyingParty> relyingParties, X509Certificate2 signing, TimeSpan defaultLifetime, TimeSpan maxLifetime) : base(relyingParties)
        {
            this.SigningCertificate = signing;
            this.DefaultTokenLifetime = defaultLifetime;
            this.MaxTokenLifetime = maxLifetime;
        }

        /// <summary>
        /// Gets the signing certificate associated with the token service.
        /// </summary>
        public X509Certificate2 SigningCertificate { get; protected set; }

        /// <summary>
        /// Gets the default token lifetime.
        /// </summary>
        public TimeSpan DefaultTokenLifetime { get; protected set; }

        /// <summary>
        /// Gets the maximum token lifetime.
        /// </summary>
        public TimeSpan MaxTokenLifetime { get; protected set; }
    }
}
