using System;
using System.Collections.Generic;
using com.obrotro.wing.types;

namespace com.obrotro.wing.config
{
    /// <summary>
    /// One farm: its name, the XML services that stand in for one another, and how they are
    /// chosen, bypassed after a failure and asked for tickets.
    /// </summary>
    public sealed class MPSFarmConfig
    {
        public MPSFarmConfig(string name)
        {
            Name = name;
            Connections = new List<MPSConnectionConfig>();
            UseLoadBalancing = true;
            FarmType = FarmType.XenApp;
            FTAEnabled = true;
            UseTicketing = true;
            TicketTimeToLive = TimeSpan.FromSeconds(200);
            RadeTicketTimeToLive = TimeSpan.FromSeconds(200);
        }

        public string Name { get; private set; }

        public List<MPSConnectionConfig> Connections { get; private set; }

        public bool UseLoadBalancing { get; set; }

        /// <summary>
        /// How long a failed XML service is left out; null keeps the service pool's default.
        /// </summary>
        public TimeSpan? FailedServerBypassDuration { get; set; }

        /// <summary>
        /// How long all XML services are left out once every one has failed; null keeps the
        /// service pool's default.
        /// </summary>
        public TimeSpan? AllFailedBypassDuration { get; set; }

        public FarmType FarmType { get; set; }

        public bool IsBackup { get; set; }

        public string AggregationGroup { get; set; }

        public bool FTAEnabled { get; set; }

        public bool LegacyWorkspaceControl { get; set; }

        public bool UseTicketing { get; set; }

        public TimeSpan TicketTimeToLive { get; set; }

        public TimeSpan RadeTicketTimeToLive { get; set; }
    }
}
