using System;
using System.Globalization;
using System.Net;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// Checks and splits host names, IP addresses and host:port pairs, and joins URLs.
    /// </summary>
    public static class HostnameUtilities
    {
        /// <summary>
        /// True for a DNS name or an IPv4 or IPv6 address.
        /// </summary>
        public static bool IsValidHostName(string hostName)
        {
            return !string.IsNullOrEmpty(hostName) && Uri.CheckHostName(hostName) != UriHostNameType.Unknown;
        }

        /// <summary>
        /// The address that the text holds, or null when it holds none.
        /// </summary>
        public static IPAddress ParseIpAddress(string text)
        {
            IPAddress address;
            return IPAddress.TryParse(text, out address) ? address : null;
        }

        /// <summary>
        /// Splits "host", "host:port" or "[IPv6 address]:port"; false when the host is not valid or
        /// the port is not a number from 1 to 65535.
        /// </summary>
        public static bool TryParseHostAndPort(string hostAndPort, out string host, out int? port)
        {
            host = null;
            port = null;
            if (string.IsNullOrEmpty(hostAndPort))
                return false;

            var portText = (string)null;
            var closingBracket = hostAndPort.LastIndexOf(']');
            var colon = hostAndPort.LastIndexOf(':');
            if (hostAndPort.StartsWith("[", StringComparison.Ordinal) && closingBracket > 0)
            {
                host = hostAndPort.Substring(1, closingBracket - 1);
                if (closingBracket < hostAndPort.Length - 1)
                {
                    if (hostAndPort[closingBracket + 1] != ':')
                        return false;
                    portText = hostAndPort.Substring(closingBracket + 2);
                }
            }
            else if (colon >= 0 && colon == hostAndPort.IndexOf(':'))
            {
                host = hostAndPort.Substring(0, colon);
                portText = hostAndPort.Substring(colon + 1);
            }
            else
            {
                host = hostAndPort;
            }

            if (portText != null)
            {
                int value;
                if (!int.TryParse(portText, NumberStyles.None, CultureInfo.InvariantCulture, out value) || value < 1 || value > 65535)
                    return false;
                port = value;
            }

            return IsValidHostName(host);
        }

        /// <summary>
        /// Joins a base URL and a path with exactly one slash between them.
        /// </summary>
        public static string UrlCombine(string baseUrl, string path)
        {
            if (string.IsNullOrEmpty(path))
                return baseUrl;
            if (string.IsNullOrEmpty(baseUrl))
                return path;

            return baseUrl.TrimEnd('/') + "/" + path.TrimStart('/');
        }
    }
}
