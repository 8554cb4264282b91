/*
 * Turns the address strings from a configuration store query, each tagged with an XMLAddressType,
 * into ServiceAddress objects when an AddressInfo is built, and stores them alongside the ticket
 * tag, connection config and web socket port. AddressInfoSSKAndMPSService bundles one AddressInfo
 * with an MPSService and a session sharing key. Both classes have private setters, so their values
 * are fixed once the constructor returns.
 */
using System;
using com.obrotro.wing.config;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient.types;
using com.obrotro.wing.types;

namespace com.obrotro.wing.core.mpssourceimpl {
    /// <summary>
    /// Holder for the Server Address, SSLRelayAddress, and TicketTag returned in the ConfigurationStore query
    /// </summary>
    public sealed class AddressInfo {
        /// <summary>
        /// Creates an instance of AddressInfo using the data returned by the ConfigurationStore query
        /// </summary>
        public AddressInfo(
            string serverAddress,
            XMLAddressType serverAddressType,
            string sslRelayAddress,
            XMLAddressType sslRelayAddressType,
            string ticketTag,
			string cgpAddress,
			XMLAddressType cgpAddressType,
			MPSConnectionConfig connection,
            string webSocketPort)
		{
			// The three addresses are converted independently. A missing address or type leaves
			// that property null, but a bad port throws ArgumentException out of the constructor.
			ServerAddress = ToServiceAddress(serverAddress, serverAddressType);
            SSLRelayAddress = ToServiceAddress(sslRelayAddress, sslRelayAddressType);
            TicketTag = ticketTag;
			CGPAddress = ToServiceAddress(cgpAddress, cgpAddressType);
			Connection = connection;
            WebSocketPort = webSocketPort;
        }

        public ServiceAddress ServerAddress { get; private set; }
        public ServiceAddress SSLRelayAddress { get; private set; }
        public string TicketTag { get; private set; }
        public ServiceAddress CGPAddress { get; private set; }
        public string WebSocketPort { get; private set; }
        public MPSConnectionConfig Connection { get; private set; }

		/// <summary>
		/// Chooses a conversion by address type. Types that need a port split or parse the string,
		/// and the rest pass it through.
		/// </summary>
		private static ServiceAddress ToServiceAddress(string addr, XMLAddressType addrType) {
            // If either the string or its type is null, the result is null rather than an error.
            if (addr == null || addrType == null) {
                return null;
            }

            if (addrType == XMLAddressType.DNS) {
                return new ServiceAddress(addr);
            }

            // An IPv4 string is wrapped in IPv4Address before it becomes a ServiceAddress.
            if (addrType == XMLAddressType.IPv4) {
                var hostName = new IPv4Address(addr);
                return new ServiceAddress(hostName);
            }

            if (addrType == XMLAddressType.DNS_PORT || addrType == XMLAddressType.IPv4_PORT) {
                // The split is at the last colon, so "server01:8080" gives host "server01" and
                // port 8080. A string with no colon gives -1 here, and the Substring call below
                // then throws ArgumentOutOfRangeException outside the try.
                int colonPos = addr.LastIndexOf(":");

                string hostAddr = addr.Substring(0, colonPos);
                string portStr = addr.Substring(colonPos + 1);
                try {
                    // ushort.Parse allows only 0–65535, so "70000" raises OverflowException and
                    // "abc" raises FormatException. Both are turned into the ArgumentException
                    // below.
                    var port = ushort.Parse(portStr);
                    var serviceAddress = new ServiceAddress(hostAddr, port);
                    return serviceAddress;
                } catch (Exception e) {
                    // The replacement exception names the port and the full address but does not
                    // carry the original exception. Any other exception type is rethrown unchanged
                    // by the bare throw.
                    if (e is ArgumentException || e is FormatException || e is OverflowException) {
                        throw new ArgumentException("Tried and failed to parse the port number: " + portStr + "taken from server address: " + addr);
                    }
                    throw;
                }
            }

            if (addrType == XMLAddressType.PORT) {
                ServiceAddress serviceAddress;
                try {
                    // For the PORT type the whole string is the port and the host is null. This
                    // uses int.Parse, so values above 65535 are not rejected at this step.
                    serviceAddress = new ServiceAddress(null, int.Parse(addr));
                } catch (Exception e) {
                    if (e is ArgumentException || e is FormatException || e is OverflowException) {
                        throw new ArgumentException("Tried and failed to parse the port number: " + addr);
                    }
                    throw;
                }
                return serviceAddress;
            }

            // Any other address type falls back to using the raw string as the host, the same as
            // DNS.
            return new ServiceAddress(addr);
        }
    }

    /// <summary>
    /// A plain holder with no null checks, so each value comes back exactly as it was passed in.
    /// </summary>
    public sealed class AddressInfoSSKAndMPSService {
        public AddressInfo AddressInfo { get; private set; }
        public MPSService MPSService { get; private set; }
        public string SessionSharingKey { get; private set; }

        public AddressInfoSSKAndMPSService(AddressInfo addressInfo, MPSService mpsService, string sessionSharingKey) {
            AddressInfo = addressInfo;
            MPSService = mpsService;
            SessionSharingKey = sessionSharingKey;
        }
    }
}
