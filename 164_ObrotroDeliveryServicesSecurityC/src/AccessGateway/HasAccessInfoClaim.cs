using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Obrotro.DeliveryServices.Security.Claims.Interfaces;

namespace Obrotro.DeliveryServices.Security.Claims.Specializations.AccessGateway
{
    /// <summary>
    /// HasAccessInfoClaim is a subclass of Claim class representing access information reported by a gateway.
    /// </summary>
    [Localizable(false)]
    public class HasAccessInfoClaim : Claim
    {
        /// <summary>
        /// Camino claim type name for the HasAccessInfoClaim
        /// </summary>
        public const string ClaimTypeName = "uri:obrotro.deliveryservices.claim.hasAccessInfo";
        /// <summary>
        /// Value type name for gateway claim
        /// </summary>
        public static readonly string ValueTypeName = "string";        

        /// <summary>
        /// Gateway AccessMode property key name for gateway claim
        /// </summary>
        public static readonly string AccessModeProperty = "accessMode";

        /// <summary>
        /// Gateway ClientAddress property key name for gateway claim
        /// </summary>
        public static readonly string ClientAddressProperty = "clientAddress";

        /// <summary>
        /// Gateway ClientName property key name for gateway claim
        /// </summary>
        public static readonly string ClientNameProperty = "clientName";

        /// <summary>
        /// Gateway FarmId property key name for gateway claim
        /// </summary>
        public static readonly string FarmIdProperty = "farmId";

        /// <summary>
        /// Gateway FarmName property key name for gateway claim
        /// </summary>
        public static readonly string FarmNameProperty = "farmName";

        /// <summary>
        /// Gateway SessionId property key name for gateway claim
        /// </summary>
        public static readonly string SessionIdProperty = "sessionId";

        /// <summary>
        /// Gateway GatewayName property key name for gateway claim
        /// </summary>
        public static readonly string GatewayNameProperty = "gatewayName";

        /// <summary>
        /// Gateway GatewayAddress property key name for gateway claim
        /// </summary>
        public static readonly string GatewayAddressProperty = "gatewayAddress";

        /// <summary>
        /// Gateway Username property key name for gateway claim
        /// </summary>
        public static readonly string UsernameProperty = "agUsername";

        /// <summary>
        /// Gateway Domain property key name for gateway claim
        /// </summary>
        public static readonly string DomainProperty = "agDomain";

        /// <summary>
        /// Gateway SslProxyHost property key name for gateway claim
        /// </summary>
        public static readonly string SslProxyHostProperty = "sslProxyHost";

        /// <summary>
        /// Gateway Conditions property key name for gateway claim
        /// </summary>
        public static readonly string ConditionsProperty = "conditions";

        /// <summary>
        /// Default separator of conditions attribute
        /// </summary>
        public static readonly char[] AccessConditonsSeparator = new char[] { '\n' };

        /// <summary>
        /// Separator used to join conditions into a single attribute
        /// </summary>
        private static readonly string AccessConditonsJoin = new string(AccessConditonsSeparator);

        /// <summary>
        /// Constructs a <see cref="HasAccessInfoClaim"/> object
        /// </summary>
        /// <param name="subject">Subject representing this claim</param>
        /// <param name="issuer">Issuer of this claim</param>
        /// <param name="original">Original issuer of this claim</param>
        public HasAccessInfoClaim(IClaimsPrincipal subject, string issuer, string original) :
            base(subject, ClaimTypeName, bool.FalseString, ValueTypeName, issuer, original, null)
        {
        }

        /// <summary>
        /// Constructs a <see cref="HasAccessInfoClaim"/> object
        /// </summary>
        /// <param name="subject">Subject representing this claim</param>
        /// <param name="issuer">Issuer of this claim</param>
        /// <param name="original">Original issuer of this claim</param>
        /// <param name="props">extra properties</param>
        protected HasAccessInfoClaim(IClaimsPrincipal subject, string issuer, string original, IDictionary<string, string> props)
                    : base(subject, ClaimTypeName, bool.TrueString, ValueTypeName, issuer, original, props)
        {
        }

        #region Static Methods

