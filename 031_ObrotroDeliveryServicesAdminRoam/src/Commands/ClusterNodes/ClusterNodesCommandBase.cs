namespace Obrotro.DeliveryServices.Admin.Roaming.Gateways.Commands.ClusterNodes
{
    using Obrotro.DeliveryServices.Admin.Presentation.Commands;

    using Obrotro.DeliveryServices.Admin.Roaming.Gateways.ViewModels;
    using System.Collections.Generic;
    using System.Linq;
    using ViewModels;

    using Utils.Logging;
    using CoreUtilities;
    using System;

    /// <summary>
    /// Represents a commnad base that all of the cluster node commands will inherit 
    /// </summary>
    public abstract class ClusterNodesCommandBase : CommandBase<ClusterNodesViewModel>
    {
        /// <summary>
        /// Constructor of the cluster nodes commadn base
        /// </summary>
        /// <param name="viewModel">this is Cluste Noded View Model shared by all of the Commands</param>
        protected ClusterNodesCommandBase(ClusterNodesViewModel viewModel)
            : base(viewModel)
        {
        }

        /// <summary>
        /// Gets the index of selected cluster node.
        /// </summary>
        /// <returns>index of selected cluster node</returns>
        protected int SelectedClusterNodeIndex()
        {
            // IndexOf on a string collection returns the first match compared by value, and -1
            // when the selection is not in the list; callers pass the result straight to RemoveAt
            // or Insert.
            return ViewModel.ClusterNodes.IndexOf(ViewModel.SelectedClusterNode);
        }

        /// <summary>
        /// Returns true when the address is a valid host name and is not already in the list,
        /// ignoring case. When initialUrl matches it, the address counts as unchanged and skips the
        /// duplicate check, so editing an entry without changing it does not flag itself.
        /// </summary>
        protected static bool ValidateClusterNode(string urlToValidate, string initialUrl, IEnumerable<string> urlsList, out string invalidReason)
        {
            invalidReason = null;

            if (!HostnameUtilities.IsValidHostName(urlToValidate))
            {
                invalidReason = Properties.Resources.Error_ClusterNodesCommandBase_ClusterNodeInvalidUrl;
                return false;
            }

            if (!string.IsNullOrEmpty(initialUrl))
            {
                Logger.TraceInfo("urltovalidate: " + urlToValidate + " -- intialiurl: " + initialUrl);
                if (string.Compare(
                    urlToValidate,
                    initialUrl,
                    StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }

            // A null list means there is nothing to compare against, so any valid host name
            // passes.
            if (null == urlsList)
            {
                return true;
            }

            bool duplicateUrl = false;
            // The whole list is scanned even after a match; the flag only stops the comparison
            // from running again.
            urlsList.ToList().ForEach((elem =>
            {
                Logger.TraceInfo("urlsList urltovalidate: " + urlToValidate + " -- elem: " + elem);
                if (!duplicateUrl && string.Compare(urlToValidate, elem, true) == 0)
                {
                    duplicateUrl = true;
                }
            }));
            if (duplicateUrl)
            {
                invalidReason = Properties.Resources.Error_ClusterNodesCommandBase_ClusterNodeDuplicateUrl;
            }

            return !duplicateUrl;
        }
    }
}
