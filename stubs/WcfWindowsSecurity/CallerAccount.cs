// Stand-in for the Windows transport security of WCF (net.tcp) under Mono: finds the local account
// that opened the caller's end of a loopback connection, as a Windows logon over loopback would
// name the calling account. The connection's client end is a socket of this machine: its owner is
// the uid that /proc/net/tcp (or tcp6) lists for that local address and port. The account's SIDs
// follow the usual mapping of Unix accounts to SIDs: S-1-22-1-<uid> for the user and
// S-1-22-2-<gid> for each of its groups (/etc/passwd, /etc/group), with Everyone and Authenticated
// Users; the superuser is also in BUILTIN\Administrators (S-1-5-32-544).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;

namespace WcfWindowsSecurity
{
    public class CallerAccount
    {
        public string UserSid { get; private set; }

        public IList<string> GroupSids { get; private set; }

        public static CallerAccount Find(OperationContext operationContext)
        {
            var transport = operationContext == null ? null : FindTransportChannel(operationContext.Channel);
            var client = transport == null ? null : TcpClientOf(transport);
            var remote = client == null ? null : client.Client.RemoteEndPoint as IPEndPoint;
            int? uid = remote == null ? null : FindSocketOwner(remote);
            return uid.HasValue ? ForUser(uid.Value) : null;
        }

        private static CallerAccount ForUser(int uid)
        {
            var passwd = File.ReadAllLines("/etc/passwd").Select(line => line.Split(':')).FirstOrDefault(f => f.Length > 3 && f[2] == uid.ToString(CultureInfo.InvariantCulture));
            var groups = new List<string> { "S-1-1-0", "S-1-5-11" };
            if (uid == 0)
            {
                groups.Add("S-1-5-32-544");
            }

            if (passwd != null)
            {
                var gids = new HashSet<string> { passwd[3] };
                foreach (var group in File.ReadAllLines("/etc/group").Select(line => line.Split(':')).Where(f => f.Length > 3))
                {
                    if (group[3].Split(',').Contains(passwd[0]))
                    {
                        gids.Add(group[2]);
                    }
                }

                groups.AddRange(gids.Select(gid => "S-1-22-2-" + gid));
            }

            return new CallerAccount { UserSid = "S-1-22-1-" + uid.ToString(CultureInfo.InvariantCulture), GroupSids = groups };
        }

        // Mono's service channel wraps the transport channel, which holds the accepted connection.
        internal static object FindTransportChannel(object channel)
        {
            for (int depth = 0; channel != null && depth < 4; depth++)
            {
                if (TcpClientOf(channel) != null)
                {
                    return channel;
                }

                var inner = channel.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).FirstOrDefault(f => f.Name == "channel");
                channel = inner == null ? null : inner.GetValue(channel);
            }

            return null;
        }

        private static TcpClient TcpClientOf(object channel)
        {
            var fields = channel.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic);
            return fields.Where(f => typeof(TcpClient).IsAssignableFrom(f.FieldType)).Select(f => f.GetValue(channel)).FirstOrDefault(v => v != null) as TcpClient;
        }

        private static int? FindSocketOwner(IPEndPoint endpoint)
        {
            var address = endpoint.Address.IsIPv4MappedToIPv6 ? endpoint.Address.MapToIPv4() : endpoint.Address;
            string table = address.AddressFamily == AddressFamily.InterNetwork ? "/proc/net/tcp" : "/proc/net/tcp6";
            string local = ToProcAddress(address) + ":" + endpoint.Port.ToString("X4", CultureInfo.InvariantCulture);
            foreach (var line in File.ReadAllLines(table).Skip(1))
            {
                var fields = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length > 7 && string.Equals(fields[1], local, StringComparison.OrdinalIgnoreCase))
                {
                    return int.Parse(fields[7], CultureInfo.InvariantCulture);
                }
            }

            return null;
        }

        // /proc/net/tcp writes an address as its 32-bit words in the machine's (little-endian) order.
        private static string ToProcAddress(IPAddress address)
        {
            var bytes = address.GetAddressBytes();
            var text = new System.Text.StringBuilder();
            for (int word = 0; word < bytes.Length; word += 4)
            {
                for (int i = 3; i >= 0; i--)
                {
                    text.Append(bytes[word + i].ToString("X2", CultureInfo.InvariantCulture));
                }
            }

            return text.ToString();
        }
    }
}
