using System;
using System.Collections.Generic;
using System.Linq;

using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway
{
    /// <summary>
    /// Extensions for gateway claim type.
    /// </summary>
    public static class GatewayClaimExtensions
    {
        /// <summary>
        /// Checks whether a claim is gateway claim or not.
        /// </summary>
        /// <param name="claim">The <see cref="Claim"/> object for which need to be checked.</param>
        /// <returns>True for gateway claim, false otherwise.</returns>
        public static bool IsGatewayClaim(this Claim claim)
        {
            // Ordinal comparison, so the type name must match exactly, including case.
            return string.CompareOrdinal(claim.ClaimType, GatewayClaim.ClaimTypeName) == 0;
        }

        /// <summary>
        /// Returns the type of the gateway back-end cluster
        /// </summary>
        /// <param name="claim">the claim object</param>
        /// <returns>type of the gateway back-end cluster</returns>
        public static string ClusterName(this Claim claim)
        {
            // Gives null for any claim that is not a gateway claim, so callers need not check the
            // type first.
            if (!claim.IsGatewayClaim())
            {
                return null;
            }

            return claim.Value;
        }

        /// <summary>
        /// Gets the specified claim type
        /// </summary>
        /// <param name="claim">The gateway claim object.</param>
        /// <param name="propertyName">The GatewayClaim type</param>
        /// <returns>null if the claim type is not found</returns>
        private static string GetClaimProperty(this Claim claim, string propertyName)
        {
            // Empty property names are rejected the same way as null ones.
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException("propertyName");
            }

            // Any claim type other than the gateway type, a null property map, or a missing key
            // all produce null instead of an exception.
            if (!claim.IsGatewayClaim() || claim.Properties == null || !claim.Properties.ContainsKey(propertyName))
            {
                return null;
            }

            return claim.Properties[propertyName];     
        }

        /// <summary>
        /// Gets the <see cref="GatewayEvidence"/> for claim.
        /// </summary>
        /// <param name="claim">Claim for which to lookup</param>
        /// <returns>Instance of <see cref="GatewayEvidence"/> for the claim or null.</returns>
        public static GatewayEvidence GatewayEvidence(this Claim claim)
        {
            // Non-gateway claims yield null, but a gateway claim always yields an evidence object,
            // even when every header is null.
            if (!claim.IsGatewayClaim())
            {
                return null;
            }

            return new GatewayEvidence
                       {
                           GatewayHeader = claim.GatewayHeader(),
                           GatewayVipHeader = claim.GatewayVipHeader(),
                           RemoteServer = claim.RemoteAddress(),
                           XforwardedForHeader = claim.XforwardedFor()
                       };
        }

        /// <summary>
        /// Returns property GatewayHeader from a gateway claim
        /// </summary>
        /// <param name="claim">The gateway claim object</param>
        /// <returns>a string value of the Gateway GatewayHeader</returns>
        public static string GatewayHeader(this Claim claim)
        {
            return claim.GetClaimProperty(GatewayClaim.GatewayHeaderProperty);
        }

        /// <summary>
        /// Returns property GatewayVipHeader from a gateway claim
        /// </summary>
        /// <param name="claim">The gateway claim object</param>
        /// <returns>a string value of the Gateway GatewayVipHeader</returns>
        public static string GatewayVipHeader(this Claim claim)
        {
            return claim.GetClaimProperty(GatewayClaim.GatewayVipHeaderProperty);
        }

        /// <summary>
        /// Returns property xforwardedFor from a gateway claim
        /// </summary>
        /// <param name="claim">The gateway claim object</param>
        /// <returns>a string value of the Gateway xforwardedFor</returns>
        public static string XforwardedFor(this Claim claim)
        {
            return claim.GetClaimProperty(GatewayClaim.XforwardedForProperty);
        }

        /// <summary>
        /// Gets the property RemoteServer from a gateway claim.
        /// </summary>
        /// <param name="claim">Claim for which to lookup</param>
        /// <returns>GatewayClaim::RemoteServerProperty as string</returns>
        public static string RemoteAddress(this Claim claim)
        {
            return claim.GetClaimProperty(GatewayClaim.RemoteAddressProperty);
        }

        /// <summary>
        /// Extension method to get all the gateway claims from the claims principal object.
        /// </summary>
        /// <param name="claimsPrincipal">The connect ClaimsPrincipal object</param>
        /// <returns>A list of gateway claims</returns>
        public static List<Claim> GatewayClaims(this IClaimsPrincipal claimsPrincipal)
        {
            // Gets every claim of this type from the principal; a user may carry more than one.
            return Claim.FindClaims(claimsPrincipal.Claims, GatewayClaim.ClaimTypeName);
        }

        /// <summary>
        /// Gets the first gateway claim founded from the claims principal with no specific order.
        /// </summary>
        /// <param name="claimsPrincipal">The ClaimsPrincipal object</param>
        /// <returns>One of the gateway claims, or null if none</returns>
        public static Claim FirstGatewayClaim(this IClaimsPrincipal claimsPrincipal)
        {
            // Which claim counts as first depends on FindClaims ordering; null when the principal
            // has none.
            return Claim.FindClaims(claimsPrincipal.Claims, GatewayClaim.ClaimTypeName).FirstOrDefault();
        }
    }
}
