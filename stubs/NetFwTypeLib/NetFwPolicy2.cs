// Stand-in: the Windows firewall policy of this machine. The firewall is on for every profile, and
// its rules are kept in the file rules.txt (one rule a line: name, description, application, action,
// enabled; tab separated) in the folder that WINDOWS_FIREWALL_ROOT names (by default WindowsFirewall
// in the user's local application data).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NetFwTypeLib
{
    /// <summary>
    /// Answers as the firewall policy from the rules file: every Rules call reads the file again,
    /// and Add and Remove rewrite all of it.
    /// </summary>
    public class NetFwPolicy2 : INetFwPolicy2
    {
        public int CurrentProfileTypes
        {
            // This stub always reports the private profile; the real policy reports the profiles
            // of the networks the machine is connected to.
            get { return (int)NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE; }
        }

        public INetFwRules Rules
        {
            get { return new RuleFile(); }
        }

        public bool get_FirewallEnabled(NET_FW_PROFILE_TYPE2_ profileType)
        {
            // This stub ignores the profile and always answers true; the real policy gives each
            // profile's own setting.
            return true;
        }

        private class RuleFile : INetFwRules
        {
            private static string FilePath
            {
                get
                {
                    string root = Environment.GetEnvironmentVariable("WINDOWS_FIREWALL_ROOT");
                    if (string.IsNullOrEmpty(root))
                    {
                        root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WindowsFirewall");
                    }
                    return Path.Combine(root, "rules.txt");
                }
            }

            public int Count
            {
                get { return Read().Count; }
            }

            public void Add(INetFwRule rule)
            {
                List<INetFwRule> rules = Read();
                rules.Add(rule);
                Write(rules);
            }

            public void Remove(string name)
            {
                List<INetFwRule> rules = Read();
                INetFwRule rule = rules.FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
                if (rule != null)
                {
                    rules.Remove(rule);
                    Write(rules);
                }
            }

            public INetFwRule Item(string name)
            {
                INetFwRule rule = Read().FirstOrDefault(r => string.Equals(r.Name, name, StringComparison.OrdinalIgnoreCase));
                if (rule == null)
                {
                    throw new FileNotFoundException("No firewall rule is named " + name);
                }
                return rule;
            }

            public IEnumerator GetEnumerator()
            {
                return Read().GetEnumerator();
            }

            private static List<INetFwRule> Read()
            {
                if (!File.Exists(FilePath))
                {
                    return new List<INetFwRule>();
                }

                return File.ReadAllLines(FilePath).Where(line => line.Length > 0).Select(line => line.Split('\t')).Select(fields =>
                    (INetFwRule)new NetFwRule
                    {
                        Name = fields[0],
                        Description = fields[1],
                        ApplicationName = fields[2],
                        Action = (NET_FW_ACTION_)int.Parse(fields[3]),
                        Enabled = bool.Parse(fields[4])
                    }).ToList();
            }

            private static void Write(IEnumerable<INetFwRule> rules)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllLines(FilePath, rules.Select(r => string.Join("\t", r.Name, r.Description, r.ApplicationName, (int)r.Action, r.Enabled)));
            }
        }
    }
}
