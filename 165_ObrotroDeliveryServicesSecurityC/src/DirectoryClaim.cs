using Obrotro.DeliveryServices.Security.Claims.Interfaces;
using Obrotro.DeliveryServices.Security.Claims.Specializations.Directory.Properties;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.Directory
{
    /// <summary>
    /// The DirectoryClaim class.
    /// </summary>
    [System.ComponentModel.Localizable(false)]
    public class DirectoryClaim : Obrotro.DeliveryServices.Security.Claims.Claim
    {
        /// <summary>
        /// The claim type for the directory claim
        /// </summary>
        public const string ClaimTypeName = @"uri:obrotro.deliveryservices.claim.directoryproperties";

        /// <summary>
        /// Used to specify the directory property claim value type
        /// </summary>
        public static readonly string ValueTypeName = "string";

        /// <summary>Initializes a new instance of the <see cref="DirectoryClaim"/> class.</summary>
        /// <param name="subject">Subject to whom this claim belongs</param>
        /// <param name="user">The identifier name for the user whose properties are being retrieved.</param>
        /// <param name="issuer">Name of the system making this claim: NetBIOS name if this Directory Claim was issued by STS
        /// object appsecurity.interop.delegation.trustedclaimfactory.DelegatedTrustedClaimFactory pulling claims for an user
        /// which was not retrieved by this STS instance.Otherwise, string.Empty for a claim from this STS instance. See also: DelegatedTrustedClaimFactory.</param>
        /// <param name="original">Original issuer of the claim: The NetBIOS name of the claim system where this claim was first created.Otherwise, string.Empty for a claim from this STS instance.
        /// See also: DelegatedTrustedClaimFactory.</param>
        /// <param name="props">Directory properties</param>
        protected DirectoryClaim(IClaimsPrincipal subject, string user, string issuer, string original, IDictionary<string, string> props)
            : base(subject, DirectoryClaim.ClaimTypeName, user, DirectoryClaim.ValueTypeName, issuer, original, props ?? new Dictionary<string, string>())
        {
        }

        /// <summary>
        /// Creates a new directory claim.
        /// </summary>
        /// <param name="subject">Subject to whom this claim belongs</param>
        /// <param name="user">The identifier name for the user whose properties are being retrieved.</param>
        /// <param name="issuer">Name of the system making this claim: NetBIOS name if this Directory Claim was issued by STS
        /// object appsecurity.interop.delegation.trustedclaimfactory.DelegatedTrustedClaimFactory pulling claims for an user
        /// which was not retrieved by this STS instance.Otherwise, string.Empty for a claim from this STS instance. See also: DelegatedTrustedClaimFactory.</param>
        /// <param name="original">Original issuer of the claim: The NetBIOS name of the claim system where this claim was first created.Otherwise, string.Empty for a claim from this STS instance.
        /// See also: DelegatedTrustedClaimFactory.</param>
        /// <param name="properties">Directory properties</param>
        /// <returns>The new claim</returns>
        public static Claim CreateDirectoryClaim(IClaimsPrincipal subject, string user, string issuer, string original, IDictionary<string, string> properties)
        {
            // This is the only public way to build the claim, because the constructor is
            // protected; the claim type and value type are always fixed here.
            return new DirectoryClaim(subject, user, issuer, original, properties);
        }

        /// <summary>Checks if the claim is a directory claim. A claim is considered to a directory claim if it is not null and its type is DirectoryClaim.ClaimTypeName</summary>
        /// <param name="claim">The claim to check</param>
        /// <returns>bool indicating whether the claim is a directory claim</returns>
        public static bool IsDirectoryClaim(Claim claim)
        {
            // The type comparison is ordinal and so case sensitive; a type differing only in case
            // is not treated as a directory claim.
            return claim != null && string.Compare(claim.ClaimType, DirectoryClaim.ClaimTypeName, System.StringComparison.Ordinal) == 0;
        }
    }
}
