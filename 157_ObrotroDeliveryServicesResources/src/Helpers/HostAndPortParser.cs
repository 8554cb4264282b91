namespace Obrotro.DeliveryServices.ResourcesCommon.Web.Helpers
{
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;

    using com.obrotro.wing.core;

    /// <summary>
    /// Parser for HostAndPort strings to a HostAndPort definition
    /// </summary>
    public class HostAndPortParser
    {
        /// <summary>
        /// Parses a list of HostAndPort definitions, throwing a configuration settings exception when something is wrong
        /// </summary>
        /// <param name="values">the list of HostAndPort definitions to translate</param>
        /// <returns>list of HostAndPort objects</returns>
        public static List<HostAndPort> Parse(IEnumerable<string> values)
        {
            // values must not be null. Parsing stops at the first bad entry, so one invalid
            // setting rejects the whole list.
            return values.Select(ToHostAndPort).ToList();
        }

        /// <summary>
        /// Parses a single HostAndPort definition, throwing a configuration settings exception when something is wrong
        /// </summary>
        /// <param name="hostnameAndPort">The HostAndPort definition to translate</param>
        /// <returns>HostAndPort object</returns>
        private static HostAndPort ToHostAndPort(string hostnameAndPort)
        {
            HostAndPort hostAndPort = HostAndPort.ParseFromString(hostnameAndPort);

            // ParseFromString returns null for text it cannot parse. That is turned into a
            // configuration error quoting the bad value.
            if (hostAndPort == null)
            {
                throw new ConfigurationErrorsException("Invalid host (+port) : '" + hostnameAndPort + "'");
            }

            return hostAndPort;
        }
    }
}
