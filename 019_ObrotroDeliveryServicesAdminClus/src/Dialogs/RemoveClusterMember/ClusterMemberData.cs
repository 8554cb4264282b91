#region Using Directives

using System.ComponentModel;
using System.Diagnostics;

#endregion

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.RemoveClusterMember
{
    /// <summary>
    ///   Data wrapper for single cluster member in order to show it in Remove Cluster Member Control.
    /// </summary>
    public class ClusterMemberData
    {
        private bool isChecked;
        private bool isEnabled;

        /// <summary>Gets or sets IsChecked.</summary>
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                // The value is stored before the parent is notified so the parent reads the new
                // state.
                isChecked = value;
                // Every set notifies the parent, even when the value is unchanged. Items without a
                // parent skip the notice.
                if (ParentViewModel != null)
                {
                    Trace.WriteLine(string.Format("Checked changed notification being published for item: {0}", Hostname));
                    ParentViewModel.OnItemCheckedChanged(this);
                }
            }
        }

        /// <summary>Gets or sets a value indicating whether this ClusterMember is enabled (in the UI).</summary>
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
                if (ParentViewModel != null)
                {
                    Trace.WriteLine(string.Format("Enabled changed notification being published for item: {0}", Hostname));
                    // The parent only traces this notice.
                    ParentViewModel.OnItemEnabledChanged(this);
                }
            }
        }

        /// <summary>Gets or sets Hostname.</summary>
        public string Hostname{ get; set; }

        /// <summary>Gets or sets ServerName.</summary>
        public string ServerName { get; set; }

        /// <summary>Gets or sets model for this object.</summary>
        public RemoveClusterMemberViewModel ParentViewModel { get; set; }

        #region Public Methods

        [Localizable(false)]
        public override string ToString()
        {
            // The parent's trace lines print items through this.
            return string.Format("Hostname: {0}; IsSelected: {1}; IsEnabled: {2}", Hostname, IsChecked, IsEnabled);
        }

        #endregion
    }
}
