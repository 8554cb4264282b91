/*
 * Wraps the Windows Firewall COM policy from NetFwTypeLib in static calls. They report whether the
 * firewall is on, and look up, add or remove rules by name. Each call creates its own NetFwPolicy2
 * object, so calls share no state and each one sees the policy as it is at that moment.
 */
using System;
using System.Diagnostics;
using System.Linq;
using NetFwTypeLib;

namespace Obrotro.DeliveryServices.Framework.Deployment.Steps.Utilities
{
    /// <summary>
    /// Reads and changes the rules of the Windows firewall policy.
    /// </summary>
    public static class WindowsFirewall
    {
        /// <summary>
        /// Whether the firewall is on for one of the current profiles.
        /// </summary>
        public static bool IsFirewallServiceEnabled()
        {
            INetFwPolicy2 policy = new NetFwPolicy2();
            // CurrentProfileTypes is a bit mask of the active profiles, and the lambda tests each
            // profile's bit before anything else. With only the private profile active (mask 2),
            // the domain (1) and public (4) profiles are skipped, and get_FirewallEnabled is asked
            // only about the private profile.
            int currentProfiles = policy.CurrentProfileTypes;
            return new[] { NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_DOMAIN, NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PRIVATE, NET_FW_PROFILE_TYPE2_.NET_FW_PROFILE2_PUBLIC }
                .Any(profile => (currentProfiles & (int)profile) != 0 && policy.get_FirewallEnabled(profile));
        }

        public static bool NamedRuleExists(string ruleName)
        {
            // Scans every rule and compares names ordinally while ignoring case, so names that
            // differ only in letter case count as the same rule.
            return new NetFwPolicy2().Rules.Cast<INetFwRule>().Any(rule => string.Equals(rule.Name, ruleName, StringComparison.OrdinalIgnoreCase));
        }

        public static INetFwRule GetRuleByName(string ruleName)
        {
            return new NetFwPolicy2().Rules.Item(ruleName);
        }

        /// <summary>
        /// Adds an enabled rule that allows the program through the firewall.
        /// </summary>
        public static void AddAllowProgramRule(string ruleName, string ruleDescription, string applicationPath)
        {
            Trace.WriteLine(string.Format("WindowsFirewall: adding rule {0} for {1}", ruleName, applicationPath));
            INetFwRule rule = new NetFwRule
            {
                Name = ruleName,
                Description = ruleDescription,
                ApplicationName = applicationPath,
                Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW,
                Enabled = true
            };
            new NetFwPolicy2().Rules.Add(rule);
        }

        public static void RemoveRuleByName(string ruleName)
        {
            Trace.WriteLine(string.Format("WindowsFirewall: removing rule {0}", ruleName));
            new NetFwPolicy2().Rules.Remove(ruleName);
        }
    }
}
