using System;
using System.Collections.Generic;

using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Commands;
using Obrotro.DeliveryServices.Diagnostics;
using Obrotro.DeliveryServices.PowerShell.Command.Runner;
using Obrotro.DeliveryServices.PowerShell.Command.RunnerInterfaces;
using Obrotro.DeliveryServices.ConfigurationReplication.PowerShell.Helpers;

namespace Obrotro.DeliveryServices.ConfigurationReplication.PowerShell
{
    /// <summary>
    /// Reads cluster members and their certificate thumbprints, caching the map in static fields
    /// shared by every instance.
    /// </summary>
    public class ConfigurationReaderBL : IConfigurationReaderBL
    {
        /// <summary>
        /// Guards the static cache and purge flag; callers of RefreshClusterMembers must hold it.
        /// </summary>
        private static readonly object Lock = new object();
        /// <summary>
        /// Set by PurgeClusterMemberCache and cleared after a reload; it is written without the
        /// lock.
        /// </summary>
        private static bool purgeClusterMembers;
        private static readonly Tracer Tracer = ConfigurationReplicationPowerShellTracer.Tracer;

        private static Dictionary<string, string> clusterMembers;

        /// <summary>
        /// Purges the cluster member cache
        /// </summary>
        public static void PurgeClusterMemberCache()
        {
            //Cluster members are being cached so that it doesn't have to retreive them
            // from the database everytime somebody asks for the thumbprint
            purgeClusterMembers = true;
        }

        /// <summary>
        /// Returns an empty string when the host is unknown or nothing was loaded; the match
        /// ignores case.
        /// </summary>
        public string GetClusterMemberCertificateThumbprint(string hostname)
        {
            string thumbprint = string.Empty;

            Tracer.WriteVerbose("Getting certificate thumbprint for: {0}.", hostname);

            lock (Lock)
            {
                RefreshClusterMembers();

                // The null check guards the cache before it is read.
                if (clusterMembers != null && clusterMembers.ContainsKey(hostname.ToLower()))
                {
                    thumbprint = clusterMembers[hostname.ToLower()];
                }
            }
            return thumbprint;
        }

        public List<string> GetClusterMemberNames()
        {
            Tracer.WriteVerbose("Getting cluster member hostnames");

            // The purge and reload run under the lock so another thread cannot swap the cache
            // between them.
            lock (Lock)
            {
                //Always get the most current information if somebody asks for a full
                // list of cluster members
                PurgeClusterMemberCache();

                RefreshClusterMembers();
                // Copies the keys so callers get a list that later cache reloads will not change.
                List<string> clusterMemberNames = new List<string>(clusterMembers.Keys);
                return clusterMemberNames;
            }
        }

        /// <summary>
        /// Reloads only when nothing is cached yet or a purge was requested.
        /// </summary>
        private static void RefreshClusterMembers()
        {
            //Cluster members are being cached so that it doesn't have to retreive them
            // from the database everytime somebody asks for the thumbprint
            if (clusterMembers == null || purgeClusterMembers)
            {
                Tracer.WriteVerbose("Loading certificate thumbprint cache.");

                GetCertificateMemberThumbprints getThumbprint = new GetCertificateMemberThumbprints();
                CommandRunnerFactory commandRunnerFactory = new CommandRunnerFactory();
                commandRunnerFactory.RegisterModule(new ConfigurationReplicationModule(commandRunnerFactory));
                ICommandRunner runner = commandRunnerFactory.Create();
                // If the cmdlet returns no results, ClusterMembers is null and an empty map is
                // cached instead.
                runner.RunCommand(getThumbprint);

                Tracer.WriteVerbose("Found {0} cluster member certs", getThumbprint.ClusterMembers == null ? 0 : getThumbprint.ClusterMembers.Count);

                clusterMembers = getThumbprint.ClusterMembers ?? new Dictionary<string, string>();

                // Cleared only after a successful load, so a failed load is retried on the next
                // call.
                purgeClusterMembers = false;
            }
        }
    }
}
