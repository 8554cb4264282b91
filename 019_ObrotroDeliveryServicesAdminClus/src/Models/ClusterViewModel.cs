/*
 * Backs the cluster scope node. It holds the member list, the host base URL and whether per-server
 * status is shown, and it raises change notifications for bindings. A summary arrives through
 * SetSummary, which runs SetSummaryImpl on Dispatcher when one is set. SetSummaryImpl rebuilds
 * Members, ends the loading state and clears RefreshErrorViewModel. IsForMe answers for each
 * service event by asking AdminConsoleServices.IsForCluster.
 */
#region Using Directives

using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Threading;

using Obrotro.DeliveryServices.Admin.Cluster.Model;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Events;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin.Abstractions;

#endregion

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Models
{
    /// <summary>
    ///   Model associated with the ClusterScopeNode.
    /// </summary>
    public class ClusterViewModel : PluggableScopeNodeViewModelBase
    {
        private string clusterHostBaseUrl;
        /// <summary>
        /// Cleared and refilled in place, so bindings to Members keep the same collection instance.
        /// </summary>
        private readonly ObservableCollection<ClusterMember> members = new ObservableCollection<ClusterMember>();
        public bool isServerStatusDisplayed;

        /// <summary>
        ///   Servers that belong to the cluster
        /// </summary>
        public ObservableCollection<ClusterMember> Members
        {
            get
            {
                return members;
            }
        }

        /// <summary>
        ///   The base host url
        /// </summary>
        public string HostBaseUrl
        {
            get
            {
                return clusterHostBaseUrl;
            }
            private set
            {
                // Raises HostBaseUrl only when the value actually changes under an ordinal
                // comparison.
                if (clusterHostBaseUrl != value)
                {
                    clusterHostBaseUrl = value;
                    RaisePropertyChanged("HostBaseUrl");
                }
            }
        }

        /// <summary>
        /// The number of cluster members
        /// </summary>
        public int MembersCount
        {
            get
            {
                // Derived from Members, so it has no notification of its own; SetSummaryImpl
                // raises MembersCount explicitly.
                return Members.Count;
            }
        }

        /// <summary>
        /// Is server status to be displayed?
        /// </summary>
        public bool IsServerStatusDisplayed
        {
            get
            {
                return isServerStatusDisplayed;
            }
            private set
            {
                if (isServerStatusDisplayed != value)
                {
                    isServerStatusDisplayed = value;
                    RaisePropertyChanged("IsServerStatusDisplayed");
                }
            }
        }

        internal Dispatcher Dispatcher { get; set; }

        /// <summary>
        ///   Sets the model's summary.
        /// </summary>
        public void SetSummary(ClusterNodeSummary summary, string hostBaseUrl)
        {
            if (Dispatcher != null)
            {
                Action<ClusterNodeSummary, string> setSummaryAction = SetSummaryImpl;
                // Invoke blocks until the update has run on the dispatcher thread, so the bound
                // collection is changed only on that thread.
                Dispatcher.Invoke(setSummaryAction, summary, hostBaseUrl);
            }
            else
            {
                SetSummaryImpl(summary, hostBaseUrl);
            }
        }

        public void SetSummaryImpl(ClusterNodeSummary clusterSummary, string hostBaseUrl)
        {
            // Members are cleared in every case, so a null summary leaves the node empty.
            members.Clear();

            if (clusterSummary == null)
            {
                // With a null summary, hostBaseUrl is ignored and the URL is set to empty.
                HostBaseUrl = string.Empty;
            }
            else
            {
                HostBaseUrl = hostBaseUrl;

                foreach (ClusterMember m in clusterSummary.Members)
                {
                    Trace.WriteLine(string.Format("Add member: {0} {1}", m.ServerInfo.MachineName, m.ServerInfo.Hostname));
                    members.Add(m);
                }
            }

            // Status is shown only for two or more members: 1 member gives false, 3 members give
            // true.
            IsServerStatusDisplayed = members.Count > 1;

            IsLoading = false;
            RefreshErrorViewModel = null;
            RaisePropertyChanged("MembersCount");
        }

        protected override bool IsForMe(ServiceEventArgs eventArgs)
        {
            return AdminConsoleServices.IsForCluster(eventArgs);
        }
    }
}
