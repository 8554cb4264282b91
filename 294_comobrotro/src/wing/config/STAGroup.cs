using System;
using System.Collections.Generic;
using System.Linq;

namespace com.obrotro.wing.config
{
    /// <summary>
    /// The ticket authorities (STAs) of a gateway, tried in turn or balanced, with how long a
    /// failed one is left out. Two groups with the same settings are equal.
    /// </summary>
    public sealed class STAGroup
    {
        public STAGroup()
        {
            StaURLs = new List<string>();
        }

        public STAGroup(STAGroup other)
        {
            StaURLs = new List<string>(other.StaURLs);
            UseLoadBalancing = other.UseLoadBalancing;
            BypassDuration = other.BypassDuration;
        }

        public List<string> StaURLs { get; private set; }

        public bool UseLoadBalancing { get; set; }

        public TimeSpan? BypassDuration { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as STAGroup;
            return other != null && other.UseLoadBalancing == UseLoadBalancing && other.BypassDuration == BypassDuration &&
                   other.StaURLs.SequenceEqual(StaURLs);
        }

        public override int GetHashCode()
        {
            return StaURLs.Aggregate(UseLoadBalancing.GetHashCode(), (hash, url) => hash * 31 + url.GetHashCode());
        }
    }
}
