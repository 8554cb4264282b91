/*
 * Keeps a lookup from plugin name to scope node so console navigation can jump to a plugin's node
 * by name. Nodes enter through Register and leave through Clear. ShowNode selects the matching
 * node in SelectedView's view, so SelectedView must be set before navigating by name.
 */
using System;
using System.Collections.Generic;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces;
using Obrotro.DeliveryServices.Admin.SnapIn.Interfaces.Plugin;
using Obrotro.DeliveryServices.Admin.Utils;
using Microsoft.ManagementConsole;
using Obrotro.DeliveryServices.Admin.Utils.Logging;

namespace Obrotro.DeliveryServices.Admin.SnapIn.Navigation
{
    public class Navigator : INavigator
    {
        private readonly Dictionary<string, IPluggableScopeNodeFramework> nodes;

        public Navigator()
        {
            nodes = new Dictionary<string, IPluggableScopeNodeFramework>();
        }

        public void Clear()
        {
            nodes.Clear();
        }

        public void ShowNode(string pluginName)
        {
            ShowNode(pluginName, SelectedView.View);
        }

        /// <summary>
        /// Resolves the root node from the IoC container on each call, not from the registered
        /// nodes, so it still works after Clear.
        /// </summary>
        public void ShowRootNode()
        {
            IPluggableRootNode pluggableRootNode = IoC.Resolve<IPluggableRootNode>();
            SelectedView.View.SelectScopeNode(pluggableRootNode.RootNode);
        }

        private void ShowNode(string pluginName, FormView view)
        {
            Logger.TraceInfo("Clicked to navigate to {0}", pluginName);
            IPluggableScopeNodeFramework node;
            // A name that was never registered is ignored: nothing is selected and no error is
            // raised.
            if (nodes.TryGetValue(pluginName, out node))
            {
                Logger.TraceInfo("Selecting node for {0}", pluginName);
                view.SelectScopeNode(node.ScopeNode);
            }
        }

        public IPluggableScopeNodeView SelectedView { get; set; }

        public void Register(IPluggableScopeNode scopeNode)
        {
            if (scopeNode == null)
            {
                throw new ArgumentNullException("scopeNode");
            }

            if (string.IsNullOrEmpty(scopeNode.PluginName))
            {
                throw new ArgumentOutOfRangeException("scopeNode");
            }

            // Dictionary.Add throws ArgumentException when a node with the same PluginName is
            // already registered, so re-registering requires Clear first.
            nodes.Add(scopeNode.PluginName, scopeNode);
        }
    }
}
