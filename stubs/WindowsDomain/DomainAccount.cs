// Stand-in for a Windows domain (no domain controller on these machines): one account of the
// users file, "DOMAIN\user:password[:flag,...]" with the flags disabled, locked, expired,
// mustchange and expiresin=<days>.
using System;
using System.Collections.Generic;
using System.Linq;

namespace WindowsDomain
{
    public class DomainAccount
    {
        public string Domain { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        public ISet<string> Flags { get; private set; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Days until expiry are a fixed number in the file, so the warning built from them never
        /// counts down, unlike a real account, whose password expires on a date reached as time
        /// passes.
        /// </summary>
        public int? ExpiresInDays { get; set; }

        public static DomainAccount Parse(string line)
        {
            var fields = line.Split(new[] { ':' }, 3);
            var name = fields[0].Split('\\');
            if (fields.Length < 2 || name.Length != 2)
            {
                throw new FormatException("A users file line is DOMAIN\\user:password[:flags]: " + line);
            }

            var account = new DomainAccount { Domain = name[0].Trim(), User = name[1].Trim(), Password = fields[1] };
            foreach (var flag in (fields.Length > 2 ? fields[2] : string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(f => f.Trim()))
            {
                if (flag.StartsWith("expiresin=", StringComparison.OrdinalIgnoreCase))
                {
                    account.ExpiresInDays = int.Parse(flag.Substring("expiresin=".Length));
                }
                else
                {
                    account.Flags.Add(flag);
                }
            }

            return account;
        }

        public override string ToString()
        {
            var flags = Flags.ToList();
            if (ExpiresInDays.HasValue)
            {
                flags.Add("expiresin=" + ExpiresInDays.Value);
            }

            return Domain + "\\" + User + ":" + Password + (flags.Count > 0 ? ":" + string.Join(",", flags) : string.Empty);
        }
    }
}
