/*
 * Provides static helpers for certificate subject names and URI hosts. GetCertificateCommonName
 * passes a certificate's Subject to ParseCommonName, which uses a regex to extract the first CN
 * value. UpdateUriHost rebuilds an http or https URI with a new host, keeping a non-default port
 * and dropping any path or query.
 */
namespace Obrotro.DeliveryServices.Web.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Security.Cryptography.X509Certificates;
    using System.Text.RegularExpressions;
    
    public static class WebSiteUtilities
    {
        // Defines the regex used to match highly unpredictably formatted subject names by cert.Subject
        private static readonly Regex CommonNameRegex = new Regex(@"(?:(?:^|\,)\s*)CN\=\s*(?'commonName'[^\,]*)(?:\,|$)");
        /// <summary>
        /// Keyed ignoring case, so a scheme written 'HTTPS' still finds 443.
        /// </summary>
        private static readonly Dictionary<string, int> defaultPortsForProtocols = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            { Uri.UriSchemeHttp, 80 },
            { Uri.UriSchemeHttps, 443 },
        };

        public static string GetCertificateCommonName(X509Certificate2 certificate)
        {
            return certificate == null ? null: ParseCommonName(certificate.Subject);
        }

        public static string ParseCommonName(string subjectName)
        {
            // Null is turned into an empty string so Match never receives null. For example,
            // 'O=Org, CN=web01, C=US' yields 'web01', which is the text up to the next comma.
            var match = CommonNameRegex.Match(subjectName ?? string.Empty);
            if (!match.Success) return null;

            var commonName = GetGroupValue(match, "commonName");
            return commonName;
        }

        public static string UpdateUriHost(string uriString, string hostname)
        {
            try
            {
                Uri uri = new Uri(uriString);
                string scheme = uri.Scheme;
                // Any other scheme, such as ftp, is returned unchanged.
                if (!uri.IsAbsoluteUri || !WebSiteUtilities.defaultPortsForProtocols.ContainsKey(scheme)) return uriString;
                string result = scheme + Uri.SchemeDelimiter + hostname;
                if (uri.Port != WebSiteUtilities.defaultPortsForProtocols[scheme])
                    result = result + ":" + uri.Port;
                return result;
            }
            catch (UriFormatException ex)
            {
                Trace.WriteLine(String.Format("Invalid uri '{0}' in certificate: {1}", uriString, ex));
                return uriString;
            }
        }

        private static string GetGroupValue(Match match, string groupName)
        {
            var group = match.Groups[groupName];
            if (group == null) return null;

            return group.Value;
        }
    }
}
