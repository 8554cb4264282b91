using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway
{
    /// <summary>
    /// Represents a remote access gateway authentication with properties containing headers from gateway
    /// </summary>
    [Localizable(false)]
    public class GatewayClaim : Claim
    {
        /// <summary>
        /// Camino claim type name for gateway claim
        /// </summary>
        public const string ClaimTypeName = "uri:obrotro.deliveryservices.claim.accessGateway";

        /// <summary>
        /// Constructs a <see cref="GatewayClaim"/> object
        /// </summary>
        /// <param name="subject">Subject representing this claim</param>
        /// <param name="issuer">Issuer of this claim</param>
        /// <param name="original">Original issuer of this claim</param>
        /// <param name="clusterName">value of claim</param>
        /// <param name="props">extra properties</param>
        protected GatewayClaim(IClaimsPrincipal subject, string issuer, string original, string clusterName, IDictionary<string, string> props)
            : base(subject, ClaimTypeName, clusterName, ValueTypeName, issuer, original, props)
        {
        }

        /// <summary>
        /// Creates a <see cref="GatewayClaim"/> with extra properties populated from <see cref="GatewayEvidence"/>.
        /// </summary>
        /// <param name="subject">Subject representing access gateway.posture </param>
        /// <param name="issuer">Issuer of this claim</param>
        /// <param name="original">Original issuer of this claim</param>
        /// <param name="clusterName">value of claim</param>
        /// <param name="evidence">A gateway data for extra properties.</param>
        /// <returns>An instance of <see cref="GatewayClaim"/>.</returns>
        public static Claim CreateGatewayClaim(IClaimsPrincipal subject, string issuer, string original, string clusterName, GatewayEvidence evidence)
        {
            // An empty cluster name is rejected as well as null, both reported as
            // ArgumentNullException, because the name becomes the claim value.
            if (string.IsNullOrEmpty(clusterName))
            {
                throw new ArgumentNullException("clusterName");
            }
            
            // A null evidence still yields a claim; all four header properties are then stored
            // with null values rather than left out.
            var hasEvidence = evidence != null;

            // The four keys are always present in the dictionary, so readers get null from the
            // stored value, not from a missing key.
            return new GatewayClaim(subject, issuer, original, clusterName,
                        new Dictionary<string, string> {
                            { GatewayHeaderProperty, hasEvidence? evidence.GatewayHeader : null },
                            { GatewayVipHeaderProperty, hasEvidence? evidence.GatewayVipHeader : null },
                            { XforwardedForProperty, hasEvidence? evidence.XforwardedForHeader: null },
                            { RemoteAddressProperty, hasEvidence? evidence.RemoteServer : null }
                        });
        }

        /// <summary>
        /// Value type name for gateway claim
        /// </summary>
        public static readonly string ValueTypeName = "string";

        /// <summary>
        /// Gateway GatewayHeader property key name for gateway claim.
        /// </summary>
        public static readonly string GatewayHeaderProperty = "gatewayHeader";
       
        /// <summary>
        /// Gateway GatewayVipHeader property key name for gateway claim.
        /// </summary>
        public static readonly string GatewayVipHeaderProperty = "gatewayVipHeader";

        /// <summary>
        /// Gateway server xforwardedFor property key name for gateway claim.
        /// </summary>
        public static readonly string XforwardedForProperty = "xForwardedFor";

        /// <summary>
        /// Gateway RemoteServer property key name for gateway claim.
        /// </summary>
        public static readonly string RemoteAddressProperty = "remoteAddress";

        #region Static Methods

        /// <summary>
        /// Checks whether a claim is a gateway claim or not.
        /// </summary>
        /// <param name="claim">The <see cref="Claim"/> object for which need to be checked.</param>
        /// <returns>True if a claim is a gateway claim, false otherwise.</returns>
        public static bool IsGatewayClaim(Claim claim)
        {
            // Null is answered with false here, while the extension method it calls would throw on
            // a null claim.
            return (claim != null && claim.IsGatewayClaim());
        }

        /// <summary>
        /// Returns instance of <see cref="GatewayEvidence"/> of the claim or null.
        /// </summary>
        /// <param name="claim">The <see cref="Claim"/> object.</param>
        /// <returns>Instance of <see cref="GatewayEvidence"/> of the claim or null.</returns>
        public static GatewayEvidence GatewayEvidence(Claim claim)
        {
            // Null claim gives null; a claim of another type also gives null through the extension
            // method.
            if (claim == null)
            {
                return null;
            }

            // Builds a new evidence object from the stored properties each time, so changes to it
            // do not reach the claim.
            return claim.GatewayEvidence();
        }

        /// <summary>
        /// Returns Gateway GatewayHeader of the <see cref="GatewayClaim"/> or null.
        /// </summary>
        /// <param name="claim">The <see cref="Claim"/> object.</param>
        /// <returns>Server of the <see cref="GatewayClaim"/> or null.</returns>
        public static string GatewayHeader(Claim claim)
        {
            // Each of these static wrappers only adds the null check; the type check and key
            // lookup happen in the extension methods.
            if (claim == null)
            {
                return null;
            }

            return claim.GatewayHeader();
        }

        /// <summary>
        /// Returns Gateway GatewayVipHeader of the <see cref="GatewayClaim"/> or null.
        /// </summary>
        /// <param name="claim">The <see cref="Claim"/> object.</param>
        /// <returns>GatewayVipServer of the <see cref="GatewayClaim"/> or null.</returns>
        public static string GatewayVipHeader(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }

            return claim.GatewayVipHeader();
        }

        /// <summary>
        /// Returns Gateway xforwardedFor of the <see cref="GatewayClaim"/> or null.
        /// </summary>
        /// <param name="claim">The <see cref="Claim"/> object.</param>
        /// <returns>XforwardedForServer of the <see cref="GatewayClaim"/> or null.</returns>
        public static string XforwardedFor(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }

            return claim.XforwardedFor();
        }

        /// <summary>
        /// Returns Gateway RemoteServer of the <see cref="GatewayClaim"/> or null.
        /// </summary>
        /// <param name="claim">The <see cref="Claim"/> object.</param>
        /// <returns>RemoteServer of the <see cref="GatewayClaim"/> or null.</returns>
        public static string RemoteAddress(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }

            return claim.RemoteAddress();
        }

        #endregion
    }
}
