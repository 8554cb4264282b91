/*
 * Manages http.sys URL reservations by running netsh and parsing its text output. Add and remove
 * build netsh command lines. The query reads every reservation through EnumerateAccessToUrlPrexfix
 * and matches the account without regard to case. RunNetsh captures standard output and waits for
 * netsh to exit. It throws InvalidOperationException, carrying that output, when the exit code is
 * not zero.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;

namespace Obrotro.DeliveryServices.Framework.Http
{
    /// <summary>
    /// Reserves URL prefixes of the HTTP server API (http.sys) for accounts, through netsh.
    /// </summary>
    public static class HttpUtils
    {
        /// <summary>
        /// Matched at the start of each trimmed line of the netsh listing to find where a
        /// reservation begins.
        /// </summary>
        [Localizable(false)]
        private const string ReservedUrlLabel = "Reserved URL";

        /// <summary>
        /// Matched the same way to find each account line under the current reservation.
        /// </summary>
        [Localizable(false)]
        private const string UserLabel = "User:";

        /// <summary>
        /// Lets the account listen on the URL prefix, e.g. "http://+:8080/Obrotro/".
        /// </summary>
        public static void AddAccessToUrlPrefix(string urlPrefix, string account)
        {
            // The account is quoted so that names with spaces, such as NT AUTHORITY\NETWORK
            // SERVICE, stay one argument.
            RunNetsh(string.Format("http add urlacl url={0} user=\"{1}\"", urlPrefix, account));
        }

        public static void RemoveAccessToUrlPrefix(string urlPrefix, string account)
        {
            // Deletes the whole reservation of the prefix.
            RunNetsh(string.Format("http delete urlacl url={0}", urlPrefix));
        }

        /// <summary>
        /// Whether the URL prefix is reserved for the account.
        /// </summary>
        public static bool QueryAccessToUrlPrexfix(string urlPrefix, string account)
        {
            List<string> accounts;
            // Returns false when the prefix is not reserved at all. The prefix lookup also ignores
            // case, through the dictionary's comparer.
            return EnumerateAccessToUrlPrexfix().TryGetValue(urlPrefix, out accounts)
                && accounts.Any(a => string.Equals(a, account, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Each reserved URL prefix with the accounts that it is reserved for.
        /// </summary>
        public static Dictionary<string, List<string>> EnumerateAccessToUrlPrexfix()
        {
            var reservations = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
            List<string> accounts = null;
            // Lines are split on newline and trimmed, which also removes the carriage return of
            // Windows line ends.
            foreach (string line in RunNetsh("http show urlacl").Split('\n').Select(l => l.Trim()))
            {
                if (line.StartsWith(ReservedUrlLabel, StringComparison.OrdinalIgnoreCase))
                {
                    accounts = new List<string>();
                    reservations[line.Substring(line.IndexOf(':') + 1).Trim()] = accounts;
                }
                else if (accounts != null && line.StartsWith(UserLabel, StringComparison.OrdinalIgnoreCase))
                {
                    // User lines before any reservation are skipped while accounts is still null.
                    accounts.Add(line.Substring(UserLabel.Length).Trim());
                }
            }
            return reservations;
        }

        private static string RunNetsh(string arguments)
        {
            Trace.WriteLine("HttpUtils: netsh " + arguments);
            var startInfo = new ProcessStartInfo("netsh", arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                CreateNoWindow = true
            };
            using (Process netsh = Process.Start(startInfo))
            {
                // The output is read to the end before waiting, since waiting first could block
                // once the redirected output pipe fills.
                string output = netsh.StandardOutput.ReadToEnd();
                netsh.WaitForExit();
                if (netsh.ExitCode != 0)
                {
                    throw new InvalidOperationException(string.Format("netsh {0} failed ({1}): {2}", arguments, netsh.ExitCode, output.Trim()));
                }
                return output;
            }
        }
    }
}
