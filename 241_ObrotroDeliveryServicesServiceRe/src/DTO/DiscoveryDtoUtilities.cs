/*
 * Picks the authentication type a gateway advertises from a primary and a fallback choice. A
 * SmartCard primary defers to the fallback, so primary SmartCard with fallback RSA gives RSA. A
 * fallback of None or SmartCard yields GatewayKnows instead. Any other named primary is returned
 * unchanged.
 */
namespace Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO {
    using System;

    using authType = Obrotro.DeliveryServices.ServiceRecords.Configuration.DTO.Discovery.authType;

    public static class DiscoveryDtoUtilities {
        public static authType GetGatewayAuthType(authType primaryAuthType, authType fallbackAuthType) {
            switch (primaryAuthType) {
                case authType.SmartCard:
                    switch (fallbackAuthType) {
                        case authType.None:
                        case authType.SmartCard:
                            return (authType.GatewayKnows);
                        case authType.Domain:
                        case authType.RSA:
                        case authType.DomainAndRSA:
                        case authType.SMS:
                        case authType.GatewayKnows:
                            return (fallbackAuthType);
                        default:
                            throw new ArgumentOutOfRangeException("fallbackAuthType");
                    }
                case authType.None:
                case authType.Domain:
                case authType.RSA:
                case authType.DomainAndRSA:
                case authType.SMS:
                case authType.GatewayKnows:
                    return (primaryAuthType);
                default:
                    // Reached for any value with no named member, such as 0, which is what an
                    // unassigned authType holds because its members start at 1.
                    throw new ArgumentOutOfRangeException("primaryAuthType");
            }
        }
    }
}
