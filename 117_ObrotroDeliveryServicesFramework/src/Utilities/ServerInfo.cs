/*
 * Pairs a machine name with a DNS host name, requires both to be non-empty, and compares pairs by
 * value. The parameterless constructor and LocalServer fill both names from the local computer.
 * Equality and hashing ignore letter case using ordinal comparison, so instances naming the same
 * server in different case are equal and hash alike.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Net;

namespace Obrotro.DeliveryServices.Framework.Utilities
{
    [SuppressMessage("Microsoft.Interoperability", "CA1409:ComVisibleTypesShouldBeCreatable", Justification = "Only intended to be shared between PowerShell commands")]
    [SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible", Justification = "Only intended to be shared between PowerShell commands")]
    [SuppressMessage("Microsoft.Interoperability", "CA1407:AvoidStaticMembersInComVisibleTypes", Justification = "Only intended to be shared between PowerShell commands")]
    public class ServerInfo
    {
        #region Constructors

        public ServerInfo()
            : this(Environment.MachineName, Dns.GetHostName())
        {
        }

        public ServerInfo(string machineName, string hostname)
        {
            // These checks reject empty strings as well as null, so Equals and GetHashCode can
            // assume both names are non-null; the private setters keep them that way after
            // construction.
            if (string.IsNullOrEmpty(machineName))
            {
                throw new ArgumentNullException("machineName");
            }
            if (string.IsNullOrEmpty(hostname))
            {
                throw new ArgumentNullException("hostname");
            }

            MachineName = machineName;
            Hostname = hostname;
        }

        #endregion

        #region Properties

        public string MachineName
        {
            get;
            private set;
        }

        public string Hostname
        {
            get;
            private set;
        }

        public static ServerInfo LocalServer
        {
            // Not cached: each read builds a new instance, which reads the machine and host names
            // again.
            get { return new ServerInfo(); }
        }

        #endregion

        #region Overrides and Helpers

        [Localizable(false)]
        public override string ToString()
        {
            return $"ServerInfo MachineName: {MachineName} Hostname: {Hostname}";
        }

        public bool Equals(ServerInfo other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Both names must match, ignoring case, so "SRV1"/"web" equals "srv1"/"WEB".
            return other.Hostname.Equals(Hostname, StringComparison.OrdinalIgnoreCase) && other.MachineName.Equals(MachineName, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The exact type check means a subclass instance never equals a ServerInfo through
            // this overload.
            return obj.GetType() == typeof(ServerInfo) && Equals((ServerInfo)obj);
        }

        public override int GetHashCode()
        {
            // Uses the same case-insensitive comparer as Equals, so equal instances get equal
            // hashes.
            var hashCode = StringComparer.OrdinalIgnoreCase.GetHashCode(MachineName);
            hashCode = (hashCode * 397) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(Hostname);
            return hashCode;
        }

        #endregion
    }
}
