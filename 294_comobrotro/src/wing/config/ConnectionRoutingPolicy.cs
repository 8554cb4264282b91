using System.Collections.Generic;
using System.Linq;

namespace com.obrotro.wing.config
{
    /// <summary>
    /// Chooses the route for a client by its address: the first rule that matches, else Default.
    /// </summary>
    public sealed class ConnectionRoutingPolicy
    {
        private readonly List<ConnectionRoutingRule> rules = new List<ConnectionRoutingRule>();

        public ConnectionRoutingPolicy()
        {
            Default = new SimpleConnectionRoute();
        }

        public ConnectionRoute Default { get; set; }

        public bool AllowDynamicGateways { get; set; }

        public void AppendRule(ConnectionRoutingRule rule)
        {
            rules.Add(rule);
        }

        public ConnectionRoute Evaluate(string address)
        {
            ConnectionRoutingRule match = rules.FirstOrDefault(rule => rule.matches(address));
            return match == null ? Default : match.Result;
        }
    }
}