        /// <summary>
        /// Create claim instance.
        /// </summary>
        public static Claim CreateHasAccessInfoClaim(IClaimsPrincipal subject, string issuer, string original, AccessInfo accessInfo)
        {
            // Unlike the public constructor, this path requires data, because the claim value will
            // be "True".
            if (accessInfo == null)
            {
                throw new ArgumentNullException("accessInfo");
            }

            // Stays null when there are no conditions, so the property is stored as null instead
            // of an empty string.
            string conditions = null;
            if (accessInfo.AccessConditions != null)
            {
                // The seed is null so the first condition is taken as it is; with an empty seed
                // the result would start with a newline. For {"a","b"} the result is "a\nb". An
                // empty array gives null.
                conditions = accessInfo.AccessConditions.Aggregate(
                    (string)null, //Don't use Empty here
                    (current, condition) => current != null ? string.Format("{0}{1}{2}", current, AccessConditonsJoin, condition) : condition);
            }

            // Every key is always added, even with a null value, so readers find the key and get
            // null.
            var props = new Dictionary<string, string>
                                {
                                    { AccessModeProperty, accessInfo.AccessMode },
                                    { ClientAddressProperty, accessInfo.ClientAddress },
                                    { ClientNameProperty, accessInfo.ClientName },
                                    { FarmIdProperty, accessInfo.FarmId },
                                    { FarmNameProperty, accessInfo.FarmName },
                                    { SessionIdProperty, accessInfo.SessionId },
                                    { GatewayNameProperty, accessInfo.GatewayName },
                                    { GatewayAddressProperty, accessInfo.GatewayAddress },
                                    { UsernameProperty, accessInfo.AGUsername },
                                    { DomainProperty, accessInfo.AGDomain },
                                    { SslProxyHostProperty, accessInfo.SslProxyHost },
                                    { ConditionsProperty, conditions }
                                };
                        
            // This constructor sets the claim value to "True"; the public constructor sets "False"
            // and stores no properties.
            return new HasAccessInfoClaim(subject, issuer, original, props);
        }

        /// <summary>
        /// Checks whether a claim is an access info claim or not.
        /// </summary>
        /// <param name="claim">The <see cref="Claim"/> object for which need to be checked.</param>
        /// <returns>True if a claim is an access info claim, false otherwise.</returns>
        public static bool IsHasAccessInfoClaim(Claim claim)
        {
            // Null claims give false here; the extension method it calls does not check for null.
            return claim != null && claim.IsHasAccessInfoClaim();
        }

        /// <summary>
        /// Determines whether the given claim has access information
        /// </summary>
        public static bool HasAccessInfo(Claim claim)
        {
            // True only for an access info claim whose value is "True" in any case, not for the
            // bare "False" form.
            return claim != null && claim.HasAccessInfo();
        }

        /// <summary>
        /// These static wrappers return null for a null claim and otherwise leave the type and
        /// value check to the extension methods.
        /// </summary>
        public static string AccessMode(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }

            return claim.AccessMode();
        }

        public static string ClientAddress(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }

            return claim.ClientAddress();
        }

        public static string ClientName(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }

            return claim.ClientName();
        }

        public static string FarmId(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }

            return claim.FarmId();
        }

        public static string FarmName(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }

            return claim.FarmName();
        }

        public static string SessionId(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }

            return claim.SessionId();
        }

        public static string GatewayName(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }

            return claim.GatewayName();
        }

        public static string GatewayAddress(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }

            return claim.GatewayAddress();
        }

        public static string AGUsername(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }

            return claim.AGUsername();
        }

        public static string AGDomain(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }

            return claim.AGDomain();
        }

        public static string SslProxyHost(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }

            return claim.SslProxyHost();
        }

        /// <summary>
        /// Null when the claim is null or holds no conditions; never an empty array.
        /// </summary>
        public static string[] Conditions(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }

            return claim.Conditions();
        }

        /// <summary>
        /// Null unless the claim is an access info claim with value "True".
        /// </summary>
        public static AccessInfo AccessInfo(Claim claim)
        {
            if (claim == null)
            {
                return null;
            }

            return claim.AccessInfo();
        }


        #endregion
    }
}
