/*
 * Lets the user tick cluster members and removes them once the user confirms. PopulateMembersList
 * fills ClusterMemberItems with ClusterMemberData rows, each pointing back to this view model.
 * Ticking a row therefore calls OnItemCheckedChanged, which keeps selectedMemberList and the OK
 * button in step. ValidateInternal asks a Yes/No question and records the answer.
 * SaveChangesInternal deploys a RemoveMemberServer step for each selected hostname only if that
 * answer was Yes.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

using Obrotro.DeliveryServices.Admin.Cluster.Model;
using Obrotro.DeliveryServices.Admin.FirstTimeConfiguration.Common.DeploymentSteps;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs;
using Obrotro.DeliveryServices.Admin.Presentation.Dialogs.CustomMessageBox;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

#endregion

namespace Obrotro.DeliveryServices.Admin.Cluster.ScopeNode.Dialogs.RemoveClusterMember
{
    /// <summary>
    ///   Model to be used to remove cluster member dialog.
    /// </summary>
    public class RemoveClusterMemberViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Set only by the confirmation in ValidateInternal and reset after a removal attempt.
        /// SaveChangesInternal deploys nothing while it is false.
        /// </summary>
        private bool isOkToRemove = false;
        private readonly ObservableCollection<ClusterMemberData> memberList = new ObservableCollection<ClusterMemberData>();
        /// <summary>
        /// Ticked rows in the order they were ticked, without duplicate hostnames. The removal loop
        /// walks them in this order.
        /// </summary>
        private readonly List<ClusterMemberData> selectedMemberList = new List<ClusterMemberData>(); 

        /// <summary>
        /// Constructor.</summary>
        /// <param name="messageBoxProvider">Message box provider </param>
        public RemoveClusterMemberViewModel(IMessageBoxProvider messageBoxProvider) : base(messageBoxProvider)
        {
            Logger.TraceInfo("Initializing RemoveClusterMemberViewModel.");

            OkText = Properties.Resources.RemoveClusterMemberDialog_OkBtnText;
            // Starts disabled. OnItemCheckedChanged enables it once at least one row is ticked.
            OkButtonEnabled = false;
        }

        public bool IsRemoved { get; private set; }

        /// <summary> Collection of ClusterMemberData</summary>
        public ObservableCollection<ClusterMemberData> ClusterMemberItems
        {
            get
            {
                return memberList;
            }
        }

        public int RemovedCount { get; private set; }

        public void PopulateMembersList(List<ClusterMember> clusterMembers)
        {
            Logger.TraceInfo("PopulateMembersList called");
            // A null list leaves the current rows and selection untouched.
            if (clusterMembers == null)
            {
                Logger.TraceInfo("clusterMembers list is (null)");
                return;
            }

            memberList.Clear();
            selectedMemberList.Clear();
            var local = Framework.Utilities.ServerInfo.LocalServer;

            foreach (var cur in clusterMembers)
            {
                // ParentViewModel is assigned before IsChecked in the initializer, so the
                // IsChecked setter already calls OnItemCheckedChanged. That call removes nothing
                // and recomputes the OK button from the emptied selection.
                var newItem = new ClusterMemberData { ParentViewModel = this, IsChecked = false };

                // The local server's row gets a this-server label, is disabled, and has no
                // ServerName.
                if (cur.ServerInfo.Equals(local))
                {
                    newItem.Hostname = string.Format(Properties.Resources.RemoveDialogListThisServerFormat, cur.ServerInfo.Hostname);
                    newItem.IsEnabled = false;
                }
                else
                {
                    newItem.Hostname = cur.ServerInfo.Hostname;
                    newItem.ServerName = cur.ServerInfo.MachineName;
                    newItem.IsEnabled = true;
                }
                
                memberList.Add(newItem);
                Logger.TraceInfo("{0} Added to the member list", cur.ServerInfo.Hostname);
            }
        }

        internal void OnItemCheckedChanged(ClusterMemberData changedItem)
        {
            Logger.TraceInfo("{0} Selected", changedItem);
            // If the changedItem Isselected update the selectList otherwise remove it from the list
            UpdateSelectedMembersList(changedItem);
            // For example, ticking two rows and unticking one leaves Count at 1, so OK stays
            // enabled; unticking the last one disables it.
            OkButtonEnabled = selectedMemberList.Count > 0;
        }

        internal void OnItemEnabledChanged(ClusterMemberData changedItem)
        {
            Logger.TraceInfo("{0} Enabled", changedItem);
        }

        protected override void SaveChangesInternal()
        {
            // Without a Yes answer nothing is deployed, and IsRemoved is still reported as true
            // with a count of 0.
            if (!isOkToRemove)
            {
                IsRemoved = true;
                RemovedCount = 0;
                return;
            }
            
            // RemovedCount is the number of selected rows. It is set before deployment and keeps
            // that value even if a step throws.
            RemovedCount = selectedMemberList.Count;
            if (RemovedCount > 0)
            {
                try
                {
                    // Steps run one at a time. An exception ends the loop, so later hostnames are
                    // not processed and IsRemoved keeps its previous value.
                    foreach (var item in selectedMemberList)
                    {
                        var removeMemberStep = new RemoveMemberServer(item.Hostname);
                        removeMemberStep.Deploy();
                    }
                    IsRemoved = true;
                }
                catch (Exception exception)
                {
                    Logger.LogException(exception, Properties.Resources.RemoveClusterMemberDialog_TitleText);
                }
                finally
                {
                    // Reset so that any later save needs a fresh confirmation.
                    isOkToRemove = false;
                }
            }
        }

        protected override void ValidateInternal()
        {
            // Validation never blocks; it only records whether the user answered Yes.
            IsValid = true;
            isOkToRemove = MessageBoxProvider.Show(Properties.Resources.RemoveClusterMemberConfirmationDialog_Text,
                                                   Properties.Resources.RemoveClusterMemberDialog_DescriptionText,
                                                   Properties.Resources.RemoveClusterMemberDialog_TitleText,
                                                   CustomMessageBoxButton.YesNo,
                                                   CustomMessageBoxIcon.Question) == CustomMessageBoxResult.Yes;
        }

        private void UpdateSelectedMembersList(ClusterMemberData changedItem)
        {
            try
            {
                if (changedItem == null)
                    return;

                if (changedItem.IsChecked)
                {
                    // A row is added only if no selected row has the same hostname under a
                    // case-insensitive current-culture comparison. Unticking removes the row by
                    // reference.
                    if (selectedMemberList.Find(member => (member.Hostname.Equals(changedItem.Hostname, StringComparison.CurrentCultureIgnoreCase))) == null)
                    {
                        selectedMemberList.Add(changedItem);
                    }
                }
                else
                {
                    selectedMemberList.Remove(changedItem);
                }
            }
            catch (Exception exception)
            {
                // Exceptions are traced and swallowed, and the selection is left as it was.
                Logger.TraceException(exception, @" Exception in UpdateSelectedMembersList");
            }
        }
    }
}
