/*
 * Decides which configured gateway, if any, a request passed through. A via hostname, when
 * present, drives the search: gateways are matched by hostname identifier, ties are broken by
 * request IP address, and a miss means failure. Without one, gateways are matched by any address
 * from forwarded-for, remote address and via VIP, and the call succeeds even when nothing matches.
 * The gateway list and the name array are fixed at construction and only read afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Obrotro.DeliveryServices.CoreUtilities;
using Obrotro.DeliveryServices.Diagnostics;

namespace Obrotro.DeliveryServices.GatewayIdentification
{
    public class GatewayDetector
    {
        public static readonly Tracer tracer = TraceHelper.Tracer;

        private readonly string serviceName;

        private readonly List<GatewayConfiguration> gateways;

        private readonly string[] gatewayNames;

        public GatewayDetector(List<GatewayConfiguration> gateways,  string serviceName)
        {
            // A null list becomes empty, so every lookup finds nothing instead of throwing.
            this.gateways = gateways ?? new List<GatewayConfiguration>();
            gatewayNames = this.gateways.Select(gw => gw.GatewayName).ToArray();
            this.serviceName = serviceName;
        }

        public bool TryDetectGateway(GatewayContext context, out DetectedGatewayState detectedGatewayState)
        {
            return TryDetectGateway(context, true, out detectedGatewayState);
        }

        public bool TryDetectGatewayNoLogging(GatewayContext context, out DetectedGatewayState detectedGatewayState)
        {
            return TryDetectGateway(context, false, out detectedGatewayState);
        }


        private bool TryDetectGateway(GatewayContext context, bool log, out DetectedGatewayState detectedGatewayState)
        {
            tracer.WriteVerbose("Attempting to detect gateway for data:\r\n{0}", context);

            var addresses = GetIPAddresses(context);
            var obrotroViaHostname = GetObrotroViaHostname(context);
            // With a via hostname, the result depends on a hostname match: false and a null state
            // when no gateway lists that name.
            if (obrotroViaHostname != null)
            {
                detectedGatewayState = FindGatewayByHostname(obrotroViaHostname, addresses);

                var matched = detectedGatewayState != null;

                if (log && !matched)
                {
                    GatewayLogger.LogGatewayUntrusted(this.serviceName, context, gatewayNames);
                }

                tracer.WriteVerbose("Success: {0}\r\nDetected:{1}", matched, detectedGatewayState);
                return matched;
            }
            else
            {
                // Without a via hostname the method returns true whether or not an address
                // matches; a null state means no gateway, and a warning is raised only when the
                // gateway header was non-empty.
                detectedGatewayState = FindGatewayByAddress(addresses);
                if (log && detectedGatewayState == null && !string.IsNullOrEmpty(context.ObrotroGateway))
                {
                    GatewayLogger.LogGatewayExpectedButNotDetectedWarning(this.serviceName, context, gatewayNames);
                }
                tracer.WriteVerbose("Success: true\r\nDetected:{0}", detectedGatewayState);
                return true;
            }
        }

        private DetectedGatewayState FindGatewayByHostname(string hostname, List<IPAddress> addresses)
        {
            var gatewayMatches = FindMatchingGateways(gateways, id => MatchesHost(hostname, id)).ToArray();
            if (gatewayMatches.Length == 0)
            {
                return null;
            }
            if (gatewayMatches.Length == 1)
            {
                return gatewayMatches[0].ToDetectedState();
            }

            var precisedMatches = gatewayMatches
                .Select(match => new
                {
                    match,
                    matchingAddressIdentifier = match.Gateway.Identifiers.FirstOrDefault(id => MatchesAddress(addresses, id))
                })
                .Where(m => m.matchingAddressIdentifier != null)
                .Select(m => m.match.ToDetectedState(m.matchingAddressIdentifier));

            var preciseMatch = precisedMatches.FirstOrDefault();
            return preciseMatch ?? gatewayMatches
                .Select(m => m.ToDetectedState()).FirstOrDefault();
        }

        private DetectedGatewayState FindGatewayByAddress(List<IPAddress> ipAddresses)
        {
            // First gateway in configuration order with an identifier whose address appears in the
            // request, or null.
            return FindMatchingGateways(gateways, id => MatchesAddress(ipAddresses, id))
                .Select(match => match.ToDetectedState())
                .FirstOrDefault();
        }

        private IEnumerable<GatewayMatch> FindMatchingGateways(
            IEnumerable<GatewayConfiguration> gatewaysToSearch,
            Func<GatewayIdentifier, bool> identifierTest)
        {
            // Lazily yields at most one match per gateway, pairing it with its first identifier
            // that passes the test, keeping configuration order.
            return gatewaysToSearch
                .Select(gateway => new
                {
                    gateway,
                    identifier = gateway.Identifiers.FirstOrDefault(identifierTest)
                })
                .Where(m => m.identifier != null)
                .Select(m => new GatewayMatch(m.gateway, m.identifier));
        }

        private static bool MatchesHost(string hostname, GatewayIdentifier identifier)
        {
            // Ordinal, case-insensitive comparison; identifiers without a name never match by
            // host.
            return identifier != null && identifier.Name != null && hostname.Equals(identifier.Name, StringComparison.OrdinalIgnoreCase);
        }

        private static bool MatchesAddress(List<IPAddress> addresses, GatewayIdentifier identifier)
        {
            // Contains compares by IPAddress equality, not by instance; identifiers without an
            // address never match.
            return identifier != null && identifier.Address != null && addresses.Contains(identifier.Address);
        }

        private string GetObrotroViaHostname(GatewayContext context)
        {
            if (string.IsNullOrEmpty(context.ObrotroVia))
            {
                return null;
            }

            // Only the first non-empty comma-separated entry is used, untrimmed: 'edge1,edge2'
            // gives 'edge1', ',edge2' gives 'edge2', and ',' gives null.
            var csvIps = context.ObrotroVia.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var firstIp = csvIps.FirstOrDefault();

            return firstIp;
        }

        private static List<IPAddress> GetIPAddresses(GatewayContext context)
        {
            // Matching only tests membership, so the order of the collected addresses does not
            // affect which gateway is chosen.
            var forwardedForIps = (context.ForwardedFor ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            var allIpStrings = forwardedForIps
                .Concat(new[] { context.RemoteAddress })
                .Concat(new[] { context.ObrotroViaVip });

            var allIps = allIpStrings.Select(ParseIPString);

            // Absent, blank or unparsable strings become null in ParseIPString and are filtered
            // out here.
            return allIps.WhereNotNull().ToList();
        }

        private static IPAddress ParseIPString(string ipString)
        {
            if (string.IsNullOrEmpty(ipString))
            {
                return null;
            }

            var trimmedIp = ipString.Trim();
            if (string.IsNullOrEmpty(trimmedIp))
            {
                return null;
            }

            var address = HostnameUtilities.ParseIpAddress(trimmedIp);

            if (address == null)
            {
                tracer.WriteWarning("Failed to parse ip address '{0}'", ipString);
            }

            return address;
        }

        private class GatewayMatch
        {
            private readonly GatewayConfiguration gateway;
            private readonly GatewayIdentifier identifier;

            public GatewayMatch(GatewayConfiguration gateway, GatewayIdentifier identifier)
            {
                if (gateway == null)
                {
                    throw new ArgumentNullException("gateway");
                }
                if (identifier == null)
                {
                    throw new ArgumentNullException("identifier");
                }

                this.gateway = gateway;
                this.identifier = identifier;
            }

            public GatewayConfiguration Gateway
            {
                get { return gateway; }
            }

            public DetectedGatewayState ToDetectedState(GatewayIdentifier secondaryIdentifier = null)
            {
                return new DetectedGatewayState(
                    Gateway.GatewayName, 
                    identifier.Name ?? (secondaryIdentifier != null ? secondaryIdentifier.Name : null), 
                    identifier.Address ?? (secondaryIdentifier != null ? secondaryIdentifier.Address : null)
                );
            }
        }
    }
}
